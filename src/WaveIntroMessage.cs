using UnityEngine;

/// <summary>
/// Marks the task popup that introduces a wave.
/// </summary>
public class WaveIntroMessage : MonoBehaviour
{
}
