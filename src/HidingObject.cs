/*
 * ReportGone raises On_HidingObjectGone with this object, or does nothing if no handler is
 * attached.
 */
using UnityEngine;

public class HidingObject : MonoBehaviour
{
    void Start()
    {
    }

    public delegate void OnHidingObjectGone(HidingObject hidingObj);
    public event OnHidingObjectGone On_HidingObjectGone;

    public void ReportGone()
    {
        if (On_HidingObjectGone != null)
        {
            On_HidingObjectGone(this);
        }
    }
}
