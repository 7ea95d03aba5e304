/*
 * Holds the current state until the PlayMaker FSM on the target game object reports Finished.
 * OnEnter caches that component and OnUpdate polls it each frame, finishing early when the target,
 * component or FSM is missing.
 */
namespace FENVIBEX.Common.Actions
{
	using HutongGames.PlayMaker;

	[ActionCategory("FENVIBEX Common")]
	public class WaitForFSM : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(PlayMakerFSM))]
		public FsmGameObject FsmToYieldOn;

		private PlayMakerFSM _fsm;

		public override void OnEnter()
		{
			if(FsmToYieldOn == null)
			{
				Finish();
			}
			else
			{
				_fsm = FsmToYieldOn.GetComponent<PlayMakerFSM>();
			}
		}

		public override void OnUpdate()
		{
			if(FsmToYieldOn == null || _fsm == null || _fsm.Fsm == null)
			{
				Finish();
			}
			else
			{
				if(_fsm.Fsm.Finished)
				{
					Finish();
				}
			}
		}
	}
}
