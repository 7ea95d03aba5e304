// Stand-in for NGUI's UICenterOnChild: moves the enclosing scroll view so a child sits at the panel's centre, and reports it.
using UnityEngine;

/// <summary>
/// Centres the child by moving the scroll view's content at once, unlike NGUI, which eases the
/// panel there over several frames with a spring.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	// Centres on the active child nearest to the panel's centre.
	public void Recenter()
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view == null)
		{
			return;
		}
		Vector2 centre = CentreOf(view);
		Transform best = null;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			Vector3 p = PositionIn(child, view.transform);
			float d = (new Vector2(p.x, p.y) - centre).sqrMagnitude;
			if (d < bestDistance)
			{
				bestDistance = d;
				best = child;
			}
		}
		if (best != null)
		{
			CenterOn(best);
		}
	}

	public void CenterOn(Transform target)
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view == null || target == null)
		{
			return;
		}
		Vector3 p = PositionIn(target, view.transform);
		Vector2 centre = CentreOf(view);
		Vector3 offset = new Vector3(p.x - centre.x, p.y - centre.y, 0f);
		if (view.movement == UIScrollView.Movement.Horizontal)
		{
			offset.y = 0f;
		}
		else if (view.movement == UIScrollView.Movement.Vertical)
		{
			offset.x = 0f;
		}
		view.MoveRelative(-offset);
		mCenteredObject = target.gameObject;
		if (onCenter != null)
		{
			onCenter(mCenteredObject);
		}
	}

	static Vector2 CentreOf(UIScrollView view)
	{
		UIPanel panel = view.panel;
		return panel != null ? panel.clipOffset : Vector2.zero;
	}

	// The target's position in the ancestor's local space.
	static Vector3 PositionIn(Transform target, Transform ancestor)
	{
		Vector3 p = target.localPosition;
		for (Transform t = target.parent; t != null && t != ancestor; t = t.parent)
		{
			p = t.localRotation * Vector3.Scale(p, t.localScale) + t.localPosition;
		}
		return p;
	}
}
