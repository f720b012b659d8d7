/*
 * Places a warning button on a circle around the screen center, pointing from the car toward a
 * target, and shows it only while the attack zone is attacking from outside the camera's forward
 * view. Each frame, Update projects the center and target positions to GUI space and uses the
 * direction between them. The radius is worked out once from the screen bounds. Execute and
 * ExecuteSlowly rotate the camera rig to rotationAngle and notify OnCameraRotated listeners.
 */
using UnityEngine;

public class CameraControlButton : MonoBehaviour
{
    public Color warningColorFirst;
    public Color warningColorSecond;
    public Color warningColorLast;

    public float rotationSpeed;
    public float rotationDamping;
    public float rotationAngle;

    /// <summary>
    /// A value of zero or less means the radius is not computed yet; GetRadius fills it lazily.
    /// </summary>
    private float radius = -1f;

    public Vector3 centerPosition;
    public Vector3 targetPosition;

    public AttackZone attackZone;

    private GameObject ui;
    private GameObject urgencyUI;
    private Collider _collider;

    private bool visible;

    public AudioSource alertSound;
    private bool isInAlertMode = false;

    public bool isInFrontOfCamera;

    /// <summary>
    /// Starting with an empty delegate keeps the event non-null even with no subscribers.
    /// </summary>
    public static System.Action<CameraControlButton> OnCameraRotated = delegate { };

    void Awake()
    {
        ui = gameObject.FindChild("bg");
        urgencyUI = gameObject.FindChild("urgency");
        _collider = collider;

        visible = false;
        radius = -1f;
        isInAlertMode = false;
        isInFrontOfCamera = false;
    }

    private float GetRadius()
    {
        // The radius is computed on the first call only and then cached for the button's lifetime.
        if (radius <= 0f)
        {
            // Camera is a child of Car, so its position will
            // be the car's position.
            var centerPoint = Vector3.zero;

            // The biggest allowed radius should be aligned to be inside the screen
            var bound = transform.parent.InverseTransformPoint(UICamera.mainCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f)));
            // The screen's top-right corner in the parent's local space gives the distance to the
            // nearest screen edge, taking the smaller of x and y.
            var minSideSize = Mathf.Min(bound.x, bound.y);

            // Buttons should be inside the screen. That means their distance should be less than
            // min(abs(maxScreenPosX-centerX), abs(maxScreenPosY-centerY)).
            // We can use less to make our UI nicer and more compact.
            radius = minSideSize - 55;
        }
        // The 55-unit margin keeps the button inside the screen edge; for example, a corner at
        // (400, 300) gives a radius of 245.
        return radius;
    }

    public void Execute()
    {
        Camera.main.transform.parent.GetComponent<CameraPositioning>().RotateSidewaysTo(rotationAngle, true, rotationDamping, rotationSpeed, true);
        if (OnCameraRotated != null)
        {
            OnCameraRotated(this);
        }
    }

    public void ExecuteSlowly()
    {
        // Same as Execute, but with a fixed damping of 1 instead of rotationDamping.
        Camera.main.transform.parent.GetComponent<CameraPositioning>().RotateSidewaysTo(rotationAngle, true, 1f, rotationSpeed, true);
        if (OnCameraRotated != null)
        {
            OnCameraRotated(this);
        }
    }

    private void SetVisible(bool visible, bool urgent = false)
    {
        ui.SetActive(visible);
        // The urgency graphic can only show while the button itself is visible.
        urgencyUI.SetActive(visible && urgent);
        // The collider follows visibility, so a hidden button cannot be tapped.
        _collider.enabled = visible;
    }

    public void SetButtonActive(bool active)
    {
        NGUITools.SetActive(gameObject, active);
    }

    public bool IsButtonActive()
    {
        return gameObject.activeSelf;
    }    

    public bool IsInFrontOfCamera
    {
        get { return isInFrontOfCamera; }
    }

    void Update()
    {
        // Calculate the direction from center to target.
        var center = centerPosition;
        var target = targetPosition;
        // The target is pulled to 10 units from the center along the same direction, so projection
        // depends only on direction and not on how far away the target is.
        target = center + (target - center).normalized * 10f;

        var startPoint = TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPoint(center, 0);
        var targetPoint = TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPoint(target, 0);
        var dir = (targetPoint - startPoint).normalized;

        // Move the button in that direction.
        transform.localPosition = startPoint + dir * GetRadius();
        // The rotation turns the button's local up axis toward its offset from the center, so it
        // points outward along the circle.
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, transform.localPosition);

        // Screen-up counts as in front of the camera; a direction within 20 degrees of it hides
        // the warning.
        isInFrontOfCamera = Vector3.Angle(Vector3.up, dir) <= 20f;

        if (attackZone.IsAttacking() && !isInFrontOfCamera)
        {
            var timeUntilHit = attackZone.GetEarliestTimeUntilHit();
            SetVisible(true, true);
            ui.GetComponent<UISprite>().color = warningColorLast;

			// The sound plays only on entering alert mode; leaving it resets the flag, so the next
			// attack plays it again.
			if(!isInAlertMode) {
				isInAlertMode = true;
	            alertSound.Play();   
			}

        }
        else
        {
            SetVisible(false, false);
            isInAlertMode = false;
        }
    }
}
