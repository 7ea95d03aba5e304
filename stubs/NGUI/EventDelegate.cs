// Stand-in for NGUI's EventDelegate: a callback or a (target, method name) pair, kept in lists that widgets and tweens execute.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;

	// Removed from its list after it has run once.
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	// The inspector form: a public method of a component, by name (the start wires scenes this way).
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}


	// Runs the callback; returns whether something was called.
	public bool Execute()
	{
		if (mCallback != null)
		{
			UnityEngine.Object owner = mCallback.Target as UnityEngine.Object;
			if (!ReferenceEquals(owner, null) && owner == null)
			{
				return false;
			}
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return false;
		}
		if (Messages.Find(mTarget.GetType(), mMethodName) == null)
		{
			Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
			return false;
		}
		object result = Messages.Call(mTarget, mMethodName);
		IEnumerator routine = result as IEnumerator;
		if (routine != null)
		{
			mTarget.StartCoroutine(routine);
		}
		return true;
	}

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(this, obj))
		{
			return true;
		}
		if (obj is Callback)
		{
			return mCallback != null && mCallback.Equals(obj);
		}
		EventDelegate other = obj as EventDelegate;
		if (other == null)
		{
			return false;
		}
		if (mCallback != null || other.mCallback != null)
		{
			return mCallback != null && mCallback.Equals(other.mCallback);
		}
		return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
	}

	public override int GetHashCode()
	{
		return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? string.Empty).GetHashCode();
	}

	// Runs every delegate of the list (a copy, so callbacks may change the list); one-shot ones are removed.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		List<EventDelegate> copy = new List<EventDelegate>(list);
		foreach (EventDelegate del in copy)
		{
			if (del == null)
			{
				continue;
			}
			del.Execute();
			if (del.oneShot)
			{
				list.Remove(del);
			}
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		foreach (EventDelegate del in list)
		{
			if (del != null && del.Equals(callback))
			{
				return del;
			}
		}
		EventDelegate added = new EventDelegate(callback);
		added.oneShot = oneShot;
		list.Add(added);
		return added;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (ev == null || list.Contains(ev))
		{
			return;
		}
		list.Add(ev);
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static void Set(List<EventDelegate> list, EventDelegate ev)
	{
		list.Clear();
		if (ev != null)
		{
			list.Add(ev);
		}
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		return list != null && list.Remove(ev);
	}
}
