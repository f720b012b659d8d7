/*
 * On wake, picks a random clip from soundClips and plays it.
 */
using UnityEngine;

public class RandomSound : MonoBehaviour {
    public AudioClip[] soundClips;
    void Awake() {
        audio.clip = soundClips[Random.Range(0, soundClips.Length)];
        audio.Play();
    }
}
