// Stand-in for the iTween asset: ScaleTo tweens run by an iTween component on the target over game time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, bounce,
        easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
        elastic, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    public string type;
    Hashtable args;
    float time, delay, elapsed;
    EaseType easeType;
    bool running;
    Vector3 from, to;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            h[args[i]] = args[i + 1];
        }
        return h;
    }

    // Keys: scale (Vector3 or Transform) or x/y/z, time (1), delay (0), easetype (EaseType or name, easeOutExpo),
    // oncomplete / oncompletetarget / oncompleteparams.
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Hashtable a = new Hashtable();
        foreach (DictionaryEntry e in args)
        {
            a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        }
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.type == "scale")
            {
                Destroy(old);
            }
        }
        iTween t = target.AddComponent<iTween>();
        t.type = "scale";
        t.args = a;
        // Only time sets the duration: speed, looptype, onstart, onupdate and ignoretimescale are
        // ignored here, though iTween honours them.
        t.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
        t.delay = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
        object ease = a["easetype"];
        t.easeType = ease == null ? EaseType.easeOutExpo
            : ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : (EaseType)ease;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>())
        {
            Destroy(t);
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (!running)
        {
            if (elapsed < delay)
            {
                return;
            }
            elapsed -= delay;
            running = true;
            from = transform.localScale;
            to = from;
            if (args["scale"] is Transform)
            {
                to = ((Transform)args["scale"]).localScale;
            }
            else if (args["scale"] is Vector3)
            {
                to = (Vector3)args["scale"];
            }
            if (args.ContainsKey("x")) to.x = Convert.ToSingle(args["x"]);
            if (args.ContainsKey("y")) to.y = Convert.ToSingle(args["y"]);
            if (args.ContainsKey("z")) to.z = Convert.ToSingle(args["z"]);
        }
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        transform.localScale = from + (to - from) * Ease(easeType, t);
        if (t >= 1f)
        {
            transform.localScale = to;
            Destroy(this);
            if (args["oncomplete"] is string)
            {
                GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
                if (args.ContainsKey("oncompleteparams"))
                {
                    receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    receiver.SendMessage((string)args["oncomplete"], SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    // Progress 0..1 along the curve (may overshoot for back/elastic/spring). The In-curves are the base;
    // Out mirrors them, InOut joins the two halves.
    static float Ease(EaseType e, float t)
    {
        switch (e)
        {
            case EaseType.linear: return t;
            // This spring curve is not iTween's own formula, so its wobble differs from the
            // asset's; it still gives 0 at t 0 and 1 at t 1.
            case EaseType.spring: return 1f - Mathf.Cos(2.5f * Mathf.PI * t) * (1f - t) * (1f - t) * (1f - t);
            case EaseType.punch: return Out(EaseType.easeInElastic, t);
            case EaseType.bounce: return Out(EaseType.easeInBounce, t);
            case EaseType.elastic: return Out(EaseType.easeInElastic, t);
        }
        string n = e.ToString();
        EaseType baseIn = (EaseType)Enum.Parse(typeof(EaseType), "easeIn" + n.Substring(n.StartsWith("easeInOut") ? 9 : n.StartsWith("easeOut") ? 7 : 6));
        if (n.StartsWith("easeInOut"))
        {
            return t < 0.5f ? In(baseIn, 2f * t) / 2f : 1f - In(baseIn, 2f - 2f * t) / 2f;
        }
        return n.StartsWith("easeOut") ? Out(baseIn, t) : In(baseIn, t);
    }

    static float Out(EaseType baseIn, float t)
    {
        return 1f - In(baseIn, 1f - t);
    }

    static float In(EaseType e, float t)
    {
        switch (e)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeInQuart: return t * t * t * t;
            case EaseType.easeInQuint: return t * t * t * t * t;
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
            case EaseType.easeInBack: return t * t * (2.70158f * t - 1.70158f);
            case EaseType.easeInElastic:
                return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            case EaseType.easeInBounce: return 1f - BounceOut(1f - t);
        }
        return t;
    }

    static float BounceOut(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f) return k * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }
}
