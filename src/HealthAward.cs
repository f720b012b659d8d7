/*
 * Runs a heart pickup. GiveAward shows a red health message, credits the health and schedules the
 * object's removal after 1.5 seconds. Update then drifts it upward and, after half a second, fades
 * the heart's alpha.
 */
using UnityEngine;

public class HealthAward : MonoBehaviour {
	
	private bool active;
	private GameObject heart;
	private float startTime;
	
	public Color initialColor;
	
	// Use this for initialization
	void Awake () {
		heart = gameObject.FindChild ("Model").FindChild ("HeartModel");
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(active) {		
			float lerpOutSpeed = 0.25f;
			transform.position += Vector3.up*lerpOutSpeed*Time.deltaTime;
			
			if(Time.time - startTime > 0.5f) {
				Color temp = heart.renderer.material.color;
				// At 2 per second, an alpha of 1 reaches 0 in half a second, about one second
				// after the award.
				temp.a = Mathf.MoveTowards(temp.a, 0.0f, 2.0f*Time.deltaTime);
				heart.renderer.material.color = temp;
			}
		}
	}
	
	public void GiveAward(int health) {
		TASingleton<GUIProxy>.Instance.CreateShortMessage(Localization.Localize("gamescene_health_popup") + " +" + health, transform.position).GetComponent<UILabel>().color = Color.red;
		TASingleton<PUManager>.Instance.HealthAwarded(health);
		TASingleton<HealthManager>.Instance.RaiseHealth(health);
		active = true;
		startTime = Time.time;
		TASingleton<GameManager>.Instance.WaitAndKill(gameObject, 1.5f);
	}
}
