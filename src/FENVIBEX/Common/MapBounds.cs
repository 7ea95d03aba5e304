using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// The area the camera may look at on the map's plane (x, y): the union of the visible tiles,
	/// set by the tile manager. Until it is first set there is no limit; with no visible tile it
	/// holds nothing.
	/// </summary>
	public static class MapBounds
	{
		private static bool s_isSet;
		private static float s_left;
		private static float s_bottom;
		private static float s_right;
		private static float s_top;

		private static bool IsEmpty
		{
			get { return s_left > s_right || s_bottom > s_top; }
		}

		public static void UpdateBounds(float left, float bottom, float right, float top)
		{
			s_left = left;
			s_bottom = bottom;
			s_right = right;
			s_top = top;
			s_isSet = true;
		}

		public static bool Contains(Vector3 worldPos)
		{
			if (!s_isSet)
			{
				return true;
			}

			return worldPos.x >= s_left && worldPos.x <= s_right &&
				worldPos.y >= s_bottom && worldPos.y <= s_top;
		}

		/// <summary>
		/// The nearest point inside the bounds (z kept); the point itself when there is no limit or
		/// nothing to clamp into.
		/// </summary>
		public static Vector3 ClampToBounds(Vector3 worldPos)
		{
			if (!s_isSet || IsEmpty)
			{
				return worldPos;
			}

			return new Vector3(Mathf.Clamp(worldPos.x, s_left, s_right), Mathf.Clamp(worldPos.y, s_bottom, s_top), worldPos.z);
		}
	}
}
