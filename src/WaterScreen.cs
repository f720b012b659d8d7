/*
 * Copies its own material colour to the parent's renderer each frame and destroys the parent once
 * its own animation is no longer playing.
 */
using UnityEngine;

public class WaterScreen : MonoBehaviour
{

    void Start()
    {
    }

    // Update is called once per frame

    void Update()
    {
        transform.parent.gameObject.renderer.material.color = renderer.material.color;
        if (!animation.isPlaying)
            Destroy(transform.parent.gameObject);
    }
}
