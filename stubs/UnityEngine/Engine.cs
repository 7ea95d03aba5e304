// Stand-in for the engine's player loop (UnityEngine): object registry, script lifecycle, frames, destroys, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static int s_Frame;
		internal static float s_Time;
		internal static bool s_InFrame;
		internal static bool s_InEndOfFrame;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
		static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_PendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
		static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
		static int s_Loading;

		internal static List<GameObject> Objects() { return s_Objects; }

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		/// <summary>
		/// This substitutes BoxCollider for Collider and MeshRenderer for Renderer, while Unity
		/// refuses any abstract component type.
		/// </summary>
		internal static Type ConcreteFor(Type abstractType)
		{
			if (abstractType == typeof(Collider))
			{
				return typeof(BoxCollider);
			}
			if (abstractType == typeof(Renderer))
			{
				return typeof(MeshRenderer);
			}
			Debug.LogError("AddComponent: " + abstractType + " is abstract");
			return null;
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				s_Behaviours.Add(mb);
				Refresh(mb);
			}
		}

		internal static void AssetCreated(ScriptableObject so)
		{
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
		}

		// Brings a script's Awake/OnEnable/OnDisable in line with its object's activity and enabled flag.
		internal static void Refresh(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || mb.m_Destroying)
			{
				return;
			}
			bool active = mb.m_GameObject.activeInHierarchy;
			if (active && !mb.m_Awoken)
			{
				if (s_Loading > 0)
				{
					if (!s_Deferred.Contains(mb))
					{
						s_Deferred.Add(mb);
					}
					return;
				}
				mb.m_Awoken = true;
				Messages.Call(mb, "Awake");
				if (mb.m_Destroyed || mb.m_Destroying)
				{
					return;
				}
				active = mb.m_GameObject.activeInHierarchy;
			}
			bool want = active && mb.m_Enabled && mb.m_Awoken;
			if (want && !mb.m_EnabledState)
			{
				mb.m_EnabledState = true;
				Messages.Call(mb, "OnEnable");
			}
			else if (!want && mb.m_EnabledState)
			{
				mb.m_EnabledState = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		internal static void ActivationChanged(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					if (c is Behaviour b)
					{
						Refresh(b);
					}
				}
				if (!g.activeInHierarchy)
				{
					Coroutines.StopAll(g);
				}
			}
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
			{
				Collect(t.m_GameObject, list);
			}
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (obj == null)
			{
				return;
			}
			s_PendingDestroy.Add((obj, s_Time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null || obj.m_Destroying)
			{
				return;
			}
			if (obj is GameObject go)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
				{
					g.m_Destroying = true;
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components.ToArray())
					{
						Disable(c);
					}
					Coroutines.StopAll(g);
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components.ToArray())
					{
						c.m_Destroying = true;
						if (c is MonoBehaviour mb && mb.m_Awoken)
						{
							Messages.Call(mb, "OnDestroy");
						}
					}
				}
				if (go.m_Transform.m_Parent != null)
				{
					go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components)
					{
						c.m_Destroyed = true;
					}
					g.m_Destroyed = true;
					s_Objects.Remove(g);
				}
			}
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				c.m_Destroying = true;
				Disable(c);
				if (c is MonoBehaviour mb)
				{
					Coroutines.StopAll(mb);
					if (mb.m_Awoken)
					{
						Messages.Call(mb, "OnDestroy");
					}
				}
				c.m_Destroyed = true;
				c.m_GameObject.m_Components.Remove(c);
			}
			else
			{
				obj.m_Destroying = true;
				if (obj is ScriptableObject)
				{
					Messages.Call(obj, "OnDisable");
					Messages.Call(obj, "OnDestroy");
				}
				obj.m_Destroyed = true;
				Resources.Forget(obj);
			}
		}

		static void Disable(Component c)
		{
			if (c is MonoBehaviour mb && mb.m_EnabledState)
			{
				mb.m_EnabledState = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		static bool Live(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && !mb.m_Destroying && mb.m_EnabledState;
		}

		internal static void Step()
		{
			s_Frame++;
			// Every frame advances by the same Host.FrameStep, while Unity's frame time follows
			// real elapsed time.
			s_Time += Host.FrameStep * Time.timeScale;
			Time.s_Unscaled += Host.FrameStep;
			s_InFrame = true;
			try
			{
				Input.NewFrame();
				MonoBehaviour[] list = s_Behaviours.ToArray();
				foreach (MonoBehaviour mb in list)
				{
					if (Live(mb) && !mb.m_Started)
					{
						mb.m_Started = true;
						if (Messages.Call(mb, "Start") is IEnumerator routine)
						{
							mb.StartCoroutine(routine);
						}
					}
				}
				Send(list, "FixedUpdate");
				Send(list, "Update");
				Coroutines.Run(false);
				Send(list, "LateUpdate");
				EndOfFrame();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		// A fixed-step message goes once a frame step, as the frame time is itself a fixed step.
		static void Send(MonoBehaviour[] list, string message)
		{
			foreach (MonoBehaviour mb in list)
			{
				if (Live(mb) && mb.m_Started)
				{
					Messages.Call(mb, message);
				}
			}
		}

		static void EndOfFrame()
		{
			s_InEndOfFrame = true;
			try
			{
				Coroutines.Run(true);
				RunDueDestroys();
				AsyncOperation[] ops = s_PendingOps.ToArray();
				s_PendingOps.Clear();
				foreach (AsyncOperation op in ops)
				{
					op.m_Done = true;
				}
				var loads = s_PendingLoads.ToArray();
				s_PendingLoads.Clear();
				foreach (var load in loads)
				{
					LoadNow(load.name, load.mode);
					if (load.op != null)
					{
						load.op.m_Done = true;
					}
				}
				RunDueDestroys();
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
			}
			finally
			{
				s_InEndOfFrame = false;
			}
		}

		static void RunDueDestroys()
		{
			while (true)
			{
				int i = s_PendingDestroy.FindIndex(p => p.time <= s_Time + 1E-4f);
				if (i < 0)
				{
					return;
				}
				Object obj = s_PendingDestroy[i].obj;
				s_PendingDestroy.RemoveAt(i);
				DestroyNow(obj);
			}
		}

		internal static void CompleteAtEndOfFrame(AsyncOperation op) { s_PendingOps.Add(op); }

		internal static void RequestLoad(string name, LoadSceneMode mode, AsyncOperation op) { s_PendingLoads.Add((name, mode, op)); }

		static void LoadNow(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in s_Objects.ToArray())
				{
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_Kept && !go.m_Prefab)
					{
						DestroyNow(go);
					}
				}
				SceneManager.s_Active = name;
			}
			BuildScene(name);
		}

		// Runs the host's scene builder; Awake/OnEnable of the new objects wait until it has wired everything.
		static void BuildScene(string name)
		{
			s_Loading++;
			try
			{
				if (Host.SceneBuilder != null)
				{
					Host.SceneBuilder(name);
				}
				else
				{
					Debug.LogWarning("No scene builder for scene '" + name + "'");
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_Loading--;
			}
			if (s_Loading == 0)
			{
				MonoBehaviour[] deferred = s_Deferred.ToArray();
				s_Deferred.Clear();
				foreach (MonoBehaviour mb in deferred)
				{
					Refresh(mb);
				}
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
				{
					DestroyNow(go);
				}
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_PendingDestroy.Clear();
			s_PendingOps.Clear();
			s_PendingLoads.Clear();
			s_Deferred.Clear();
			s_Loading = 0;
			Coroutines.Clear();
			s_Frame = 0;
			s_Time = 0f;
			Time.s_Unscaled = 0f;
			Time.timeScale = 1f;
			SceneManager.s_Active = "";
			Resources.Clear();
			Input.Reset();
		}
	}
}
