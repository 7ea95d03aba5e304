// Stand-in for NGUI's UIDragObject: only its DragEffect setting, which the game's draggable camera reads.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public enum DragEffect
	{
		MomentumAndSpring,
	}

	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
}
