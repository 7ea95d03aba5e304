/*
 * Adds the MoM_MythosEvent on the FSM's own game object to MoM_MythosManager, skipping it when the
 * owner has no such component, then finishes.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using FENVIBEX.MoM;

	[ActionCategory("Mansions of Madness")]
	[Note("Add this mythos event to the mythos phase")]
	public class AddThisMythosEvent : FsmStateAction
	{
		public override void OnEnter()
		{
			if(Owner != null)
			{
				MoM_MythosEvent mythosEvent = Owner.GetComponent<MoM_MythosEvent>();
				if(mythosEvent != null)
				{
					MoM_MythosManager.AddEvent(mythosEvent);
				}
			}

			Finish();
		}
	}
}
