// Stand-in for NGUI's UIDragObject: only its DragEffect value, which the game's draggable camera uses.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public enum DragEffect
	{
		MomentumAndSpring,
	}
}
