using UnityEngine;
using FENVIBEX.Common;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM
{
	public abstract class MoM_NodeBase : Node
	{
		#region public properties
		// Some features will play nice with the 3D world and will want to be facing the camera, while
		// other ones will want to be placed flush with the plane of the world.
		public bool alignToViewPlane = true;
		#endregion
		
		#region unity lifecycle
		// By default we want all feature nodes (i.e. any nodes needing a box collider trigger) to align to the view plane
		protected override void Start()
		{
			// Alignment runs before base.Start.
			if (alignToViewPlane)
			{
				CameraAlignment.AlignToViewPlane(transform);
			}
			
			base.Start();
			
			// If we are not aligning to view plane, it means we want to appear FLUSH with the table
			// and thus we want our renderer mode to be behind the world. Unfortunately this means
			// we can't have a collider attached to this node, or else it will intercept other clicks
			// that the nodes on top might want to use.
			if (_renderer != null && !alignToViewPlane)
			{
				// Sorting order -1 draws flush nodes behind other sprites; their collider is
				// removed in Initialize.
				_renderer.sortingOrder = -1;
			}
			
			// Initially hide the node
			Hide();
		}
		#endregion
		#region protected methods
		protected override void Initialize()
		{
			base.Initialize();
			
			if (_collider != null && !alignToViewPlane)
			{
				Destroy(_collider);
			}
			
			// Attach a serializer component, which will encode the node state
			MoM_NodeSerializer serializer = gameObject.AddMissingComponent<MoM_NodeSerializer>();
			if (serializer == null)
			{
				DebugBehaviour.LogError("Unable to add serializer to " + gameObject);
			}
			else
			{
				serializer.Initialize();
			}
		}

		protected override void OnNodeClicked()
		{
			if (_fsm == null)
			{
				return;
			}
			
			// A click is ignored while a message, input delay or puzzle view is active.
			if (MoM_Globals.IsShowingMessage) {
				return;
			}
			if (GameController.InputDelay > 0f) {
				return;
			}
			if (PuzzleViewController.IsVisible) {
				return;
			}

			// Outside the Investigator phase a click does nothing, apart from the horror-step
			// reminder during Mythos.
			if (GameController.CurrentPhase != GamePhase.Investigator)
			{
				if ((GameController.CurrentPhase == GamePhase.Mythos) && MoM_Globals.IsHorrorStep)
				{
					MessageViewManager.ShowNormal(new LocalizationPacket("UI_HORROR_STEP_MESSAGE"), new PopupStyle(), new PopupPlacement(false, PopupPlacement.PopupCenterOn.Center, Vector3.zero), OnMythosReminderFinished);
				}
				return;
			}

			// Hide existing menus if visible
			if (MenuViewManager<MoM_NodeMonster>.IsVisible) {
				MenuViewManager<MoM_NodeMonster>.Hide();
			}
			if (MenuViewManager<MoM_NodeItem>.IsVisible) {
				MenuViewManager<MoM_NodeItem>.Hide();
			}
			
			AudioController.PlaySound(SoundID.UI_Button1);
			MoM_Globals.InvokeNodeClicked(_fsm.Fsm);
		}

		private static void OnMythosReminderFinished()
		{
			MessageViewManager.Hide();
		}
		#endregion
	}
}
