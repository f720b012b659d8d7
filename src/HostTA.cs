/*
 * Listens for EasyTouch touch-start events while enabled and calls TakeAction only when the
 * touched object is this component's GameObject.
 */
using UnityEngine;

public class HostTA : MonoBehaviour {

	public bool state = false;
	public float timeAlive;
	private float startTime;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
    void OnEnable() {
        EasyTouch.On_TouchStart += new EasyTouch.TouchStartHandler(On_TouchStart);
    }

    /// <summary>
    /// Unsubscribing in both OnDisable and OnDestroy leaves no handler pointing at a destroyed
    /// object.
    /// </summary>
    void OnDisable() {
        EasyTouch.On_TouchStart -= new EasyTouch.TouchStartHandler(On_TouchStart);
    }

    void OnDestroy() {
        EasyTouch.On_TouchStart -= new EasyTouch.TouchStartHandler(On_TouchStart);
    }

    public void On_TouchStart(Gesture gesture) {

        if (gesture.pickObject == this.gameObject ) {
            TakeAction();
        }
    }
    private void TakeAction()
    {
    }
    
}
