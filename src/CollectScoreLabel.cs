using UnityEngine;

/// <summary>
/// Floating score text that rises 90 units per second and fades.
/// </summary>
public class CollectScoreLabel : MonoBehaviour
{
    public Color TextColor = Color.black;

    // Use this for initialization
    void Start()
    {
        this.gameObject.renderer.material.color = TextColor;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(0, Time.deltaTime * 90, 0);
        TextColor.a -= Time.deltaTime * 0.6f;
        renderer.material.color = TextColor;

        // With alpha dropping 0.6 per second from 1, the label is destroyed after about 1.5
        // seconds.
        if (TextColor.a < 0.1)
        {
            Destroy(this.gameObject);
        }

    }

}
