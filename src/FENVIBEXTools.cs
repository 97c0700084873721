using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Global so that every file reaches it (and its extension methods) without a using.
/// <summary>
/// Small helpers shared by the game: working folder, object paths, NGUI tween shortcuts and
/// collection picks. Most can also be called as extension methods.
/// </summary>
public static class FENVIBEXTools
{
	/// <summary>The folder the game writes its saves and logs under.</summary>
	public static string GetWorkingDirectory()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// The object's hierarchy path, "Root/Child/Leaf", the form GameObject.Find takes back.
	/// </summary>
	public static string GetFullName(this GameObject go)
	{
		if (go == null)
		{
			return string.Empty;
		}
		string name = go.name;
		Transform parent = go.transform.parent;
		while (parent != null)
		{
			name = parent.name + "/" + name;
			parent = parent.parent;
		}
		return name;
	}

	/// <summary>
	/// baseName when no sibling carries it yet, otherwise baseName_N with the first free N.
	/// </summary>
	public static string GetUniqueName(this string baseName, Transform[] siblings)
	{
		HashSet<string> taken = new HashSet<string>();
		if (siblings != null)
		{
			foreach (Transform sibling in siblings)
			{
				if (sibling != null)
				{
					taken.Add(sibling.name);
				}
			}
		}
		if (!taken.Contains(baseName))
		{
			return baseName;
		}
		int index = 1;
		while (taken.Contains(baseName + "_" + index))
		{
			++index;
		}
		return baseName + "_" + index;
	}

	/// <summary>Plays the tween forward from its start.</summary>
	public static void ResetPlayForward(this UITweener tween)
	{
		if (tween == null)
		{
			return;
		}
		tween.tweenFactor = 0f;
		tween.PlayForward();
	}

	/// <summary>Plays the tween backward from its end.</summary>
	public static void ResetPlayReverse(this UITweener tween)
	{
		if (tween == null)
		{
			return;
		}
		tween.tweenFactor = 1f;
		tween.PlayReverse();
	}

	public static IEnumerator CoroutinePlayForward(this UITweener tween)
	{
		return CoroutinePlay(tween, true);
	}

	public static IEnumerator CoroutinePlayReverse(this UITweener tween)
	{
		return CoroutinePlay(tween, false);
	}

	/// <summary>
	/// Restarts the tween in the given direction and ends when it has finished (its
	/// onFinished ran, or it disabled itself, or it was destroyed).
	/// </summary>
	public static IEnumerator CoroutinePlay(this UITweener tween, bool forward)
	{
		if (tween == null)
		{
			yield break;
		}
		bool finished = false;
		EventDelegate onDone = new EventDelegate(() => finished = true);
		tween.AddOnFinished(onDone);
		if (forward)
		{
			ResetPlayForward(tween);
		}
		else
		{
			ResetPlayReverse(tween);
		}
		while (!finished && tween != null && tween.enabled)
		{
			yield return null;
		}
		if (tween != null)
		{
			tween.RemoveOnFinished(onDone);
		}
	}

	/// <summary>Adds the item unless the list already holds it.</summary>
	public static void AddUniqueItem<T>(this List<T> list, T item)
	{
		if (list != null && !list.Contains(item))
		{
			list.Add(item);
		}
	}

	/// <summary>A uniformly picked element, or default(T) when there is none.</summary>
	public static T GetRandomElement<T>(this IEnumerable<T> source)
	{
		if (source == null)
		{
			return default(T);
		}
		IList<T> list = source as IList<T> ?? source.ToList();
		if (list.Count == 0)
		{
			return default(T);
		}
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>Picks an element uniformly and takes it out of the list.</summary>
	public static T GetRandomElementAndRemove<T>(this List<T> list)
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
	/// An index picked with probability proportional to its weight (negative weights count as
	/// zero); -1 when there is nothing to pick.
	/// </summary>
	public static int GetRandomWeightedIndex(IEnumerable<float> weights)
	{
		if (weights == null)
		{
			return -1;
		}
		List<float> list = weights.Select(w => w > 0f ? w : 0f).ToList();
		float total = list.Sum();
		if (list.Count == 0 || total <= 0f)
		{
			return -1;
		}
		float pick = Random.value * total;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] <= 0f)
			{
				continue;
			}
			if (pick < list[i])
			{
				return i;
			}
			pick -= list[i];
		}
		// Rounding can leave pick at the very end: the last weighted index takes it.
		return list.FindLastIndex(w => w > 0f);
	}

	public static bool IsNullOrEmpty<T>(ICollection<T> collection)
	{
		return collection == null || collection.Count == 0;
	}
}
