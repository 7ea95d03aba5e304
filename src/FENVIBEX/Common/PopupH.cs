/*
 * Defines two immutable value types that describe a popup apart from its prefab. PopupStyle holds
 * the sprite to show and an optional extra sprite name. PopupPlacement says whether to use a given
 * world position and which anchor to center on.
 */
using UnityEngine;

/// <summary>
/// A temporary holder for all popups, used to separate popup information from the popup prefab
/// </summary>
namespace FENVIBEX.Common
{
	public struct PopupStyle
	{
		public readonly Sprite NodeSprite;
        public readonly string SpriteExtraName;

		/// <summary>
		/// Leaves SpriteExtraName null, the same as a default-constructed PopupStyle.
		/// </summary>
		public PopupStyle(Sprite nodeSprite)
		{
			NodeSprite = nodeSprite;
            SpriteExtraName = null;
		}

        public PopupStyle(Sprite nodeSprite, string extraSpriteName)
        {
            NodeSprite = nodeSprite;
            SpriteExtraName = extraSpriteName;
        }
    }

	public struct PopupPlacement
	{
		public enum PopupCenterOn
		{
			/// <summary>
			/// Porthole is explicitly 0, so it is also the Pivot of a default PopupPlacement.
			/// </summary>
			Porthole = 0,
			Center,
			OutsideIcon,
		};

		public readonly bool UseWorldPosition;
		public readonly PopupCenterOn Pivot;
		public readonly Vector3 WorldPosition;

		public PopupPlacement(bool useWorldPosition, PopupCenterOn pivot, Vector3 worldPosition)
		{
			UseWorldPosition = useWorldPosition;
			Pivot = pivot;
			WorldPosition = worldPosition;
		}
	}
}
