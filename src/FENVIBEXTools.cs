using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared helpers: tween waits, object paths and names, random picks, the save folder and a list
/// extension. (gameObject.AddMissingComponent comes from NGUITools.)
/// </summary>
public static class FENVIBEXTools
{
	#region Tweens
	/// <summary>
	/// Plays the tween forward from where it stands and waits until it has finished.
	/// </summary>
	public static IEnumerator CoroutinePlayForward(UITweener tween)
	{
		if (tween == null)
		{
			yield break;
		}

		tween.PlayForward();
		while (tween != null && tween.enabled && tween.tweenFactor < 1f)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Plays the tween in reverse from where it stands and waits until it has finished.
	/// </summary>
	public static IEnumerator CoroutinePlayReverse(UITweener tween)
	{
		if (tween == null)
		{
			yield break;
		}

		tween.PlayReverse();
		while (tween != null && tween.enabled && tween.tweenFactor > 0f)
		{
			yield return null;
		}
	}

	public static void ResetPlayForward(UITweener tween)
	{
		if (tween == null)
		{
			return;
		}

		tween.tweenFactor = 0f;
		tween.PlayForward();
	}

	public static void ResetPlayReverse(UITweener tween)
	{
		if (tween == null)
		{
			return;
		}

		tween.tweenFactor = 1f;
		tween.PlayReverse();
	}
	#endregion

	#region Names
	/// <summary>
	/// The object's hierarchy path, "Root/Child/Leaf", as GameObject.Find takes it.
	/// </summary>
	public static string GetFullName(this GameObject go)
	{
		if (go == null)
		{
			return string.Empty;
		}

		string fullName = go.name;
		for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
		{
			fullName = parent.name + "/" + fullName;
		}
		return fullName;
	}

	/// <summary>
	/// baseName itself when no transform has that name, else baseName_N with the lowest free N.
	/// </summary>
	public static string GetUniqueName(string baseName, Transform[] existing)
	{
		HashSet<string> taken = new HashSet<string>();
		if (existing != null)
		{
			for (int i = 0; i < existing.Length; i++)
			{
				if (existing[i] != null)
				{
					taken.Add(existing[i].name);
				}
			}
		}

		if (!taken.Contains(baseName))
		{
			return baseName;
		}

		int suffix = 1;
		while (taken.Contains(baseName + "_" + suffix))
		{
			suffix++;
		}
		return baseName + "_" + suffix;
	}
	#endregion

	#region Random
	/// <summary>
	/// A random element, or the default when the source is null or empty.
	/// </summary>
	public static T GetRandomElement<T>(this IEnumerable<T> source)
	{
		if (source == null)
		{
			return default(T);
		}

		IList<T> list = source as IList<T>;
		if (list == null)
		{
			list = new List<T>(source);
		}
		if (list.Count == 0)
		{
			return default(T);
		}
		return list[Random.Range(0, list.Count)];
	}

	public static T GetRandomElementAndRemove<T>(List<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}

		int index = Random.Range(0, list.Count);
		T element = list[index];
		list.RemoveAt(index);
		return element;
	}

	/// <summary>
	/// An index picked with chance in proportion to its weight (negative weights count as 0);
	/// -1 when there is nothing to pick.
	/// </summary>
	public static int GetRandomWeightedIndex(IEnumerable<float> weights)
	{
		if (weights == null)
		{
			return -1;
		}

		List<float> list = new List<float>(weights);
		float total = 0f;
		for (int i = 0; i < list.Count; i++)
		{
			total += Mathf.Max(0f, list[i]);
		}
		if (total <= 0f)
		{
			return -1;
		}

		float pick = Random.value * total;
		int last = -1;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] <= 0f)
			{
				continue;
			}

			last = i;
			if (pick < list[i])
			{
				return i;
			}
			pick -= list[i];
		}
		// Random.value can be 1, which lands past the end: that is the last weighted index.
		return last;
	}
	#endregion

	#region Platform
	/// <summary>
	/// The folder the game saves into.
	/// </summary>
	public static string GetWorkingDirectory()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// Whether this build is for the Amazon store; this one is not.
	/// </summary>
	public static bool IsAmazon()
	{
		return false;
	}
	#endregion

	#region Extensions
	public static void AddUniqueItem<T>(this List<T> list, T item)
	{
		if (!list.Contains(item))
		{
			list.Add(item);
		}
	}
	#endregion
}
