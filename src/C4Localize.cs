using UnityEngine;

/// <summary>
/// Script used to update text with language needs.  (Will replace the UILocalize of NGUI)
/// </summary>
public class C4Localize : UILocalize
{
    private Vector3 orgScale;
    public string prefix;
    public string suffix;

    void Awake()
    {
        // The original scale is captured once, so each relocalization starts from it rather than
        // compounding the previous language's scale.
        orgScale = transform.localScale;
    }

	/// <summary>
	/// For UILanguage to work, this key is needed to be provided in the Inspector.
	/// 
	/// Adds the prefix and suffix to the localized label and applies the
	/// localized label scale.
	/// </summary>
	public override void Localize ()
	{
		base.Localize ();

		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;

        if (lbl != null)
        {
            // A null prefix is not equal to string.Empty and would still be concatenated, which
            // adds nothing.
            if (prefix != string.Empty)
            {
                lbl.text = prefix + lbl.text;
            }

            if (suffix != string.Empty)
            {
                lbl.text = lbl.text + suffix;
            }
            transform.localScale = orgScale;
            C4Localization.UpdateLabelSize(lbl, key);
        }
    }
}
