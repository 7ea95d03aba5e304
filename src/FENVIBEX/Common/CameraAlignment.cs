using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Turns objects to lie in the main camera's view plane, facing it.
	/// </summary>
	public static class CameraAlignment
	{
		public static void AlignToViewPlane(Transform t)
		{
			Camera cam = Camera.main;
			if (t == null || cam == null)
			{
				return;
			}

			t.rotation = cam.transform.rotation;
		}
	}
}
