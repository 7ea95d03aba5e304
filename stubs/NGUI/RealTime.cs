// Stand-in for NGUI's RealTime: time that ignores the time scale.
using UnityEngine;

public static class RealTime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
