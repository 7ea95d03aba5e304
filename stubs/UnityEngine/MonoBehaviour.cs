// Stand-in for the engine's MonoBehaviour and ScriptableObject (UnityEngine): script bases, coroutine control.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_EnabledState;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(routine); }

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }

		public void StopAllCoroutines() { Coroutines.StopAll(this); }

	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			// A type that is not a ScriptableObject throws here, unlike Unity, which logs an error
			// and returns null.
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.AssetCreated(so);
			return so;
		}
	}
}
