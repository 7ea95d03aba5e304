// Stand-in for the engine's Object.Instantiate (UnityEngine): deep copy of a hierarchy with references inside it remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		sealed class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}

		static readonly Assembly s_Stubs = typeof(Cloner).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Pose? pose)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> map = new Dictionary<object, object>(new RefEq());
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				return CloneAsset(original, map);
			}
			GameObject root = CopyTree(source, map);
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
			{
				if (kv.Key is Component c && !(c is Transform))
				{
					CopyFields(c, kv.Value, map);
				}
			}
			root.m_Name = source.m_Name + "(Clone)";
			Transform rt = root.m_Transform;
			Transform st = source.m_Transform;
			if (parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
				if (worldPositionStays)
				{
					rt.position = st.position;
					rt.rotation = st.rotation;
				}
			}
			else if (pose == null)
			{
				rt.localPosition = st.position;
				rt.localRotation = st.rotation;
				rt.localScale = st.lossyScale;
			}
			if (pose != null)
			{
				rt.position = pose.Value.position;
				rt.rotation = pose.Value.rotation;
			}
			root.m_Prefab = false;
			if (root.activeInHierarchy)
			{
				Engine.ActivationChanged(root);
			}
			return (Object)map[original];
		}

		// Objects and components first (held out of the scene while their fields are copied).
		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.m_Name, true);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			go.m_Transform.localPosition = src.m_Transform.localPosition;
			go.m_Transform.localRotation = src.m_Transform.localRotation;
			go.m_Transform.localScale = src.m_Transform.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				if (c is Behaviour b)
				{
					((Behaviour)copy).m_Enabled = b.m_Enabled;
				}
				go.m_Components.Add(copy);
				map[c] = copy;
				Engine.ComponentAdded(copy);
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed)
				{
					continue;
				}
				GameObject cc = CopyTree(child.m_GameObject, map);
				cc.m_Prefab = false;
				cc.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		static Object CloneAsset(Object original, Dictionary<object, object> map)
		{
			Object copy;
			if (original is Material m)
			{
				copy = new Material(m);
			}
			else
			{
				copy = (Object)JsonAssets.New(original.GetType());
				copy.m_Id = Object.NewId();
				map[original] = copy;
				CopyFields(original, copy, map);
			}
			copy.m_Name = original.m_Name + "(Clone)";
			if (copy is ScriptableObject so)
			{
				Engine.AssetCreated(so);
			}
			return copy;
		}

		// Serialized fields of game types; every field of the stand-ins' own types.
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] result;
			if (s_Fields.TryGetValue(type, out result))
			{
				return result;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject))
				{
					break;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t.Assembly == s_Stubs ? !f.IsLiteral : (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType)))
					{
						list.Add(f);
					}
				}
			}
			result = list.ToArray();
			s_Fields[type] = result;
			return result;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serializable(t.GetGenericArguments()[0]);
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType)
			{
				return false;
			}
			return t.Assembly == s_Stubs || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in FieldsOf(src.GetType()))
			{
				if (f.DeclaringType.Assembly == s_Stubs && f.IsInitOnly)
				{
					object existing = f.GetValue(dst);
					if (existing is IDictionary dd && f.GetValue(src) is IDictionary sd)
					{
						dd.Clear();
						foreach (DictionaryEntry de in sd)
						{
							dd[de.Key] = CopyValue(de.Value, map);
						}
					}
					else if (existing is IList dl && !(existing is Array) && f.GetValue(src) is IList sl)
					{
						dl.Clear();
						foreach (object o in sl)
						{
							dl.Add(CopyValue(o, map));
						}
					}
					continue;
				}
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null)
			{
				return null;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType)
			{
				return v;
			}
			object mapped;
			if (map.TryGetValue(v, out mapped))
			{
				return mapped;
			}
			if (v is Object)
			{
				return v;
			}
			if (v is Delegate d)
			{
				Delegate result = null;
				foreach (Delegate part in d.GetInvocationList())
				{
					object target;
					Delegate p = part.Target != null && map.TryGetValue(part.Target, out target) ? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part;
					result = Delegate.Combine(result, p);
				}
				return result;
			}
			if (v is Array arr)
			{
				Array copy = (Array)arr.Clone();
				map[v] = copy;
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				}
				return copy;
			}
			if (v is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (object o in list)
				{
					copy.Add(CopyValue(o, map));
				}
				return copy;
			}
			if (v is IDictionary dict && t.IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (DictionaryEntry de in dict)
				{
					copy[de.Key] = CopyValue(de.Value, map);
				}
				return copy;
			}
			// Each source object is copied once through map, so two fields that share one instance
			// still share one copy, and cycles end. Unity's serializer instead gives each
			// reference to a plain serializable class its own copy.
			if (t.Assembly == s_Stubs || t.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = JsonAssets.New(t);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}
