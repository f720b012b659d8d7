using UnityEngine;

/// <summary>
/// This class is used to describe a range between a min and max value
/// </summary>
[System.Serializable]
public class FloatRange
{
    /// <summary>
    /// Nothing checks that min is at most max.
    /// </summary>
    public float min = 0.0f;
    public float max = 0.0f;
	
    public FloatRange(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
