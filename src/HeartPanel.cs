using UnityEngine;

/// <summary>
/// One heart that shows full when health reaches its minHealth.
/// </summary>
public class HeartPanel : MonoBehaviour {
	
	public int minHealth;
	
	GameObject emptyObj;
	GameObject fullObj;
	
	void Awake() {
		
		fullObj = transform.FindChild("HeartFull").gameObject;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Does nothing while this panel is inactive, so the heart keeps its old state.
	/// </summary>
	public void SetFull(bool full) {
		if (gameObject.activeSelf) {
			NGUITools.SetActive(fullObj, full);
		}
	}
	
	public void UpdateHealth(int health) {
		SetFull(health >= minHealth);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
