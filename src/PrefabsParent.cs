using UnityEngine;

/// <summary>
/// The first instance survives scene loads; later copies are destroyed so only one exists.
/// </summary>
public class PrefabsParent : MonoBehaviour
{
    protected static bool created = false;

    // Use this for initialization
    void Awake()
    {
        if(!created)
        {
            // this is the first instance - make it persist
            DontDestroyOnLoad(this.gameObject);
            created = true;
        } 
        else 
        {
            // Destroy any other instance - this only happends while debugging since we
            // Designer to start at another scene then the first..
            GameObject.Destroy(this.gameObject);
        }
    }
    
    // Use this for initialization
    void Start()
    {
        // Registers with GameDirector on Start, after the duplicate check in Awake has run.
        TASingleton<GameDirector>.Instance.register("PrefabsParent");
    }
}
