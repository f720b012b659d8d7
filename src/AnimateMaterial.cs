using UnityEngine;
using System.Collections;

/// <summary>
/// This cycles texture slot 0 through the materials array with a shrink and grow effect, while
/// fading the tint of slot 1. The renderer needs at least two materials and the array must not be
/// empty.
/// </summary>
public class AnimateMaterial : MonoBehaviour {
	
	
	public Material[] materials;					//Array of materials that will be composited
	public Color transitionColor = Color.white;		//Tint color used while animating through materials
	public float intervalMax = 1.5f;				//The maximum hold time between animations
	public float intervalMin = 0.3f;				//The minimum hold time between animations
	public bool scaleHorizontal = true;				//Should the material be scaled horizontally during animation
	public bool scaleVertical = true;				//Should the material be scaled vertically during animation
	
	
	private int curMat;								//Current Material index
	private Material[] initialMaterials;			//Renderer materials at OnEnable
	
	
	private Vector2 lastScale = Vector2.one;		//Last Scale
	private Vector2 lastOffset = Vector2.zero;		//Last Offset
	
	void Start () {
		
	}
	
	void Update () {
	
	}
	
	/// <summary>
	/// The material list is captured on each enable, and a new Animate coroutine starts each time.
	/// </summary>
	void OnEnable () {
		//Get material list
		initialMaterials = renderer.materials;
		//Animate material
		StopAllCoroutines();
		StartCoroutine(Animate());
	}
	
	IEnumerator Animate() {
		//Keep animating while the component is enabled
		while (enabled==true) {
			//Transition to next material
			yield return StartCoroutine(Transition());
			//Swap in the next material and apply the last written scale/offset
			initialMaterials[0] = materials[curMat++ % materials.Length];
			renderer.materials = initialMaterials;
			renderer.materials[0].SetTextureScale("_MainTex", lastScale);
			renderer.materials[0].SetTextureOffset("_MainTex", lastOffset);
			//Transitition back to normal
			yield return StartCoroutine(Transition());
			//Reset Material array iterator
			if (curMat>=materials.Length) {
				curMat = 0;
			}
			//Random wait before next animation
			yield return new WaitForSeconds(Random.Range(intervalMin, intervalMax));
		}
	}
	
	/// <summary>
	/// The direction depends on the last scale. At full size it shrinks in 11 steps of 0.07s, from
	/// 1.0 down to 0.0. Otherwise it grows back from 0.0 to 1.0.
	/// </summary>
	IEnumerator Transition() {
		if (lastScale.x==1 && scaleHorizontal || lastScale.y==1 && scaleVertical) {
			for (int i=10; i>=0; i--) {
				float scale = i/10.0f;
				// This offset keeps the scaled texture centred: scale 0.6 gives an offset of 0.2.
				float offset = (1 - i/10.0f) / 2;
				renderer.materials[0].SetTextureScale("_MainTex", new Vector2(scaleHorizontal==true?scale:1, scaleVertical==true?scale:1));
				renderer.materials[0].SetTextureOffset("_MainTex", new Vector2(scaleHorizontal==true?offset:0, scaleVertical==true?offset:0));
				// The tint alpha is the inverse of the scale: fully opaque at scale 0, clear at
				// scale 1.
				renderer.materials[1].SetColor("_TintColor", new Color(transitionColor.r, transitionColor.g, transitionColor.b, 1 - i/10.0f));
				yield return new WaitForSeconds(.07f);
			}
		} else {
			for (int i=0; i<=10; i++) {
				float scale = i/10.0f;
				float offset = (1 - i/10.0f) / 2;
				renderer.materials[0].SetTextureScale("_MainTex", new Vector2(scaleHorizontal==true?scale:1, scaleVertical==true?scale:1));
				renderer.materials[0].SetTextureOffset("_MainTex", new Vector2(scaleHorizontal==true?offset:0, scaleVertical==true?offset:0));
				renderer.materials[1].SetColor("_TintColor", new Color(transitionColor.r, transitionColor.g, transitionColor.b, 1 - i/10.0f));
				yield return new WaitForSeconds(.07f);
			}
		}

		//Write out last position of scale and offset
		lastScale = renderer.materials[0].GetTextureScale("_MainTex");
		lastOffset = renderer.materials[0].GetTextureOffset("_MainTex");
	}
}
