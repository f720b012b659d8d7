/*
 * Shows a localized tip, prefixed with the localized general_tip text, on the child TipLabel found
 * in Awake. Start shows tip 0.
 */
using UnityEngine;
public class TipPanel : MonoBehaviour
{
	public string[] allTips;
	
	private UILabel label;
	private void Awake()
	{
		label = gameObject.FindChild("TipLabel").GetComponent<UILabel>();	
	}
	private void Start()
	{
		ShowTip(0);
	}

	public void RandomizeTip()
	{
		int level = TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel();
		int i=0;
		if (level==1) {
			i=0;
		} else if (level==2) {
			i=1;
		} else {
			// The int Random.Range excludes its maximum, so the index is 0 to Length - 1.
			i = Random.Range(0, allTips.Length);
		}
		ShowTip(i);
	}
	
	public void ShowTip(int index)
	{		
		ShowTip(allTips[index]);
	}
	
	private void ShowTip(string message)
	{
		label.LocalizeLabelwithPrefix(message, Localization.Localize("general_tip") + ": ");
	}
	
	private void Update()
	{
	}
}
