/*
 * Takes the MoM_MythosEvent component from the given game object and hands it to MoM_MythosManager
 * for the mythos phase. With no object or no component nothing is added, and the action always
 * finishes.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using FENVIBEX.Common;
	using FENVIBEX.MoM;

	[ActionCategory("Mansions of Madness")]
	[Note("Add the given story event to the mythos phase")]
	public class AddStoryEvent : FsmStateAction
	{
		[CheckForComponent(typeof(MoM_MythosEvent))]
		public FsmGameObject StoryEventObject;

		public override void OnEnter()
		{
			if(StoryEventObject != null)
			{
				MoM_MythosEvent storyEvent = StoryEventObject.GetComponent<MoM_MythosEvent>();
				if(storyEvent != null)
				{
					MoM_MythosManager.AddEvent(storyEvent);
				}
			}

			Finish();
		}
	}
}
