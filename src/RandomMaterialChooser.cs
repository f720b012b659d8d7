/*
 * Once at start, gives the renderer a material picked at random from materials, doing nothing
 * without a renderer or materials.
 */
using UnityEngine;

public class RandomMaterialChooser : MonoBehaviour
{
    public Material[] materials;

    // Use this for initialization
    void Start()
    {
        if (GetComponent<Renderer>() != null && materials.Length > 0)
        {
            int matIndex = Random.Range(0, materials.Length);
            GetComponent<Renderer>().material = materials[matIndex];
        }
    }
}
