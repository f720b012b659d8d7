/*
 * Removes its object once lifetime seconds have passed since it was last enabled, but only while
 * expirationEnabled is set. Pooled objects go back to the pool and others are destroyed.
 */
using UnityEngine;

public class Expirable : MonoBehaviour {

	public float lifetime = Mathf.Infinity;
    public bool expirationEnabled;
    private float startTime;
    private bool poolable;
    
	// Use this for initialization
	void Start () {
        poolable = GetComponent<Poolable>() != null;
	}
    
    void OnEnable()
    {
        // Restarts the clock on each enable, so a reused pooled object gets its full lifetime.
        startTime = Time.time;
    }
    
	// Update is called once per frame
	void Update () {
        if (expirationEnabled)
        {
    		if (Time.time > (startTime + lifetime))
            {
                if (poolable)
                {
                    GameServerProxy.getPoolManager().returnGameObject(gameObject);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
	}
    
    public float StartTime
    {
        set{startTime = value;}
        get{return startTime;}
    }
}
