using UnityEngine;

namespace FENVIBEX.Common
{
/// <summary>
/// Attaching this to a panel will let you drag the contents of a grid via mouse or touch.
/// For this script to work, the contents of the panel must be anchored not to the panel,
/// but to the edges of the scroll view. If you don't like this, use UIDragObject instead.
/// Note that this script is not required for dragging. All scroll views will be draggable.
/// This script merely provides extra functionality.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Drag Scroll View Infinite")]
public class UIDragScrollViewInfinite : UIDragScrollView
{
	private void OnScroll(float delta)
	{
		// The scroll is forwarded only while this component is active and a scroll view is set.
		if (scrollView && NGUITools.GetActive(this))
		{
			// The second argument passes true to Scroll along with the wheel delta.
			scrollView.Scroll(delta, true);
		}
	}
}
}
