namespace FENVIBEX.Common.Actions
{
	using HutongGames.PlayMaker;

	[ActionCategory("FENVIBEX Common")]
	[Tooltip("Runs a template FSM as a sub FSM of this one and finishes when it finishes")]
	public class RunFSM : FsmStateAction
	{
		public FsmTemplateControl fsmTemplateControl = new FsmTemplateControl();

		[Tooltip("Event sent when the sub FSM finishes")]
		public FsmEvent finishEvent;

		protected Fsm runFsm;

		public override void Reset()
		{
			fsmTemplateControl = new FsmTemplateControl();
			finishEvent = null;
		}

		/// <summary>
		/// The sub FSM is built once, from a copy of the template, when this FSM is set up.
		/// </summary>
		public override void Awake()
		{
			if(fsmTemplateControl != null && fsmTemplateControl.fsmTemplate != null)
			{
				runFsm = Fsm.CreateSubFsm(fsmTemplateControl);
			}
		}

		/// <summary>
		/// Without a template there is nothing to run, so the action finishes at once.
		/// </summary>
		public override void OnEnter()
		{
			if(runFsm == null)
			{
				Finish();
				return;
			}

			fsmTemplateControl.UpdateValues();
			fsmTemplateControl.ApplyOverrides(runFsm);

			runFsm.OnEnable();

			if(!runFsm.Started)
			{
				runFsm.Start();
			}

			CheckIfFinished();
		}

		/// <summary>
		/// The sub FSM has no component of its own, so this action drives its frames.
		/// </summary>
		public override void OnUpdate()
		{
			if(runFsm == null)
			{
				Finish();
				return;
			}

			runFsm.Update();
			CheckIfFinished();
		}

		/// <summary>
		/// Leaving the state stops the sub FSM, so the next entry starts it again.
		/// </summary>
		public override void OnExit()
		{
			if(runFsm != null && runFsm.Started)
			{
				runFsm.Stop();
			}
		}

		protected virtual void CheckIfFinished()
		{
			if(runFsm == null || runFsm.Finished)
			{
				Finish();
				Fsm.Event(finishEvent);
			}
		}
	}
}
