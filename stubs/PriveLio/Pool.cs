// Stand-in for the company framework (PriveLio): BMPool, the pool of prefab instances, and
// BMRecycler, the base of the pooled scripts.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A pooled script; Reset prepares it each time the pool hands it out.</summary>
public class BMRecycler : MonoBehaviour
{
	public virtual void Reset()
	{
		gameObject.SetActive(true);
	}
}

public static class BMPool
{
	static readonly Dictionary<GameObject, string> prefabOf = new Dictionary<GameObject, string>();
	static readonly Dictionary<string, Stack<GameObject>> free = new Dictionary<string, Stack<GameObject>>();
	static GameObject shelf;

	static BMPool()
	{
		Engine.Resetting += () => { prefabOf.Clear(); free.Clear(); shelf = null; };
	}

	public static T GetItem<T>(string prefabName, Transform parent = null) where T : Component
	{
		return GetItem(prefabName, parent).GetComponent<T>();
	}

	/// <summary>A free instance of the prefab, or a new one, placed under parent and Reset.</summary>
	public static GameObject GetItem(string prefabName, Transform parent = null)
	{
		Stack<GameObject> stack;
		GameObject item = null;
		if (free.TryGetValue(prefabName, out stack))
			while (stack.Count > 0 && item == null) item = stack.Pop();
		if (item == null)
		{
			item = Engine.LoadPrefab(prefabName);
			prefabOf[item] = prefabName;
		}
		item.transform.SetParent(parent);
		foreach (var r in item.GetComponents<BMRecycler>()) r.Reset();
		item.SetActive(true);
		return item;
	}

	/// <summary>Puts an instance back, inactive; an object the pool did not make is only deactivated.</summary>
	public static void Abandon(GameObject item)
	{
		if (item == null) return;
		item.SetActive(false);
		string prefabName;
		if (!prefabOf.TryGetValue(item, out prefabName)) return;
		if (shelf == null)
		{
			shelf = new GameObject("BMPool");
			Object.DontDestroyOnLoad(shelf);
		}
		item.transform.SetParent(shelf.transform);
		Stack<GameObject> stack;
		if (!free.TryGetValue(prefabName, out stack)) free[prefabName] = stack = new Stack<GameObject>();
		if (!stack.Contains(item)) stack.Push(item);
	}
}
