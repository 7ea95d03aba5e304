/*
 * Caches the object's PlayMaker FSM at initialization and, on request, sends it the begin-scenario
 * event; nothing happens without an instance.
 */
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_ScenarioController : SingletonBehaviour<MoM_ScenarioController>
	{
		private PlayMakerFSM _storyFsm;

		public static void StartScenario()
		{
			MoM_ScenarioController scenCtrl = s_instance as MoM_ScenarioController;
			if (scenCtrl != null)
				scenCtrl._storyFsm.Fsm.Event(MoM_Globals.Event_Begin_Scenario);
		}

		protected override void Initialize()
		{
			_storyFsm = GetComponent<PlayMakerFSM>();
		}
	}
}
