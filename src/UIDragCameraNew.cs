/*
 * Forwards NGUI press, drag and scroll events on this object to a UIDraggableCameraNew, found
 * among the parents on Awake when none is assigned; events are dropped while disabled, inactive or
 * unmatched.
 */
using UnityEngine;

public class UIDragCameraNew : MonoBehaviour
{
	public UIDraggableCameraNew draggableCamera;

	void Awake ()
	{
		if (draggableCamera == null)
		{
			draggableCamera = NGUITools.FindInParents<UIDraggableCameraNew>(gameObject);
		}
	}

	void OnPress (bool isPressed) { if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Press(isPressed); }
	void OnDrag (Vector2 delta) { if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Drag(delta); }
	void OnScroll (float delta) { if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Scroll(delta); }
}
