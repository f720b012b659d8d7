/*
 * Component that attaches a Segment to a GameObject through its public field.
 */
using UnityEngine;

public class SegmentGameObject : MonoBehaviour
{
    public Segment segment;
}
