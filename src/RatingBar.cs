/*
 * Shows a rating as a fill of rating / 5. For example, 3 fills 0.6.
 */
using UnityEngine;

public class RatingBar : MonoBehaviour {

	private UISprite fgSprite;

	private int rating;

	void Awake()
	{
		fgSprite = gameObject.FindChild("RatingFG").GetComponent<UISprite>();
	}

	public int Rating
	{
		set
		{
			rating = value;
			fgSprite.fillAmount = ((float)rating) / 5.0f;
		}

		get
		{
			return rating;
		}
	}
}
