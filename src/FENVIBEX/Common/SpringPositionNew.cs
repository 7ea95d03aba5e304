using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Springs an object toward a target position over frames, then disables itself.
	/// </summary>
	public class SpringPositionNew : MonoBehaviour
	{
		private const float kArriveDistance = 0.001f;

		public Vector3 target = Vector3.zero;
		public float strength = 10f;
		public bool worldSpace = false;
		public bool ignoreTimeScale = false;

		/// <summary>
		/// Starts (or retargets) the spring on go; worldSpace and ignoreTimeScale keep their last
		/// values.
		/// </summary>
		public static SpringPositionNew Begin(GameObject go, Vector3 pos, float strength)
		{
			SpringPositionNew sp = go.GetComponent<SpringPositionNew>();
			if (sp == null)
			{
				sp = go.AddComponent<SpringPositionNew>();
			}
			sp.target = pos;
			sp.strength = strength;
			if (!sp.enabled)
			{
				sp.enabled = true;
			}
			return sp;
		}

		private void Update()
		{
			float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			// Frame-rate independent spring: the remaining distance shrinks by exp(-strength*t).
			float factor = 1f - (float)System.Math.Exp(-strength * delta);

			Vector3 current = worldSpace ? transform.position : transform.localPosition;
			Vector3 next = Vector3.Lerp(current, target, factor);
			bool arrived = (next - target).sqrMagnitude <= kArriveDistance * kArriveDistance;
			if (arrived)
			{
				next = target;
			}

			if (worldSpace)
			{
				transform.position = next;
			}
			else
			{
				transform.localPosition = next;
			}

			if (arrived)
			{
				enabled = false;
			}
		}
	}
}
