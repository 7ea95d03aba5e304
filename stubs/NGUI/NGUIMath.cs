// Stand-in for NGUI's NGUIMath: frame-rate independent spring easing and momentum dampening.
using UnityEngine;

public static class NGUIMath
{
	// Moves 'from' towards 'to' as if lerping by strength/1000 once every millisecond of deltaTime.
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, SpringFactor(strength, deltaTime));
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringFactor(strength, deltaTime));
	}

	static float SpringFactor(float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - Mathf.Pow(1f - step, ms);
	}

	// Decays the velocity by strength/1000 each millisecond; returns the distance it covered meanwhile.
	public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float keep = 1f - Mathf.Clamp01(0.001f * strength);
		float total = Mathf.Pow(keep, ms);
		// sum of keep^i for i = 1..ms
		float sum = keep >= 1f ? ms : keep * (1f - total) / (1f - keep);
		Vector2 offset = velocity * (sum * 0.06f);
		velocity = velocity * total;
		return offset;
	}
}
