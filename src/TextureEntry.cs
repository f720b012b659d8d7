/*
 * Per-texture asset record that sets NotEditable on enable, so the Inspector shows it read-only.
 */
using UnityEngine;


[System.Serializable]
public class TextureEntry : ScriptableObject
{
    public string name;
    public int bitValue;
    public Color32 colorValue;
    public bool isWater;
    public float UV_x;
    public float UV_y;
    public int count;


    void OnEnable()
    {
        hideFlags = HideFlags.NotEditable;
    }
}
