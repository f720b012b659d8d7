/*
 * Keeps one cached static instance per type T, found lazily with FindObjectOfType on the first
 * Instance access. Start touches Instance to fill the cache, and OnDestroy clears it only when
 * this object is the cached one.
 */
using UnityEngine;

public class TASingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (TASingleton<T>.instance == null)
            {
                TASingleton<T>.instance = (T)FindObjectOfType(typeof(T));
            }
            return TASingleton<T>.instance;
        }
    }

    protected virtual void Start()
    {
        T inst = TASingleton<T>.Instance;
    }

    protected virtual void OnDestroy()
    {
        if (TASingleton<T>.instance == this)
            TASingleton<T>.instance = null;
    }
}
