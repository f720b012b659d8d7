/*
 * Serializable settings for one tutorial message, plus a helper that switches its UI to the
 * try-again text.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialMessage
{
	public string name;

	public int runLevel;

	public GameObject messageObject;

	public string[] applytoWaves;

	public float timeFromWaveStart;

	public bool wasShown;

	public string[] affectedItemTypes;

	public GameObject affectedGameObject;

	public TutStartingCriteria startingCriteria;

	public TutEndingCriteria endingCriteria;

	public string killedByItemType;
	
	public bool active = true;

	public float timeOutLength;
	public int killsCount;
	
	public int collectCount;

	public int timeOutCount;

	public float showDelay;
	
	public bool requiresPause = true;

	public void SetTryAgainMode()
	{
		// Passing true includes inactive children, so a hidden try-again label can be turned on.
		UILabel[] componentsInChildren = this.messageObject.GetComponentsInChildren<UILabel>(true);
		UILabel[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			UILabel uILabel = array[i];
			// Each label is enabled only if it is named TutTryAgainText; all others are hidden.
			uILabel.gameObject.SetActive(uILabel.name == "TutTryAgainText");
		}
	}
}
