using UnityEngine;

public class EnemySpawner : MonoBehaviour {

    public GameObject baloon;
    
	// Use this for initialization
	void Start () {
        // Spawns repeat by rescheduling themselves. The int Random.Range excludes its upper bound,
        // so delays here are 5 to 19 seconds.
        Invoke("SpawnEnemy", Random.Range(5,20));
	}
	
	// Update is called once per frame
	void Update () {
            
	}
    
    void SpawnEnemy()
    {
        Utility.NewInstance(baloon, new Vector3(0, 0, 400));
        Invoke("SpawnEnemy", Random.Range(10,30));        
    }
}
