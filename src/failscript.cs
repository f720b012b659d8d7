using UnityEngine;

public class failscript : MonoBehaviour {
	 public Transform customer;
	private Vector3 startpos;

	// Use this for initialization
	void Start () {
		startpos = customer.position;
	}
	
	// Update is called once per frame
	void Update () {
		if (customer!=null)
		{
			// Below -3 only the warning shows. Below -30 the text is cleared and the customer is
			// put back where it started.
			if(customer.position.y < -3)
			{
			guiText.text="Uh oh!";
			}
		}
		if (customer!=null)
		{
			if(customer.position.y < -30)
			{
			guiText.text="";
				customer.position=startpos;
			}
		}
	}
}
