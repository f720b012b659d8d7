// Stand-in for the NGUI 2.x widgets, panels, atlases and fonts (NGUI asset): plain state holders, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[0];
    public int size;

    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

    public void Add(T item)
    {
        if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, size * 2));
        buffer[size++] = item;
    }

    public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

public abstract class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mDepth;
    protected bool mChanged = true;

    public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; mChanged = true; } } }
    public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
    public Pivot pivot { get { return mPivot; } set { if (mPivot != value) { mPivot = value; mChanged = true; } } }
    public int depth { get { return mDepth; } set { if (mDepth != value) { mDepth = value; mChanged = true; } } }
    public virtual Texture mainTexture { get; set; }
    public bool hasChanged { get { return mChanged; } set { mChanged = value; } }

    public virtual void MarkAsChanged() { mChanged = true; }
}

public class UILabel : UIWidget
{
    [SerializeField] UIFont mFont;
    [SerializeField] string mText = "";
    [SerializeField] int mLineWidth;
    [SerializeField] Color mEffectColor = Color.black;

    public UIFont font { get { return mFont; } set { if (mFont != value) { mFont = value; mChanged = true; } } }
    public string text { get { return mText; } set { value = value ?? ""; if (mText != value) { mText = value; mChanged = true; } } }
    public int lineWidth { get { return mLineWidth; } set { if (mLineWidth != value) { mLineWidth = value; mChanged = true; } } }
    public Color effectColor { get { return mEffectColor; } set { if (mEffectColor != value) { mEffectColor = value; mChanged = true; } } }
}

public class UISprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled }

    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;
    [SerializeField] Type mType = Type.Simple;
    [SerializeField] float mFillAmount = 1f;

    public UIAtlas atlas { get { return mAtlas; } set { if (mAtlas != value) { mAtlas = value; mChanged = true; } } }
    public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value; mChanged = true; } } }
    public virtual Type type { get { return mType; } set { if (mType != value) { mType = value; mChanged = true; } } }
    public float fillAmount
    {
        get { return mFillAmount; }
        set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; mChanged = true; } }
    }
    public UIAtlas.Sprite GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }
}

public class UISlicedSprite : UISprite
{
    public override Type type { get { return Type.Sliced; } }
}

public class UIFilledSprite : UISprite
{
    public override Type type { get { return Type.Filled; } }
}

public class UITexture : UIWidget
{
    public Shader shader;
}

public class UIPanel : MonoBehaviour
{
    public bool widgetsAreStatic;
    [SerializeField] float mAlpha = 1f;
    public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public class UIAtlas : MonoBehaviour
{
    [Serializable]
    public class Sprite
    {
        public string name = "Unity Bug";
    }

    public List<Sprite> spriteList = new List<Sprite>();
    public UIAtlas replacement;

    public Sprite GetSprite(string name)
    {
        if (replacement != null) return replacement.GetSprite(name);
        return string.IsNullOrEmpty(name) ? null : spriteList.Find(s => s.name == name);
    }

    public BetterList<string> GetListOfSprites()
    {
        if (replacement != null) return replacement.GetListOfSprites();
        BetterList<string> list = new BetterList<string>();
        foreach (Sprite s in spriteList) if (!string.IsNullOrEmpty(s.name)) list.Add(s.name);
        return list;
    }
}

public class UIFont : MonoBehaviour
{
    public enum SymbolStyle { None, Uncolored, Colored }

    public UIFont replacement;
    public int size = 16;

    // Printed size in font-relative units (one line is 1 high); glyphs are taken as half an em wide.
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        if (replacement != null) return replacement.CalculatePrintedSize(text, encoding, symbolStyle);
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        // The encoding and symbolStyle arguments are ignored, so color codes count as ordinary
        // characters. NGUI's UIFont skips encoded color tags and measures each glyph from its font
        // data. For example, "ab\ncdef" gives (2, 2), and a trailing "\n" adds a line.
        string[] lines = text.Split('\n');
        int longest = 0;
        foreach (string l in lines) longest = Math.Max(longest, l.Length);
        return new Vector2(longest * 0.5f, lines.Length);
    }
}

public class UIRoot : MonoBehaviour
{
    public bool automatic = true;
    public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Camera uiCamera;
    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
}

public class UIStretch : MonoBehaviour
{
    public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight }

    public Camera uiCamera;
    public Style style = Style.None;
    public Vector2 relativeSize = Vector2.one;
}
