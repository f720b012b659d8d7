/*
 * Keeps a list of materials for one car and tracks the current one by index. Every change is
 * passed to the CarSkin found among the item's children, using the GameObject's name as the model
 * key. The display name is looked up in CarModelManager by that same name.
 */
using UnityEngine;

public class CarItem : SelectableItem {
	
	public Material[] materials;
    public Color[] colors;
	public int currMaterial;
	
	// Use this for initialization
	void Start () {
		
	}
	
	public override string GetDisplayName() {
		return TASingleton<CarModelManager>.Instance.FindModelByName(name).displayName;
	}
	
	public CarSkin GetCar() {
		return gameObject.GetComponentInChildren<CarSkin>();
	}
	
	// Update is called once per frame
	void Update () {
		UpdateItem();
	}
	
	/// <summary>
	/// Linear search by reference. It returns -1 when the material is absent, for example null, and
	/// SetMaterial(Material) then ignores the call.
	/// </summary>
	int IndexOfMaterial(Material material) {
		int i = 0;
		foreach(Material m in materials) {
			if (m == material) {
				return i;
			}
			i++;
		}
		return -1;
	}

	public void SetMaterial(Material material) {
		int materialIndex = IndexOfMaterial(material);
		if (materialIndex >= 0) {
			currMaterial = materialIndex;
            GetCar().SetModelAndMaterial(name, material);
		}
	}
	
	public void SetMaterial(int materialIndex) {
		currMaterial = materialIndex;
        GetCar().SetModelAndMaterial(name, materials[materialIndex]);
	}
	
	/// <summary>
	/// The index wraps around: with 3 materials, index 2 advances to 0.
	/// </summary>
	public void SelectNextMaterial() {
		currMaterial++;
		if (currMaterial >= materials.Length) {
			currMaterial = 0;
		}
        GetCar().SetModelAndMaterial(name, materials[currMaterial]);
	}
	
	public Material GetSelectedMaterial() {
		return materials[currMaterial];
	}
	
	public Material FindMaterial(string materialName) {
		foreach(Material material in materials) {
			if (material.name == materialName) {
				return material;
			}
		}
		
		return null;
	}
	
	public int GetSelectedMaterialIndex() {
		return currMaterial;
	}
}
