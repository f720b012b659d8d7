/*
 * Repeats a lightning strike with delayed thunder and a brief screen flash. RunLightnings performs
 * one strike, then waits a random interval between the min and max settings. Each strike picks a
 * random thunder clip and material and moves the bolt sideways. It shows the bolt, plays the sound
 * after delayToThunder, and hides the bolt once the clip ends. The starting position is captured
 * on enable so the bolt's height and depth stay fixed.
 */
using UnityEngine;
using System.Collections;

public class LightningSpawner : MonoBehaviour
{
	public float minTimeBetweenLights = 1.0f;
	public float maxTimeBetweenLights = 4.0f;
	public GameObject lightningGameObject;
	public GameObject flashGameObject;
	public float delayToThunder = 0.3f;
	public AudioClip[] thunderClips;
	public Material[] materials;

	private Vector3 lightiningStartPos;

	void OnEnable()
	{
		lightningGameObject.SetActive(false);
		flashGameObject.SetActive(false);
		lightiningStartPos = lightningGameObject.transform.position;

		StartCoroutine(RunLightnings());
	}

	private IEnumerator RunLightnings()
	{
		while(this != null)
		{
			yield return StartCoroutine(StrikeAndWait());
			yield return new WaitForSeconds(Random.Range(minTimeBetweenLights, maxTimeBetweenLights));
		}
	}

	private IEnumerator StrikeAndWait()
	{
		// The integer Random.Range excludes its max, giving 0 to Length-1, so both arrays must be
		// non-empty.
		int audioID = Random.Range(0, thunderClips.Length);
		int matID = Random.Range(0, materials.Length);
		audio.clip = thunderClips[audioID];
		lightningGameObject.renderer.material = materials[matID];
		// x is set absolutely within -0.4 to 0.4, not offset from the captured start x.
		lightningGameObject.transform.position = new Vector3(Random.Range(-0.4f, 0.4f), lightiningStartPos.y, lightiningStartPos.z);
		lightningGameObject.SetActive(true);
		yield return new WaitForSeconds(delayToThunder);

		audio.Play();
		// Runs in parallel: the flash appears between 0.2 and 0.5 s after the sound starts and
		// lasts 0.1 s.
		StartCoroutine(Flash(0.5f));
		yield return new WaitForSeconds(audio.clip.length	 + 0.1f);
		lightningGameObject.SetActive(false);
	}

	private IEnumerator Flash(float timeFrame)
	{
		yield return new WaitForSeconds(Random.Range(0.2f, timeFrame));
		flashGameObject.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		flashGameObject.SetActive(false);
	}
}
