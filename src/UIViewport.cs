/*
 * Each LateUpdate, fits this camera's viewport to the screen rectangle between two world markers,
 * as the source camera sees them. The main camera is the default source. The orthographic size is
 * set to fullSize times that rectangle's height as a fraction of the screen.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    Camera mCam;

    void Start()
    {
        mCam = camera;
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        if(topLeft != null && bottomRight != null)
        {
            Vector3 p0 = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 p1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // For example, on a 1000x800 screen with corners at (100,600) and (500,200), the rect
            // is (0.1, 0.25, 0.4, 0.5), so the orthographic size is 0.5.
            Rect rect = new Rect(p0.x / Screen.width, p1.y / Screen.height,
                (p1.x - p0.x) / Screen.width, (p0.y - p1.y) / Screen.height);

            float adjustment = fullSize * rect.height;

            // The camera is written only when a value has changed.
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != adjustment) mCam.orthographicSize = adjustment;
        }
    }
}
