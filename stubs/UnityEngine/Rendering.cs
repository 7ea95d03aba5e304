// Stand-in for the engine's renderers and Animator (UnityEngine): components that hold render state and parameters.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		Material m_Shared;
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material sharedMaterial
		{
			get { return m_Shared; }
			set { m_Shared = value; m_Instanced = false; }
		}

		// The first read gives this renderer its own copy of the shared material, as the engine does.
		public Material material
		{
			get
			{
				if (!m_Instanced)
				{
					m_Shared = m_Shared != null ? new Material(m_Shared) { name = m_Shared.name + " (Instance)" } : new Material();
					m_Instanced = true;
				}
				return m_Shared;
			}
			set { m_Shared = value; m_Instanced = true; }
		}


		// World box of a unit quad (or the sprite's size) under the transform.
		public virtual Bounds bounds
		{
			get { return WorldBounds(new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f))); }
		}

		internal Bounds WorldBounds(Bounds local)
		{
			Vector3 a = local.min, b = local.max;
			Bounds result = new Bounds(transform.TransformPoint(a), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				result.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? b.x : a.x, (i & 2) != 0 ? b.y : a.y, (i & 4) != 0 ? b.z : a.z)));
			}
			return result;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		public override Bounds bounds
		{
			get { return sprite != null ? WorldBounds(sprite.bounds) : base.bounds; }
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();


		public void SetInteger(string name, int value) { m_Ints[name] = value; }
	}
}
