/*
 * Lets the player interact with an item node through up to four options, each pairing a label with
 * a PlayMaker event name. Either Initialize path gives the node four empty option slots when it
 * has a model and sets its image. Interact(int) fires the chosen slot's event on the FSM only
 * while the item menu is open. When the item is revealed it registers itself with the item
 * manager.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;
using FENVIBEX.Common.TableData;

namespace FENVIBEX.MoM
{
	// Items YES do have to be facing the camera.
	public class MoM_NodeItem : MoM_NodeFeature
	{
		#region serialized fields
		/// <summary>
		/// The item's data model; other code reaches it only through Model and the public
		/// Initialize.
		/// </summary>
		[SerializeField]
		private ItemModel _model;
		public ItemModel Model
		{
			get { return _model; }
		}
		
		[System.Serializable]
		public class InteractionOption
		{
			public LocalizationPacket	Localization;
			public string				EventName;
		}
		[SerializeField]
		private InteractionOption[] _interactions;
		
		#endregion
		
		#region private fields
		/// <summary>
		/// True for items created at runtime; this turns off FSM serialization and sets the initial
		/// visibility.
		/// </summary>
		private bool _wasGenerated;
		#endregion
		
		#region public properties
		public LocalizationPacket ItemName
		{
			get { return _model != null ? _model.Name : null; }
		}
		public Sprite ItemImage
		{
			get
			{
				if (_model == null || _model.Image == null)
				{
					return null;
				}
				// An image reference with no path gives null instead of loading an asset.
				if (!_model.Image.HasPath)
				{
					return null;
				}
				return _model.Image.Asset;
			}
		}
		public InteractionOption[] Interactions
		{
			get { return _interactions; }
		}
		public bool WasGenerated
		{
			get { return _wasGenerated; }
		}
		#endregion

		#region unity lifecycle
		protected override void Initialize()
		{
			if (_model != null)
			{
				// When a serialized model exists, any serialized option slots are replaced by four
				// empty ones before base initialization runs.
				_interactions = new InteractionOption[] {
					new InteractionOption() { Localization = null, EventName = null },
					new InteractionOption() { Localization = null, EventName = null },
					new InteractionOption() { Localization = null, EventName = null },
					new InteractionOption() { Localization = null, EventName = null },
				};
			}
			
			if(_model != null){
				InitializeImage(_model.Image);
			}

			base.Initialize();
		}
		#endregion
		
		public void Initialize(ItemModel model, bool wasGenerated)
		{
			if (model == null)
			{
				return;
			}
			
			// Slots are reset only when the model changes, so calling again with the same model
			// keeps the options already set.
			if (_model != model)
			{
				_model = model;
				_interactions = new InteractionOption[] {
					new InteractionOption() { Localization = null, EventName = null },
					new InteractionOption() { Localization = null, EventName = null },
					new InteractionOption() { Localization = null, EventName = null },
					new InteractionOption() { Localization = null, EventName = null },
				};
			}
			_wasGenerated = wasGenerated;
			// Generated items start visible and placed items start hidden.
			_isVisible = wasGenerated;
			
			if(_model != null){
				InitializeImage(_model.Image);
			}
		}

		public void Interact()
		{
			if (_fsm != null)
			{
				_fsm.SendEvent("ACTIVATE_ITEM");
			}
		}
		
		protected override bool IsFsmSerialized
		{
			// Only items placed in the scene have their FSM state serialized.
			get { return !_wasGenerated; }
		}

		#region public methods
		public void Interact(int index)
		{
			// Does nothing unless the item menu is visible.
			if (_interactions == null || !MenuViewManager<MoM_NodeItem>.IsVisible)
			{
				return;
			}
			
			// Clamp this just in case
			index = Mathf.Clamp(index, 0, 3);
			
			if (string.IsNullOrEmpty(_interactions[index].EventName))
			{
				Debug.LogWarning("No event associated with index: " + index);
				return;
			}
			
			if (_fsm != null)
			{
				_fsm.Fsm.Event(_interactions[index].EventName);
			}
		}
		
		public void SetInteractionOption(int index, LocalizationPacket localization, string eventName)
		{
			if (_interactions == null)
			{
				return;
			}
			
			// Uses the same clamp as Interact, so an out-of-range index overwrites the first or
			// last slot.
			index = Mathf.Clamp(index, 0, 3);
			_interactions[index].Localization = localization;
			_interactions[index].EventName = eventName;
		}
		#endregion

		#region protected methods
		protected override void OnReveal()
		{
			base.OnReveal();
			// The item joins the manager only once it has been revealed, not when it is created.
			Manager<MoM_NodeItem>.AddItem(this);
		}
		#endregion
	}
}
