// Stand-in for NGUI's UICamera: delivers the host's input on UI objects as messages by name, keeping the current touch state.
//
// Host calls (the start and the tests feed input through these; touchId -1 is the left mouse button, 0, 1, ... are fingers):
//   UICamera.HostPress(GameObject go, bool pressed, int touchId = -1)
//       pressed: OnPress(true) to go, which becomes the touch's pressed object.
//       released: OnDragOut(dragged) to the object the drag is over (if another one), OnDragEnd() to the
//       pressed object (if it was dragged), OnPress(false) to the pressed object, then OnClick() to it when
//       released over it (go == pressed object) and the click was not cancelled (clickNotification).
//   UICamera.HostClick(GameObject go, int touchId = -1)
//       HostPress(go, true) then HostPress(go, false): OnPress(true), OnPress(false), OnClick().
//       A UIButton's onClick, a UIToggle's value flip and a UIPopupList's opening come from that OnClick.
//   UICamera.HostDrag(GameObject go, Vector2 delta, int touchId = -1)
//       drags the touch (pressing go first if the touch is not pressed): OnDragStart() the first time,
//       then OnDrag(delta), both to the pressed object; pos moves by delta.
//   UICamera.HostDragOver(GameObject go, int touchId = -1)
//       the dragging touch moves over go: OnDragOut(dragged) to the object it was over, OnDragOver(dragged) to go.
//   UICamera.HostScroll(GameObject go, float delta)
//       OnScroll(delta) to go.
//   UICamera.HostHover(GameObject go)
//       the pointer rests over go (null: over nothing); hoveredObject, isOverUI and Raycast answer from it
//       outside the calls above.
// Messages go to every component on the object, by name, private methods of derived types included.
// A null object, or one that is inactive, has a disabled collider or a UIButton that is not isEnabled,
// is "nothing": its messages go to fallThrough instead (if set and active).
// During a call currentTouch, currentTouchID, currentCamera (Camera.main), hoveredObject, lastWorldPosition
// (the hit object's world position), isOverUI, activeTouches and GetTouch are current; afterwards
// currentTouch is null and currentTouchID -100.
using System.Collections.Generic;
using UnityEngine;

public static class UICamera
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	// One mouse button or finger.
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public ClickNotification clickNotification = ClickNotification.Always;
		internal int id;
		internal Vector2 totalDelta;
		internal GameObject pressed;
		internal GameObject current;
		internal bool dragStarted;
	}

	// Drag distances (pixels) beyond which a BasedOnDelta click no longer counts, for the mouse and for fingers.
	const float kMouseClickThreshold = 10f;
	const float kTouchClickThreshold = 40f;

	static readonly Dictionary<int, MouseOrTouch> sTouches = new Dictionary<int, MouseOrTouch>();
	static GameObject sHover;
	static GameObject sHovered;
	static bool sInCall;

	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static Camera currentCamera;
	public static Vector3 lastWorldPosition;
	// Receives the events that hit no UI object.
	public static GameObject fallThrough;
	// The fingers that are down.
	public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();

	// The object under the current touch (during a call) or under the pointer.
	public static GameObject hoveredObject
	{
		get { return sInCall ? sHovered : sHover; }
	}

	// Whether the pointer (or the current touch) is over a UI object.
	public static bool isOverUI
	{
		get
		{
			GameObject go = hoveredObject;
			return go != null && go != fallThrough;
		}
	}

	// Whether a UI object is under the screen point; the host says which one through HostHover.
	public static bool Raycast(Vector3 screenPos)
	{
		return sHover != null && sHover != fallThrough && sHover.activeInHierarchy;
	}

	// The finger with this id while it is down.
	public static MouseOrTouch GetTouch(int id)
	{
		foreach (MouseOrTouch t in activeTouches)
		{
			if (t.id == id)
			{
				return t;
			}
		}
		return null;
	}

	public static void HostHover(GameObject go)
	{
		sHover = go;
	}

	public static void HostPress(GameObject go, bool pressed, int touchId = -1)
	{
		MouseOrTouch t = Touch(touchId);
		GameObject target = Resolve(go);
		Begin(t, target);
		if (pressed)
		{
			t.pressed = target;
			t.current = target;
			t.dragStarted = false;
			t.delta = Vector2.zero;
			t.totalDelta = Vector2.zero;
			t.clickNotification = ClickNotification.Always;
			if (touchId >= 0 && !activeTouches.Contains(t))
			{
				activeTouches.Add(t);
			}
			if (target != null)
			{
				lastWorldPosition = target.transform.position;
			}
			Send(target, "OnPress", true);
		}
		else
		{
			GameObject pressedObject = t.pressed;
			if (t.dragStarted && t.current != null && t.current != pressedObject)
			{
				Send(t.current, "OnDragOut", pressedObject);
			}
			if (t.dragStarted)
			{
				Send(pressedObject, "OnDragEnd");
			}
			Send(pressedObject, "OnPress", false);
			if (pressedObject != null && target == pressedObject && t.clickNotification != ClickNotification.None)
			{
				Send(pressedObject, "OnClick");
			}
			t.pressed = null;
			t.current = null;
			t.dragStarted = false;
			activeTouches.Remove(t);
		}
		End();
	}

	public static void HostClick(GameObject go, int touchId = -1)
	{
		HostPress(go, true, touchId);
		HostPress(go, false, touchId);
	}

	public static void HostDrag(GameObject go, Vector2 delta, int touchId = -1)
	{
		MouseOrTouch t = Touch(touchId);
		if (t.pressed == null && !activeTouches.Contains(t))
		{
			HostPress(go, true, touchId);
		}
		Begin(t, t.current);
		t.delta = delta;
		t.pos += delta;
		t.totalDelta += delta;
		if (!t.dragStarted)
		{
			t.dragStarted = true;
			Send(t.pressed, "OnDragStart");
		}
		Send(t.pressed, "OnDrag", delta);
		float threshold = touchId < 0 ? kMouseClickThreshold : kTouchClickThreshold;
		if (t.clickNotification == ClickNotification.BasedOnDelta && t.totalDelta.magnitude > threshold)
		{
			t.clickNotification = ClickNotification.None;
		}
		End();
	}

	public static void HostDragOver(GameObject go, int touchId = -1)
	{
		MouseOrTouch t = Touch(touchId);
		GameObject target = Resolve(go);
		Begin(t, target);
		if (t.current != target)
		{
			if (t.current != null)
			{
				Send(t.current, "OnDragOut", t.pressed);
			}
			t.current = target;
			if (target != null)
			{
				lastWorldPosition = target.transform.position;
			}
			Send(target, "OnDragOver", t.pressed);
		}
		End();
	}

	public static void HostScroll(GameObject go, float delta)
	{
		MouseOrTouch t = Touch(-1);
		GameObject target = Resolve(go);
		Begin(t, target);
		Send(target, "OnScroll", delta);
		End();
	}

	static MouseOrTouch Touch(int id)
	{
		MouseOrTouch t;
		if (!sTouches.TryGetValue(id, out t))
		{
			t = new MouseOrTouch();
			t.id = id;
			if (id < 0)
			{
				Vector3 mouse = Input.mousePosition;
				t.pos = new Vector2(mouse.x, mouse.y);
			}
			else
			{
				t.pos = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			}
			sTouches[id] = t;
		}
		return t;
	}

	// The object that gets the events aimed at go: go itself if it can be hit, else fallThrough.
	static GameObject Resolve(GameObject go)
	{
		if (go != null && go.activeInHierarchy)
		{
			Collider col = go.GetComponent<Collider>();
			UIButton button = go.GetComponent<UIButton>();
			if ((col == null || col.enabled) && (button == null || button.isEnabled))
			{
				return go;
			}
		}
		if (fallThrough != null && fallThrough.activeInHierarchy)
		{
			return fallThrough;
		}
		return null;
	}

	static void Begin(MouseOrTouch t, GameObject hovered)
	{
		sInCall = true;
		sHovered = hovered;
		currentTouch = t;
		currentTouchID = t.id;
		currentCamera = Camera.main;
	}

	static void End()
	{
		sInCall = false;
		sHovered = null;
		currentTouch = null;
		currentTouchID = -100;
	}

	// Calls the message on every component of the object.
	static void Send(GameObject go, string message, params object[] args)
	{
		if (go == null)
		{
			return;
		}
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb != null)
			{
				Messages.Send(mb, message, args);
			}
		}
	}
}
