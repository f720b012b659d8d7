using UnityEngine;

public class EggMaterialSelector : MonoBehaviour {
	
	public Material[] supportedMaterials;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SelectMaterial(EggType eggType) {
		// The EggType value indexes supportedMaterials directly, so the array order must follow
		// the enum order.
		renderer.sharedMaterial = supportedMaterials[(int) eggType];
	}
}
