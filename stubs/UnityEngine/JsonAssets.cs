// Stand-in for the engine's asset serialization (UnityEngine): .asset JSON read into serialized fields by their declared names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
	internal static class JsonAssets
	{
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Type FindType(string fullName)
		{
			if (string.IsNullOrEmpty(fullName))
			{
				return null;
			}
			Type t;
			if (s_Types.TryGetValue(fullName, out t))
			{
				return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(fullName, false);
				if (t != null)
				{
					break;
				}
			}
			if (t == null)
			{
				Debug.LogError("JSON asset: unknown type " + fullName);
				return null;
			}
			s_Types[fullName] = t;
			return t;
		}

		// Public instance fields not [NonSerialized], and non-public ones with [SerializeField], base classes' too.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (s_Fields.TryGetValue(type, out result))
			{
				return result;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			HashSet<string> seen = new HashSet<string>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					// A base-class field whose name a derived field already took is skipped
					// silently here; Unity reports a field name serialized twice as an error.
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && seen.Add(f.Name))
					{
						list.Add(f);
					}
				}
			}
			result = list.ToArray();
			s_Fields[type] = result;
			return result;
		}

		internal static void Populate(object target, JsonElement e)
		{
			if (target == null || e.ValueKind != JsonValueKind.Object)
			{
				return;
			}
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				JsonElement v;
				if (e.TryGetProperty(f.Name, out v) || TryFormerName(f, e, out v))
				{
					f.SetValue(target, Read(v, f.FieldType));
				}
			}
		}

		static bool TryFormerName(FieldInfo f, JsonElement e, out JsonElement v)
		{
			foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
			{
				if (e.TryGetProperty(a.oldName, out v))
				{
					return true;
				}
			}
			v = default(JsonElement);
			return false;
		}

		internal static object Read(JsonElement e, Type t)
		{
			if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t == typeof(string))
			{
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			}
			if (t == typeof(bool))
			{
				return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
			}
			if (t.IsEnum)
			{
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			}
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (t == typeof(char))
				{
					string s = e.GetString();
					return string.IsNullOrEmpty(s) ? '\0' : s[0];
				}
				if (t == typeof(long) || t == typeof(ulong))
				{
					return Convert.ChangeType(e.GetDecimal(), t);
				}
				return Convert.ChangeType(e.GetDouble(), t);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				// In this stub a string names a Resources path; Unity's own asset files refer to
				// objects by file ID and GUID.
				if (e.ValueKind == JsonValueKind.String)
				{
					return Resources.Load(e.GetString(), t);
				}
				Type st = TypeOf(e, t);
				if (st != null && typeof(ScriptableObject).IsAssignableFrom(st) && !st.IsAbstract)
				{
					ScriptableObject so = (ScriptableObject)Activator.CreateInstance(st, true);
					Populate(so, e);
					Engine.AssetCreated(so);
					return so;
				}
				return null;
			}
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				if (e.ValueKind != JsonValueKind.Array)
				{
					return Array.CreateInstance(et, 0);
				}
				Array arr = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
				{
					arr.SetValue(Read(item, et), i++);
				}
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(t);
				if (e.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement item in e.EnumerateArray())
					{
						list.Add(Read(item, et));
					}
				}
				return list;
			}
			if (t == typeof(object))
			{
				switch (e.ValueKind)
				{
					case JsonValueKind.String: return e.GetString();
					case JsonValueKind.Number: return e.GetDouble();
					case JsonValueKind.True: return true;
					case JsonValueKind.False: return false;
				}
			}
			if (e.ValueKind != JsonValueKind.Object)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			Type ct = TypeOf(e, t);
			if (ct == null || ct.IsAbstract || ct.IsInterface)
			{
				Debug.LogError("JSON asset: no concrete type for a " + t);
				return null;
			}
			object obj = New(ct);
			Populate(obj, e);
			return obj;
		}

		static Type TypeOf(JsonElement e, Type declared)
		{
			JsonElement tn;
			if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("$type", out tn))
			{
				return FindType(tn.GetString());
			}
			return declared;
		}

		// A fresh instance with its initializers run when it has a parameterless constructor.
		internal static object New(Type t)
		{
			if (t.IsValueType)
			{
				return Activator.CreateInstance(t);
			}
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
