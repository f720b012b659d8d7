using UnityEngine;

public class SiteModel : MonoBehaviour {
    
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// "ABCModel" gives "ABC"; a name starting with "Model" or lacking it is returned as is.
    /// </summary>
    public string GetSiteID() {
        string id = gameObject.name;
        int posModel = gameObject.name.IndexOf("Model");
        if(posModel > 0) {
            id = gameObject.name.Substring(0, posModel);
        }
        return id;
    }
}
