/*
 * Shared base for message actions. OnEnter calls the subclass PerformAction, which in each
 * subclass shown first calls BeginDisplayMessage to resolve the localized text and the source
 * object before GetStyle and GetPlacement build the popup. _messageSource and _nodeSource carry
 * that source between these calls, and LogMessage records the message for the current round.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using UnityEngine;

	using FENVIBEX.Common;

	public abstract class DisplayMessageBase : FsmStateAction
	{
		[RequiredField]
		[HutongGames.PlayMaker.Tooltip("The Message to be displayed.")]
		public MoM_LocalizationPacket Message;
		public PopupPlacement.PopupCenterOn Pivot;

		protected MoM_NodeBase _nodeSource;
		protected FsmGameObject _messageSource;

		protected abstract void PerformAction();

		/// <summary>
		/// Clears the cached sources and the message key, so a reset action carries nothing over.
		/// </summary>
		public override void Reset()
		{
			_nodeSource = null;
			_messageSource = null;
			if(Message != null)
			{
				Message.Key = null;
			}
			base.Reset();
		}

		public override void OnEnter()
		{
			PerformAction();
		}

		/// <summary>
		/// Reports the message packet's own validation error to the PlayMaker editor before the
		/// base checks run.
		/// </summary>
		public override string ErrorCheck()
		{
			string error = null;
			if(!Message.IsValid(out error))
			{
				return error;
			}
			return base.ErrorCheck();
		}

		/// <summary>
		/// Order matters: the source passed in is kept first, localization may name a different
		/// source object that then replaces it, and only then is the node looked up, so _nodeSource
		/// matches the final source.
		/// </summary>
		protected void BeginDisplayMessage(FsmGameObject messageSource)
		{
			_messageSource = messageSource;

			GameObject resolvedSource = null;
			Message.LocalizedValue = Message.ResolveLocalization(out resolvedSource);
			if(resolvedSource != null)
			{
				_messageSource = resolvedSource;
			}

			_nodeSource = GetNodeSource();
		}

		/// <summary>
		/// Monster nodes get a second sprite chosen from their CopyID token; other nodes use only
		/// the node sprite, or null when there is no node.
		/// </summary>
		protected PopupStyle GetStyle()
		{
			if(_nodeSource is MoM_NodeMonster)
			{
				MoM_NodeMonster monster = _nodeSource as MoM_NodeMonster;
				return new PopupStyle(_nodeSource.NodeSprite, MoM_NodeMonster.GetSpriteForToken(monster.CopyID));
			}

			return new PopupStyle(_nodeSource != null ? _nodeSource.NodeSprite : null);
		}

		/// <summary>
		/// With a source object, the popup is anchored at its world position; otherwise it is
		/// unanchored and the zero position is passed.
		/// </summary>
		protected PopupPlacement GetPlacement()
		{
			if(_messageSource != null && _messageSource.Value != null)
			{
				return new PopupPlacement(true, Pivot, _messageSource.Value.transform.position);
			}

			return new PopupPlacement(false, Pivot, Vector3.zero);
		}

		protected MoM_NodeBase GetNodeSource()
		{
			if(_messageSource == null || _messageSource.Value == null)
			{
				return null;
			}

			return _messageSource.Value.GetComponent<MoM_NodeBase>();
		}

		/// <summary>
		/// Stores the packet with the current GameData.Round in the message cache.
		/// </summary>
		protected void LogMessage()
		{
			if(Message != null)
			{
				MoM_MasterMessageCache.AddMessage(GameData.Round, Message);
			}
		}

		protected void FinishAction()
		{
			Finish();
		}
	}
}
