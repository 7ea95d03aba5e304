/*
 * Binds one monster to its thumbnail. LoadModel unsubscribes from the previous monster, subscribes
 * to the new monster's damage and copy-ID events, and pushes their current values through the same
 * handlers, so the first draw and later updates share one path. _listenedModel remembers which
 * monster holds the subscriptions, so they can be removed when the view is rebound or destroyed.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Thumbnail for one monster node: image, name, token colour and damage, kept current through
	/// the monster's change events.
	/// </summary>
	public class MoM_MonsterMiniView : MiniViewBase<MoM_NodeMonster>
	{
		[SerializeField]
		private UI2DSprite _sprite;

		[SerializeField]
		private UISprite _spriteToken;

		[SerializeField]
		private LocalizedTextNGUI _labelName;

		[SerializeField]
		private UILabel _labelDamage;

		private MoM_NodeMonster _listenedModel;

		protected override void LoadModel()
		{
			if (_listenedModel != null)
			{
				_listenedModel.DamageChanged -= OnDamageChanged;
				_listenedModel.CopyIDChanged -= OnCopyIDChanged;
				_listenedModel = null;
			}
			if (_model == null)
			{
				// With no model the old subscriptions are gone, but the widgets keep their last
				// values.
				return;
			}

			_listenedModel = _model;
			_model.DamageChanged += OnDamageChanged;
			_model.CopyIDChanged += OnCopyIDChanged;

			if (_sprite != null)
			{
				_sprite.sprite2D = _model.Image;
			}
			if (_labelName != null)
			{
				_labelName.UpdateLocalization(_model.MonsterName);
			}
			OnCopyIDChanged(_model.CopyID);
			OnDamageChanged(_model.DamageCount);
		}

		private void OnDamageChanged(int newDamCount)
		{
			if (_labelDamage != null)
			{
				_labelDamage.text = newDamCount.ToString();
			}
		}

		private void OnCopyIDChanged(int newId)
		{
			if (_spriteToken != null)
			{
				string spriteName = MoM_NodeMonster.GetSpriteForToken(newId);
				_spriteToken.spriteName = spriteName;
				// Hidden only when the token lookup gives null; an empty name still leaves the
				// object shown.
				_spriteToken.gameObject.SetActive(spriteName != null);
			}
		}

		private void OnDestroy()
		{
			if (_listenedModel != null)
			{
				_listenedModel.DamageChanged -= OnDamageChanged;
				_listenedModel.CopyIDChanged -= OnCopyIDChanged;
			}
		}
	}
}
