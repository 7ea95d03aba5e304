// Stand-in for the engine's coroutines (UnityEngine): Coroutine, yield instructions, AsyncOperation, scheduling.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Unlike Unity's AsyncOperation, this one exposes no isDone, progress or completed event;
		/// only the coroutine scheduler reads m_Done.
		/// </summary>
		internal bool m_Done;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Routine, Operation }

		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal IEnumerator m_Root;
		internal bool m_Done;
		internal Wait m_Wait;
		internal int m_ReadyFrame;
		internal float m_ResumeTime;
		internal Coroutine m_WaitRoutine;
		internal AsyncOperation m_WaitOperation;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (ReferenceEquals(owner, null) ? "null" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Root = routine;
			c.m_Stack.Push(routine);
			s_Running.Add(c);
			Resume(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			if (c != null && !c.m_Done)
			{
				Finish(c, false);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Owner == owner && c.m_Root == routine)
				{
					Finish(c, false);
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (ReferenceEquals(c.m_Owner, owner))
				{
					Finish(c, false);
				}
			}
		}

		// Stops the coroutines of every MonoBehaviour on a GameObject (deactivated or destroyed).
		internal static void StopAll(GameObject go)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (ReferenceEquals(c.m_Owner.m_GameObject, go))
				{
					Finish(c, false);
				}
			}
		}

		static void Finish(Coroutine c, bool resumeWaiters)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
			s_Running.Remove(c);
			Coroutine[] waiters = c.m_Waiters.ToArray();
			c.m_Waiters.Clear();
			foreach (Coroutine w in waiters)
			{
				if (!w.m_Done && w.m_Wait == Coroutine.Wait.Routine && w.m_WaitRoutine == c)
				{
					w.m_WaitRoutine = null;
					if (Alive(w))
					{
						Resume(w);
					}
				}
			}
		}

		static bool Alive(Coroutine c)
		{
			return !c.m_Done && c.m_Owner != null && c.m_Owner.m_GameObject.activeInHierarchy;
		}

		// Runs the coroutine until its next wait.
		static void Resume(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c, true);
					return;
				}
				if (c.m_Done)
				{
					return;
				}
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
					{
						Finish(c, true);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				SetWait(c, y);
				return;
			}
		}

		static void SetWait(Coroutine c, object y)
		{
			c.m_Wait = Coroutine.Wait.Frame;
			c.m_ReadyFrame = Engine.s_Frame + 1;
			if (y is WaitForSeconds ws)
			{
				c.m_Wait = Coroutine.Wait.Seconds;
				c.m_ResumeTime = Time.time + ws.m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				c.m_Wait = Coroutine.Wait.EndOfFrame;
				c.m_ReadyFrame = Engine.s_InFrame && !Engine.s_InEndOfFrame ? Engine.s_Frame : Engine.s_Frame + 1;
			}
			else if (y is Coroutine other && !other.m_Done)
			{
				c.m_Wait = Coroutine.Wait.Routine;
				c.m_WaitRoutine = other;
				other.m_Waiters.Add(c);
			}
			else if (y is AsyncOperation op && !op.m_Done)
			{
				c.m_Wait = Coroutine.Wait.Operation;
				c.m_WaitOperation = op;
			}
		}

		// The frame's coroutine pass (after Update) or the end-of-frame pass.
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done)
				{
					continue;
				}
				if (c.m_Owner == null || !c.m_Owner.m_GameObject.activeInHierarchy)
				{
					Finish(c, false);
					continue;
				}
				bool ready;
				switch (c.m_Wait)
				{
					case Coroutine.Wait.EndOfFrame:
						ready = endOfFrame && Engine.s_Frame >= c.m_ReadyFrame;
						break;
					case Coroutine.Wait.Frame:
						ready = !endOfFrame && Engine.s_Frame >= c.m_ReadyFrame;
						break;
					case Coroutine.Wait.Seconds:
						ready = !endOfFrame && Engine.s_Frame >= c.m_ReadyFrame && Time.time >= c.m_ResumeTime - 1E-4f;
						break;
					case Coroutine.Wait.Routine:
						ready = !endOfFrame && (c.m_WaitRoutine == null || c.m_WaitRoutine.m_Done);
						break;
					default:
						ready = !endOfFrame && c.m_WaitOperation.m_Done;
						break;
				}
				if (ready)
				{
					Resume(c);
				}
			}
		}

		internal static void Clear()
		{
			s_Running.Clear();
		}
	}
}
