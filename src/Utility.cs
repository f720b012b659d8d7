using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers: instancing, random picks, visibility, child and component lookups, NGUI click
/// wiring, formatting and the profile file encoding.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Stands for "no date"; compared with == or Equals.
    /// </summary>
    public static readonly DateTime NULL_DATETIME = DateTime.MinValue;

    public static GameObject NewInstance(GameObject prefab, Vector3 position)
    {
        return NewInstance(prefab, position, null, null);
    }

    public static GameObject NewInstance(GameObject prefab, Vector3 position, GameObject parent)
    {
        return NewInstance(prefab, position, parent, null);
    }

    /// <summary>
    /// The parent is the root object of that name (a pool "directory"), created when missing.
    /// </summary>
    public static GameObject NewInstance(GameObject prefab, Vector3 position, string parentName)
    {
        GameObject parent = GameObject.Find(parentName);
        if (parent == null)
        {
            parent = new GameObject(parentName);
        }
        return NewInstance(prefab, position, parent, null);
    }

    /// <summary>
    /// Returns null for a null prefab. The copy keeps the prefab's name and rotation, is placed at
    /// the world position and then parented; a layerSource gives the whole copy its layer.
    /// </summary>
    public static GameObject NewInstance(GameObject prefab, Vector3 position, GameObject parent, GameObject layerSource)
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab, position, prefab.transform.rotation);
        instance.name = prefab.name;
        if (parent != null)
        {
            instance.transform.parent = parent.transform;
        }
        if (layerSource != null)
        {
            instance.SetLayer(layerSource.layer);
        }
        return instance;
    }

    public static T RandomItem<T>(IList<T> items)
    {
        return items[UnityEngine.Random.Range(0, items.Count)];
    }

    public static float RandomNumber(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// max is exclusive, as in Random.Range for ints.
    /// </summary>
    public static int RandomNumber(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static float RandomNumber(FloatRange range)
    {
        return UnityEngine.Random.Range(range.min, range.max);
    }

    /// <summary>
    /// True with the given probability (0 to 1).
    /// </summary>
    public static bool RandomBool(float percent = 0.5f)
    {
        return UnityEngine.Random.value < percent;
    }

    /// <summary>
    /// In front of the main camera and inside its viewport shrunk by margin on every side
    /// (margin is a fraction of the screen, e.g. 0.1 keeps a 10% border out).
    /// </summary>
    public static bool IsVisible(Transform transform, float margin = 0f)
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return false;
        }
        Vector3 p = camera.WorldToViewportPoint(transform.position);
        return p.z > 0 && p.x >= margin && p.x <= 1 - margin && p.y >= margin && p.y <= 1 - margin;
    }

    public static bool IsVisibleFromMainCamera(GameObject go, float margin = 0f)
    {
        return IsVisible(go.transform, margin);
    }

    /// <summary>
    /// Takes count objects of the prefab from the pool (or instantiates them) at position and throws
    /// each up and outward at a random speed between minSpeed and maxSpeed. Without keepRotation
    /// each gets a random rotation; a positive pushSpeed adds that speed along the main camera's
    /// forward on the ground plane.
    /// </summary>
    public static GameObject[] Burst(GameObject prefab, int count, Vector3 position, float minSpeed, float maxSpeed, bool keepRotation, float pushSpeed)
    {
        GameObject[] objects = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            GameObject go = GameServerProxy.getPoolManager().GetGameObject(prefab.name, position, 0, null);
            if (go == null)
            {
                go = NewInstance(prefab, position);
            }
            if (!keepRotation)
            {
                go.transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f));
            }
            Vector3 direction = UnityEngine.Random.insideUnitSphere;
            direction.y = Mathf.Abs(direction.y);
            Vector3 velocity = direction.normalized * UnityEngine.Random.Range(minSpeed, maxSpeed);
            if (pushSpeed > 0 && Camera.main != null)
            {
                Vector3 forward = Camera.main.transform.forward;
                forward.y = 0;
                velocity += forward.normalized * pushSpeed;
            }
            if (go.rigidbody != null)
            {
                go.rigidbody.velocity = velocity;
            }
            objects[i] = go;
        }
        return objects;
    }

    public static GameObject FindChildRecursive(GameObject go, string name)
    {
        return go.FindChild(name);
    }

    /// <summary>
    /// The object itself or its first descendant that has a Renderer; null if none has.
    /// </summary>
    public static GameObject FindFirstRenderedChild(GameObject go)
    {
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        return renderers.Length > 0 ? renderers[0].gameObject : null;
    }

    public static T FindComponentIncludingParents<T>(GameObject go) where T : Component
    {
        return go.FindComponentIncludingParents<T>();
    }

    public static T GetComponentImplementingInterface<T>(GameObject go) where T : class
    {
        List<T> components = GetComponentsImplementingInterface<T>(go);
        return components.Count > 0 ? components[0] : null;
    }

    public static List<T> GetComponentsImplementingInterface<T>(GameObject go) where T : class
    {
        List<T> result = new List<T>();
        foreach (Component component in go.GetComponents<Component>())
        {
            if (component is T)
            {
                result.Add(component as T);
            }
        }
        return result;
    }

    /// <summary>
    /// Every clickable (collider-carrying) object under go, go included, sends its clicks to
    /// handler, which dispatches on the clicked object's name. Hidden ones are included (buttons and
    /// dialogs shown later), unless activeOnly is set.
    /// </summary>
    public static void NGUIAttachOnclick(GameObject go, UIEventListener.VoidDelegate handler, bool activeOnly = false)
    {
        foreach (Collider collider in go.GetComponentsInChildren<Collider>(!activeOnly))
        {
            UIEventListener.Get(collider.gameObject).onClick = handler;
        }
    }

    public static float TimePassed(float since)
    {
        return Time.time - since;
    }

    /// <summary>
    /// Time since the given Time.time as m:ss, e.g. "1:05".
    /// </summary>
    public static string TimeSince(float since)
    {
        int seconds = (int)TimePassed(since);
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    public static void PlayAnimation(string name, Animation animation)
    {
        animation[name].speed = 1f;
        animation[name].time = 0f;
        animation.Play(name);
    }

    /// <summary>
    /// Plays the clip backwards from its end.
    /// </summary>
    public static void PlayAnimationRev(string name, Animation animation)
    {
        animation[name].speed = -1f;
        animation[name].time = animation[name].length;
        animation.Play(name);
    }

    /// <summary>
    /// Digits grouped by thousands, e.g. 1234567 gives "1,234,567".
    /// </summary>
    public static string FormatLargeNumber(int number)
    {
        return number.ToString("#,0", CultureInfo.InvariantCulture);
    }

    public static void QuitApplication()
    {
        Application.Quit();
    }

    public static bool IsEmptyString(string text)
    {
        return text == null || text.Trim().Length == 0;
    }

    /// <summary>
    /// True when the text holds a Hebrew or Arabic letter.
    /// </summary>
    public static bool IsRightToLeft(string text)
    {
        foreach (char c in text)
        {
            if ((c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF'))
            {
                return true;
            }
        }
        return false;
    }

    public static string Reverse(string text)
    {
        char[] chars = text.ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }

    /// <summary>
    /// Waits in unscaled time, so it also runs out while Time.timeScale is 0.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The profile file format: the text's UTF-8 bytes as base64, so the file is plain ASCII with
    /// one byte per char. An encoding, not a cipher.
    /// </summary>
    public static string EncryptData(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// Throws FormatException on text that is not base64 (such as an old plain-text profile).
    /// </summary>
    public static string DecryptData(string data)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(data));
    }

    public static DateTime GetAppStartupTime()
    {
        return DateTime.Now.AddSeconds(-Time.realtimeSinceStartup);
    }

    public static void SetRenderersEnabled(GameObject go, bool enabled)
    {
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = enabled;
        }
    }
}
