using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hierarchy helpers for GameObject and Transform; also callable statically.
/// </summary>
public static class GameObjectExtensionMethods
{
    /// <summary>
    /// Searches the whole hierarchy under go, nearest levels first, inactive children included;
    /// null if no descendant has that name.
    /// </summary>
    public static GameObject FindChild(this GameObject go, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(go.transform);
        while (queue.Count > 0)
        {
            Transform parent = queue.Dequeue();
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child.gameObject;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }

    /// <summary>
    /// The direct children, copied first so the caller may reparent or destroy them while looping.
    /// </summary>
    public static IEnumerable<GameObject> Children(this GameObject go)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in go.transform.Children())
        {
            children.Add(child.gameObject);
        }
        return children;
    }

    public static Transform[] Children(this Transform transform)
    {
        Transform[] children = new Transform[transform.childCount];
        for (int i = 0; i < children.Length; i++)
        {
            children[i] = transform.GetChild(i);
        }
        return children;
    }

    /// <summary>
    /// Sets the layer of go and of every object under it.
    /// </summary>
    public static void SetLayer(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform.Children())
        {
            child.gameObject.SetLayer(layer);
        }
    }

    /// <summary>
    /// The first T on go or on the nearest parent that has one; null if none has.
    /// </summary>
    public static T FindComponentIncludingParents<T>(this GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T component = t.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }
}
