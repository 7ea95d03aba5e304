using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// A glow drawn behind a node: the node's sprite in the highlight colour.
	/// </summary>
	[RequireComponent(typeof(SpriteRenderer))]
	public class GameViewHighlight : MonoBehaviour
	{
		private SpriteRenderer _renderer;
		private Color _color = Color.white;

		public void InitializeHighlight(Sprite nodeSprite, Color color)
		{
			_color = color;
			Renderer.sprite = nodeSprite;
			Renderer.color = color;
		}

		public void SetSortingLayer(string sortingLayerName, int sortingOrder)
		{
			Renderer.sortingLayerName = sortingLayerName;
			Renderer.sortingOrder = sortingOrder;
		}

		/// <summary>
		/// Fraction of the highlight colour's own alpha, used by the pool's fade.
		/// </summary>
		public float Alpha
		{
			set
			{
				Color c = _color;
				c.a = _color.a * Mathf.Clamp01(value);
				Renderer.color = c;
			}
		}

		private SpriteRenderer Renderer
		{
			get
			{
				if (_renderer == null)
				{
					_renderer = GetComponent<SpriteRenderer>();
					if (_renderer == null)
					{
						_renderer = gameObject.AddComponent<SpriteRenderer>();
					}
				}
				return _renderer;
			}
		}
	}
}
