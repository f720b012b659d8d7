/*
 * Tweens the effect color of the first UILabel on this object or its children, and the color of an
 * attached Light, from from to to.
 */
using UnityEngine;

/// <summary>
/// Tween the object's color.
/// </summary>

[AddComponentMenu("NGUI/Tween/LabelEffectColor")]
public class TweenLabelEffectColor : UITweener
{
	// Cached variables
	Transform mTrans;
	UILabel mWidget;
	Material mMat;
	Light mLight;

    public Color from = Color.white;
    public Color to = Color.white;

	public Color color
	{
	    get
	    {
	        // Reads prefer the label, then the light, then the material, and fall back to black.
	        if (mWidget != null) return mWidget.effectColor;
	        if (mLight != null) return mLight.color;
	        if (mMat != null) return mMat.color;
	        return Color.black;
	    }
	    set
	    {
	        if (mWidget != null) mWidget.effectColor = value;
	        if (mMat != null) mMat.color = value;
	        // The light turns off once r+g+b is 0.01 or less, so tweening to black disables it.
	        if (mLight != null) { mLight.color = value; mLight.enabled = (value.r + value.g + value.b) > 0.01f; }
	    }
	}
	
	void Awake()
	{
		mWidget = GetComponentInChildren<UILabel>();
		mLight = light;
	}

	protected override void OnUpdate (float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }
	
	/// <summary>
	/// Convenience function to start the tween.
	/// </summary>

	static public TweenLabelEffectColor Begin (GameObject go, float duration, Color color)
	{
		TweenLabelEffectColor comp = UITweener.Begin<TweenLabelEffectColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;

		// A zero or negative duration jumps straight to the end color and disables the tweener.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
