// Stand-ins for small Unity assets/plug-ins: Fast Shadows, Standard Assets Water, MagicThread, Flurry, Google Play OBB downloader.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Fast Shadows: a static shadow's geometry is computed once where the object stands and registered with the shadow batch.
public class FS_ShadowSimple : MonoBehaviour
{
    public bool isStatic;
    public bool geometryRegistered;

    public void CalculateShadowGeometry()
    {
        geometryRegistered = true;
    }

    public void unRegisterGeometry()
    {
        geometryRegistered = false;
    }
}

// Standard Assets Water: WaterTile reports each camera about to draw it; nothing is rendered here.
public class WaterBase : MonoBehaviour
{
    public void WaterTileBeingRendered(Transform tr, Camera currentCam)
    {
    }
}

public class PlanarReflection : MonoBehaviour
{
    public void WaterTileBeingRendered(Transform tr, Camera currentCam)
    {
    }
}

// MagicThread: the asset runs the routine off the main thread; here it runs as a coroutine on a hidden runner
// that survives scene loads (the routines touch files and engine objects).
public static class MagicThread
{
    class Runner : MonoBehaviour
    {
    }

    static Runner runner;

    public static void Start(IEnumerator routine)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("MagicThread");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        runner.StartCoroutine(routine);
    }
}

// Flurry: events go to the log; timed events report their duration when ended.
public class FlurryAnalytics
{
    static FlurryAnalytics instance;
    readonly Dictionary<string, float> started = new Dictionary<string, float>();

    public static FlurryAnalytics Instance()
    {
        return instance ?? (instance = new FlurryAnalytics());
    }

    public void LogEvent(string eventId)
    {
        LogEvent(eventId, null, false);
    }

    public void LogEvent(string eventId, Dictionary<string, string> parameters, bool timed)
    {
        if (timed)
        {
            started[eventId] = Time.realtimeSinceStartup;
        }
        Debug.Log("Flurry: " + (timed ? "timed event " : "event ") + eventId + Format(parameters));
    }

    public void LogTimedEvent(string eventId)
    {
        LogEvent(eventId, null, true);
    }

    public void LogTimedEvent(string eventId, Dictionary<string, string> parameters)
    {
        LogEvent(eventId, parameters, true);
    }

    public void EndTimedEvent(string eventId)
    {
        EndTimedEvent(eventId, null);
    }

    public void EndTimedEvent(string eventId, Dictionary<string, string> parameters)
    {
        float t0;
        string duration = started.TryGetValue(eventId, out t0) ? " after " + (Time.realtimeSinceStartup - t0).ToString("0.00") + " s" : " (not started)";
        started.Remove(eventId);
        Debug.Log("Flurry: end timed event " + eventId + duration + Format(parameters));
    }

    static string Format(Dictionary<string, string> parameters)
    {
        if (parameters == null || parameters.Count == 0)
        {
            return "";
        }
        List<string> kv = new List<string>();
        foreach (KeyValuePair<string, string> p in parameters)
        {
            kv.Add(p.Key + "=" + p.Value);
        }
        return " {" + string.Join(", ", kv.ToArray()) + "}";
    }
}

// Google Play expansion-file (OBB) plug-in: this machine is not Android, so there is no expansion storage.
public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
    }
}
