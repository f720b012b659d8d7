// Stand-in for NGUI 2.x input and controls (NGUI asset): UICamera event routing (SimulateClick), listeners, controls, NGUITools.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> mList = new List<UICamera>();
    static GameObject mSelected;

    public bool useMouse = true;
    public bool useTouch = true;

    public static UICamera current;
    public static Camera currentCamera;
    public static int currentTouchID = -1;
    public static RaycastHit lastHit;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static GameObject hoveredObject;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    public static UICamera eventHandler
    {
        get
        {
            foreach (UICamera c in mList)
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) return c;
            return null;
        }
    }

    public static Camera mainCamera { get { UICamera c = eventHandler; return c != null ? c.cachedCamera : null; } }

    // Changing the selection sends OnSelect(false) to the old object and OnSelect(true) to the new one.
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            if (mSelected != null) Notify(mSelected, "OnSelect", false);
            mSelected = value;
            if (mSelected != null) Notify(mSelected, "OnSelect", true);
        }
    }

    /// <summary>
    /// The list keeps the order the cameras woke in, while NGUI sorts it by camera depth on Awake,
    /// so eventHandler and FindCameraForLayer here can pick a different camera than NGUI when
    /// several UI cameras exist.
    /// </summary>
    void Awake() { mList.Add(this); }
    void OnDestroy() { mList.Remove(this); }

    public static UICamera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera c in mList)
        {
            Camera cam = c != null ? c.cachedCamera : null;
            if (cam != null && (cam.cullingMask & mask) != 0) return c;
        }
        return null;
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    // A tap on go as NGUI delivers it: hover, OnPress(true), selection, OnPress(false), OnClick.
    // Returns false when NGUI would not have hit it: inactive object, disabled collider, or input off.
    public static bool SimulateClick(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        Collider col = go.GetComponent<Collider>();
        if (col != null && !col.enabled) return false;
        UICamera cam = FindCameraForLayer(go.layer) ?? eventHandler;
        if (cam != null && !cam.useMouse && !cam.useTouch) return false;

        current = cam;
        currentCamera = cam != null ? cam.cachedCamera : null;
        currentTouchID = cam == null || cam.useMouse ? -1 : 0;
        Vector3 pos = go.transform.position;
        lastTouchPosition = currentCamera != null ? (Vector2)currentCamera.WorldToScreenPoint(pos) : Vector2.zero;
        lastHit = new RaycastHit();
        lastHit.point = pos;
        if (hoveredObject != go)
        {
            if (hoveredObject != null && currentTouchID == -1) Notify(hoveredObject, "OnHover", false);
            hoveredObject = go;
            if (currentTouchID == -1) Notify(go, "OnHover", true);
        }
        Notify(go, "OnPress", true);
        selectedObject = go;
        Notify(go, "OnPress", false);
        if (go != null) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        current = null;
        return true;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void StringDelegate(GameObject go, string text);

    public object parameter;
    public VoidDelegate onSubmit;
    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public VectorDelegate onDrag;
    public StringDelegate onInput;

    void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
    void OnInput(string text) { if (onInput != null) onInput(gameObject, text); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled
    {
        get { Collider c = GetComponent<Collider>(); return c != null && c.enabled; }
        set { Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
    }
}

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public static UISlider current;
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    public OnValueChange onValueChange;
    public int numberOfSteps;
    [SerializeField] float rawValue = 1f;
    float mStepValue = -1f;

    public float sliderValue { get { return StepOf(rawValue); } set { Set(value, false); } }

    float StepOf(float v)
    {
        if (numberOfSteps <= 1) return v;
        return Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
    }

    void Start() { Set(rawValue, true); }

    void Set(float input, bool force)
    {
        float val = Mathf.Clamp01(input);
        float step = StepOf(val);
        bool changed = step != mStepValue;
        rawValue = val;
        if (!changed && !force) return;
        mStepValue = step;
        current = this;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, step, SendMessageOptions.DontRequireReceiver);
        if (onValueChange != null) onValueChange(step);
        current = null;
    }
}

/// <summary>
/// Typed text never arrives in this stub: text changes only through its setter, whereas NGUI's
/// UIInput takes keyboard input while it is selected.
/// </summary>
public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public UILabel label;
    public int maxChars;
    public string defaultText = "";
    string mText = "";

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
            if (label != null) label.text = string.IsNullOrEmpty(mText) ? defaultText : mText;
        }
    }

    public bool selected
    {
        get { return UICamera.selectedObject == gameObject; }
        set { if (value) UICamera.selectedObject = gameObject; else if (selected) UICamera.selectedObject = null; }
    }

    void Start() { if (label != null && string.IsNullOrEmpty(mText)) defaultText = label.text; }
    void OnSelect(bool isSelected) { current = isSelected ? this : (current == this ? null : current); }
}

public class UIPopupList : MonoBehaviour
{
    public delegate void OnSelectionChange(string item);

    public static UIPopupList current;
    public List<string> items = new List<string>();
    public UILabel textLabel;
    public bool isLocalized;
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    public OnSelectionChange onSelectionChange;
    [SerializeField] string mSelectedItem;

    // Setting a new value updates the text label and notifies the receiver, as a pick from the list does.
    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (textLabel != null) textLabel.text = isLocalized ? Localization.Localize(value) : value;
            current = this;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
            if (onSelectionChange != null) onSelectionChange(mSelectedItem);
            current = null;
        }
    }

    void Start()
    {
        if (string.IsNullOrEmpty(mSelectedItem)) { if (items.Count > 0) selection = items[0]; }
        else { string s = mSelectedItem; mSelectedItem = null; selection = s; }
    }

    GameObject mChild;

    // A click opens the drop-down: one clickable label per item, named after it; pressing one picks it.
    void OnClick()
    {
        if (mChild != null) { OnSelect(false); return; }
        mChild = new GameObject("Drop-down List");
        mChild.layer = gameObject.layer;
        mChild.transform.parent = transform;
        foreach (string item in items)
        {
            GameObject go = new GameObject(item);
            go.layer = gameObject.layer;
            go.transform.parent = mChild.transform;
            go.AddComponent<UILabel>().text = isLocalized ? Localization.Localize(item) : item;
            go.AddComponent<BoxCollider>();
            UIEventListener listener = UIEventListener.Get(go);
            listener.parameter = item;
            listener.onPress = (g, pressed) => { if (pressed) selection = (string)UIEventListener.Get(g).parameter; };
        }
    }

    // Losing the selection (a pick, or a click elsewhere) closes the drop-down.
    void OnSelect(bool isSelected)
    {
        if (!isSelected && mChild != null) { NGUITools.Destroy(mChild); mChild = null; }
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
    public bool sorted;
    public bool hideInactive = true;
    bool mStarted;

    void Start() { mStarted = true; Reposition(); }

    void Update()
    {
        if (repositionNow) { repositionNow = false; Reposition(); }
    }

    // Lays the (active) children out in cells, row by row, keeping each child's z.
    public void Reposition()
    {
        if (!mStarted) { repositionNow = true; return; }
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t != null && (!hideInactive || t.gameObject.activeSelf)) children.Add(t);
        }
        if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    public bool repositionClipping;
    Vector3 mStart;

    void Awake() { mStart = transform.localPosition; }

    void LateUpdate()
    {
        if (repositionClipping) { repositionClipping = false; ResetPosition(); }
    }

    // Scrolls back to the start: content bounds are not measured, so that is the position at Awake.
    public void ResetPosition() { transform.localPosition = mStart; }
}

public class Spin : MonoBehaviour
{
    public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);

    void Update()
    {
        float delta = Time.deltaTime * Mathf.PI * 2f * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.Euler(rotationsPerSecond * delta) * transform.localRotation;
    }
}

public static class NGUITools
{
    public static float soundVolume = 1f;

    /// <summary>
    /// This stub plays nothing and always returns null, for both overloads, and ignores
    /// soundVolume; NGUI's PlaySound plays the clip once through an AudioSource beside the scene's
    /// AudioListener and returns that source.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip) { return null; }
    public static AudioSource PlaySound(AudioClip clip, float volume) { return null; }

    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null) Attach(go, parent);
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null) Attach(go, parent);
        return go;
    }

    static void Attach(GameObject go, GameObject parent)
    {
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) t.GetChild(i).gameObject.SetActive(state);
    }

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
            if ((cam.cullingMask & mask) != 0) return cam;
        return null;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    public static string GetHierarchy(GameObject obj)
    {
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return "\"" + path + "\"";
    }
}
