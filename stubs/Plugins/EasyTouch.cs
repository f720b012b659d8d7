// Stand-in for the EasyTouch 3.x asset: static gesture events, raised by the Simulate* hooks instead of real fingers.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public int touchCount;
    public Vector2 startPosition;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float actionTime;
    public float deltaTime;
    public EasyTouch.SwipeType swipe;
    public float swipeLength;
    public Vector2 swipeVector;
    public float twistAngle;
    public GameObject pickObject;
    public GameObject otherReceiver;

    /// <summary>
    /// Gives finger 0's pick only while a simulated tap or swipe raises its events, else null;
    /// EasyTouch itself raycasts under the finger asked for.
    /// </summary>
    public Vector3 GetTouchToWordlPoint(float z)
    {
        return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, z));
    }
}

// One instance per scene (the player may add it; otherwise one is made on first use), so a new scene starts enabled.
public class EasyTouch : MonoBehaviour
{
    public enum SwipeType { None, Left, Right, Up, Down, Other }

    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchDownHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SimpleTapHandler(Gesture gesture);
    public delegate void TouchUp2FingersHandler(Gesture gesture);
    public delegate void SwipeStartHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);
    public delegate void DragStartHandler(Gesture gesture);
    public delegate void DragHandler(Gesture gesture);
    public delegate void DragEndHandler(Gesture gesture);
    public delegate void TwistHandler(Gesture gesture);
    public delegate void TwistEndHandler(Gesture gesture);

    public static event TouchStartHandler On_TouchStart;
    public static event TouchDownHandler On_TouchDown;
    public static event TouchUpHandler On_TouchUp;
    public static event SimpleTapHandler On_SimpleTap;
    public static event TouchUp2FingersHandler On_TouchUp2Fingers;
    public static event SwipeStartHandler On_SwipeStart;
    public static event SwipeHandler On_Swipe;
    public static event SwipeEndHandler On_SwipeEnd;
    public static event DragStartHandler On_DragStart;
    public static event DragHandler On_Drag;
    public static event DragEndHandler On_DragEnd;
    public static event TwistHandler On_Twist;
    public static event TwistEndHandler On_TwistEnd;

    public bool enable = true;
    static EasyTouch instance;
    static GameObject pickedObject; // finger 0's pick while a simulated touch is down

    void Awake()
    {
        instance = this;
    }

    static EasyTouch Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("EasyTouch").AddComponent<EasyTouch>();
            }
            return instance;
        }
    }

    public static void SetEnabled(bool enable)
    {
        Instance.enable = enable;
    }

    public static bool GetEnabled()
    {
        return Instance.enable;
    }

    public static GameObject GetCurrentPickedObject(int fingerIndex)
    {
        return fingerIndex == 0 ? pickedObject : null;
    }

    // ---- stand-in only: simulated input ----

    public static void SimulateTap(GameObject go)
    {
        Vector2 pos = ScreenPositionOf(go);
        GameObject hit = Pick(pos);
        Tap(pos, hit != null ? hit : go);
    }

    public static void SimulateTapAt(Vector2 screenPos)
    {
        Tap(screenPos, Pick(screenPos));
    }

    // A one-finger swipe from the screen centre (or from `from`), picking what lies under its start.
    public static void SimulateSwipe(SwipeType dir, GameObject from = null)
    {
        if (!Instance.enable)
        {
            return;
        }
        Vector2 start = from != null ? ScreenPositionOf(from) : new Vector2(Screen.width / 2f, Screen.height / 2f);
        GameObject hit = Pick(start);
        pickedObject = hit != null ? hit : from;
        // A swipe always covers a quarter of the screen width: on an 800-pixel-wide screen that is
        // 200 pixels, and Other goes 140 right and 140 up.
        float d = Screen.width * 0.25f;
        Vector2 v = dir == SwipeType.Left ? new Vector2(-d, 0) : dir == SwipeType.Right ? new Vector2(d, 0)
            : dir == SwipeType.Up ? new Vector2(0, d) : dir == SwipeType.Down ? new Vector2(0, -d)
            : dir == SwipeType.Other ? new Vector2(d, d) * 0.7f : Vector2.zero;
        Raise(On_TouchStart, Make(start, start, 0f, SwipeType.None));
        Raise(On_TouchDown, Make(start, start, 0f, SwipeType.None));
        Vector2 mid = start + v * 0.5f, end = start + v;
        Raise(On_SwipeStart, Make(start, mid, 0.1f, dir));
        Raise(On_TouchDown, Make(start, mid, 0.1f, dir));
        Raise(On_Swipe, Make(start, end, 0.2f, dir));
        Raise(On_TouchDown, Make(start, end, 0.2f, dir));
        Raise(On_SwipeEnd, Make(start, end, 0.2f, dir));
        Raise(On_TouchUp, Make(start, end, 0.2f, dir));
        pickedObject = null;
    }

    static void Tap(Vector2 pos, GameObject picked)
    {
        if (!Instance.enable)
        {
            return;
        }
        pickedObject = picked;
        Raise(On_TouchStart, Make(pos, pos, 0f, SwipeType.None));
        Raise(On_TouchDown, Make(pos, pos, 0f, SwipeType.None));
        Raise(On_TouchUp, Make(pos, pos, 0f, SwipeType.None));
        Raise(On_SimpleTap, Make(pos, pos, 0f, SwipeType.None));
        pickedObject = null;
    }

    // Where the object shows on screen: through Camera.main, or the camera that draws its layer if Camera.main does not (GUI).
    static Vector2 ScreenPositionOf(GameObject go)
    {
        Camera cam = Camera.main;
        if (cam == null || (cam.cullingMask & (1 << go.layer)) == 0)
        {
            foreach (Camera c in Camera.allCameras)
                if ((c.cullingMask & (1 << go.layer)) != 0) cam = c;
        }
        if (cam != null)
        {
            Vector3 p = cam.WorldToScreenPoint(go.transform.position);
            return new Vector2(p.x, p.y);
        }
        return new Vector2(Screen.width / 2f, Screen.height / 2f);
    }

    static GameObject Pick(Vector2 pos)
    {
        RaycastHit hit;
        if (Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f)), out hit))
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    static Gesture Make(Vector2 start, Vector2 pos, float actionTime, SwipeType swipe)
    {
        Gesture g = new Gesture();
        g.fingerIndex = 0;
        g.touchCount = 1;
        g.startPosition = start;
        g.position = pos;
        g.swipeVector = pos - start;
        // deltaPosition is the whole move from the start, not the last frame's move as in
        // EasyTouch, and deltaTime is this frame's Time.deltaTime even though all of a gesture's
        // events come within one call.
        g.deltaPosition = g.swipeVector;
        g.swipeLength = g.swipeVector.magnitude;
        // actionTime is the fixed 0, 0.1 or 0.2 the caller passes, not the time measured since the
        // touch began.
        g.actionTime = actionTime;
        g.deltaTime = Time.deltaTime;
        g.swipe = swipe;
        g.pickObject = pickedObject;
        return g;
    }

    // Handlers may disable EasyTouch (e.g. a dialog opening); later events of the same gesture then stop.
    // A throwing handler is logged, as Unity logs an exception escaping EasyTouch's Update.
    static void Raise(System.Delegate handler, Gesture g)
    {
        if (handler == null || !Instance.enable)
        {
            return;
        }
        try
        {
            handler.DynamicInvoke(g);
        }
        catch (System.Reflection.TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }
}
