// Stand-in helper for PlayMaker's template instancing (HutongGames.PlayMaker): deep copy of an FSM's serialized data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace HutongGames.PlayMaker
{
	internal static class FsmCopier
	{
		// Copies serialized fields deeply; assets (UnityEngine.Object), events, strings and types are shared.
		internal static T Copy<T>(T source) where T : class
		{
			return (T)CopyValue(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
		}

		// The engine's rule: public and not [NonSerialized], or marked [SerializeField].
		internal static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly)
			{
				return false;
			}
			// Unlike Unity, the field's type is not checked, so a public Dictionary field, which
			// Unity skips, is still copied here.
			return field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField), true);
		}

		private static object CopyValue(object value, Dictionary<object, object> copies)
		{
			if (value == null)
			{
				return null;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || value is Type
				|| value is UnityEngine.Object || value is FsmEvent || value is Delegate)
			{
				return value;
			}
			object existing;
			// Unlike Unity's serializer, which stores plain classes by value and so splits shared
			// objects into separate copies, this map keeps shared references and cycles.
			if (!t.IsValueType && copies.TryGetValue(value, out existing))
			{
				return existing;
			}

			if (t.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				copies[value] = copy;
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i), copies), i);
				}
				return copy;
			}

			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				copies[value] = copy;
				foreach (object element in (IList)value)
				{
					copy.Add(CopyValue(element, copies));
				}
				return copy;
			}

			object result = CreateInstance(t);
			if (!t.IsValueType)
			{
				copies[value] = result;
			}
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo field in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(field) || (t.IsValueType && !field.IsStatic))
					{
						field.SetValue(result, CopyValue(field.GetValue(value), copies));
					}
				}
			}
			return result;
		}

		private static object CreateInstance(Type t)
		{
			if (t.IsValueType)
			{
				return Activator.CreateInstance(t);
			}
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
			{
				return ctor.Invoke(null);
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
