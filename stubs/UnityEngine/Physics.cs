// Stand-in for the engine's Physics, colliders and Camera (UnityEngine): ray casts against BoxColliders, orthographic screen rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		// World axis-aligned box around the eight transformed corners.
		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f;
				Bounds result = new Bounds(transform.TransformPoint(center - h), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					result.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
				}
				return result;
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// Every enabled, active BoxCollider on a layer in the mask that the ray enters within maxDistance, nearest first.
		internal static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.Objects())
			{
				if (go.m_Destroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_Components)
				{
					float d;
					// Only BoxColliders can be hit, and they are tested against their world
					// axis-aligned bounds. This means a rotated box is hit over a larger volume
					// than in Unity, which tests the oriented box.
					if (c is BoxCollider box && box.enabled && !box.m_Destroyed && box.bounds.IntersectRay(ray, out d) && d <= maxDistance)
					{
						hits.Add(new RaycastHit { collider = box, distance = d, point = ray.GetPoint(d) });
					}
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Both values are fixed and have no setter, and ScreenPointToRay treats every camera as
		/// orthographic. Unity lets both be set and casts perspective rays for perspective cameras.
		/// </summary>
		public float orthographicSize { get; } = 5f;
		public float nearClipPlane { get; } = 0.3f;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects())
				{
					if (go.CompareTag("MainCamera") && go.activeInHierarchy)
					{
						Camera cam = go.GetComponent<Camera>();
						if (cam != null && cam.enabled)
						{
							return cam;
						}
					}
				}
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = position.x / Screen.width * 2f - 1f;
			float ny = position.y / Screen.height * 2f - 1f;
			Transform t = transform;
			Vector3 local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
			return new Ray(t.position + t.rotation * local, t.forward);
		}
	}
}
