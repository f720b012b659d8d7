/*
 * Animates a UISprite by switching its sprite name to spriteName plus the frame index formatted
 * with counterFormat. Each frame waits for its own spriteTimings entry. Initialization runs once
 * in Start; after that, re-enabling the object restarts the animation.
 */
using UnityEngine;
using System.Collections;

public class NGUIAnimation : MonoBehaviour {
	public UIAtlas nguiAtlas;
	public string spriteName;
	public string counterFormat;
	public bool loop;
	public bool randomDelayStart;
	public float randomDelayRange;
	public bool randomStartingIndex;
	public int startingIndex;
	public int numOfFrames;
	public float[] spriteTimings;

	private int totalSprites;
	private UISprite sprite;
	private int curIndex;
	private bool initialized;
	private int startingDelta;

	void Start () {
		Initialize ();
		ActivateAnimation ();
	}

	private void Initialize ()
	{
		// A frame count of zero means every sprite in the atlas.
		if ( numOfFrames == 0 ) {
			numOfFrames = nguiAtlas.GetListOfSprites ().size;
		}
		if ( randomStartingIndex ) {
			startingDelta = Random.Range(0,numOfFrames);
		}
		sprite = GetComponent < UISprite > ();
		sprite.atlas = nguiAtlas;
		initialized = true;

	}

	public void ActivateAnimation() {
		StartCoroutine( Animate ( startingDelta ) );
	}

	IEnumerator Animate(int startingDelta) {
		if ( randomDelayStart ) {
			yield return new WaitForSeconds( Random.Range ( 0 , randomDelayRange ) );
		}
		do
		{
			// Example: spriteName "fx", counterFormat "00", startingIndex 0, a delta of 2 and 4
			// frames show fx02 and fx03, then loop from fx00.
			curIndex = startingIndex + startingDelta;
		
			while (curIndex < startingIndex + numOfFrames) {
				sprite.spriteName = spriteName + curIndex.ToString (counterFormat);
				yield return new WaitForSeconds (spriteTimings [curIndex]);
				curIndex++;
			}
			
			// Clears only the parameter, so later loops start at startingIndex. The field keeps
			// the random offset for the next ActivateAnimation.
			startingDelta = 0;
		}
		while ( loop );
	}

	void OnEnable () {
		if ( initialized ) {
			ActivateAnimation();
		}
	}
}
