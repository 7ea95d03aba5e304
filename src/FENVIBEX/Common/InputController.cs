/*
 * Turns short taps and mouse clicks into clicks on Node components under the pointer. A press
 * position is recorded on touch begin or mouse down. On release, the point is raycast only if it
 * moved less than a fiftieth of the screen width. Touch takes precedence, and the mouse is read
 * only when no finger is down.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	public class InputController : SingletonBehaviour<InputController>
	{
		// check for mouse clicks
		private Vector2 _touchStartPosition;
		private Vector3 _clickStartPosition;
		
		private bool _isEnabled 		= true;
		
		private float _clickThreshold 	= -1.0f;

		public static bool IsEnabled { get { InputController inst = (s_instance as InputController); return inst != null ? inst._isEnabled : false; } set { InputController inst = (s_instance as InputController); if (inst != null && inst._isEnabled != value) { inst._isEnabled = value; } } }
		
		private void Update()
		{
			ProcessTouches();
		}
		
		protected override void Initialize()
		{
			// On a screen 1080 pixels wide this is 21.6 pixels.
			_clickThreshold = Screen.width / 50.0f;
		}
		
		private void ProcessTouches()
		{
			// single touch
			if (Input.touchCount > 0 && Input.touchCount == 1)
			{
				Touch touch = Input.GetTouch(0);

				if (touch.phase == TouchPhase.Began)
				{
					_touchStartPosition = touch.position;
				}
				else if (touch.phase == TouchPhase.Ended)
				{
					float len = (touch.position - _touchStartPosition).magnitude;
					if (len < _clickThreshold)
					{
						RaycastScreen(touch.position);
					}
				}
			}
			
			if (Input.touchCount == 0)
				ProcessMouse();
		}
		
		private void ProcessMouse()
		{
			if (Input.GetMouseButtonDown(0))
			{
				_clickStartPosition = Input.mousePosition;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				float len = (Input.mousePosition - _clickStartPosition).magnitude;
				if (len < _clickThreshold)
				{
					RaycastScreen(Input.mousePosition);
				}
			}
		}
		
		private void RaycastScreen(Vector3 positionScreenCoords)
		{
			// Clicks while input is disabled, over NGUI widgets or during camera moves do not select tiles.
			if (!_isEnabled || UICamera.isOverUI || CameraController.IsCameraMoving || UICamera.Raycast(positionScreenCoords)) return;
			
			Ray ray = Camera.main.ScreenPointToRay (positionScreenCoords);
			
			RaycastHit hitInfo;
			// Only colliders on layer 9 within 100 units are tested, and only a hit carrying a
			// Node is clicked.
			if (Physics.Raycast(ray.origin, ray.direction, out hitInfo, 100f, (1 << 9)))
			{
				Node node = hitInfo.collider.GetComponent<Node>();
				if (node)
				{
					node.Click();
				}
			}
		}
	}
}
