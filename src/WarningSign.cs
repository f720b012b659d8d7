/*
 * Shows a sprite over an attack point while it attacks and is on camera, projecting its world
 * position into GUI space each frame at a fixed depth. ActivateWarning stores the point, activates
 * the object and schedules deactivation after duration seconds. Update needs ActivateWarning to
 * have run first.
 */
using UnityEngine;

public class WarningSign : MonoBehaviour {

	private const float Z_VALUE_IN_GUI_WORLD = -0.25f;
	private AttackPoint attackPoint;
	private Vector3 worldPosition;
	private UISprite sprite;

	void Awake() {
		sprite = GetComponent<UISprite>();
	}

	void Update() {
		if (attackPoint.IsAttacking() && attackPoint.IsVisibleInCamera()) {
			if (!sprite.enabled) {
				sprite.enabled = true;
			}
			transform.position = TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPoint(worldPosition, Z_VALUE_IN_GUI_WORLD);
		} else {
			if (sprite.enabled) {
				sprite.enabled = false;
			}
		}
	}
		
	public void ActivateWarning(AttackPoint attackPoint, float duration) {
		this.attackPoint = attackPoint;
		// Captured once, so the sign stays here even if the attack point moves.
		worldPosition = attackPoint.GetWarningSignWorldPosition();
		SetWarningActive(true);
		Invoke("DeactivateWarning", duration);
	}

	public void DeactivateWarning() {
		SetWarningActive(false);
		CancelInvoke();
	}
	
	private void SetWarningActive(bool active) {
		if (gameObject != null) {
			NGUITools.SetActive(gameObject, active);
		}
	}
	
	public bool IsActive() {
		return gameObject.activeSelf;
	}

	void OnDisable() {
		CancelInvoke();
	}
}
