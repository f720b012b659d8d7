/*
 * Controls how the car looks: which model under ModelContainer is active, which materials its
 * renderers share, and how visible the damage overlay is. SetModelAndMaterial first activates the
 * model and points the Car script at it, then builds a material array of the model material plus
 * the optional damage material. AddMaterial and RemoveLastMaterial push onto and pop from that
 * array, so they need a prior SetMaterialForModel call to have filled curMaterials. The renderer
 * list is cached per model name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarSkin : MonoBehaviour
{
	private Car carScript;
	public Material damageMaterial;
	private List<Renderer> renderers;
	
	private String modelName;
	private Material modelMaterial;
	
	private Material[] curMaterials;

	private void Start()
	{
		var car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
		if (car != null)
		{
			carScript = car.GetComponent<Car>();
		}
	}

	public void UpdateDamageSkin(float health)
	{
		// The overlay's alpha is 1 - health, so health 1 hides it and health 0.25 gives alpha
		// 0.75; health is taken to be in the 0 to 1 range.
		damageMaterial.SetColor("_Color", new Color(1f, 1f, 1f, 1 - health));
	}

	public void UpdateDamageSkin()
	{
		var health = TASingleton<HealthManager>.Instance.GetHealthFloat();
		UpdateDamageSkin(health);
	}

	public void SetActiveModel(String modelName)
	{
		var modelContainer = transform.FindChild("ModelContainer");
		
		for (int i = 0; i < modelContainer.childCount; ++i)
		{
			var model = modelContainer.GetChild(i).gameObject;
			var isActiveModel = model.name == modelName;
			
			// Children whose names contain "staticshadow" or "stage" in any case keep their active
			// state whatever model is picked.
			if (!model.name.ToLower().Contains("staticshadow") && !model.name.ToLower().Contains("stage"))
				model.SetActive(isActiveModel);
			
			// The Car script's body and scale controller are rebound to the newly active model
			// only if a car was found in Start.
			if (isActiveModel && carScript != null) {
				carScript.car3dBody = model;
				carScript.car3dScaleController = model.GetComponent<CarScaleController>();
			}
		}
	}
	
	public void AddMaterial(Material newMaterial)
	{
		// The new material is appended as the last slot, on top of the model and damage materials.
		var newMaterials = new Material[curMaterials.Length + 1];
		curMaterials.CopyTo(newMaterials, 0);
		newMaterials[newMaterials.Length - 1] = newMaterial;
		
		ApplyMaterials(newMaterials);
		curMaterials = newMaterials; 
	}
	
	public void RemoveLastMaterial()
	{
		// Drops the last slot by copying all but the final entry; an empty array would give a
		// negative length and throw.
		var newMaterials = new Material[curMaterials.Length - 1];
		for (int i = 0; i < newMaterials.Length; ++i)
			newMaterials[i] = curMaterials[i];
			
		ApplyMaterials(newMaterials);
		curMaterials = newMaterials; 
	}
	
	public void SetMaterialForModel(String modelName, Material material)
	{
		// A different model name clears the renderer cache so ApplyMaterials collects renderers
		// from the new model.
		if (this.modelName != modelName)
			renderers = null;
		this.modelName = modelName;
		modelMaterial = material;
		
		ApplyMaterials(BuildMaterials());
	}
	
	private Material[] BuildMaterials()
	{
		Material[] materials;
		if (damageMaterial != null)
		{
			materials = new Material[2];
			materials[0] = modelMaterial;
			materials[1] = damageMaterial;
		}
		else
		{
			materials = new Material[1];
			materials[0] = modelMaterial;
		}
		// Storing the built array here gives AddMaterial and RemoveLastMaterial a base to stack
		// on.
		curMaterials = materials;
		return materials;
	}
	
	private void ApplyMaterials(Material[] materials)
	{
		// The renderer list is collected from the named model and kept until the model name
		// changes.
		if (renderers == null)
		{
			var modelContainer = transform.FindChild("ModelContainer");
			var model = modelContainer.FindChild(modelName).gameObject;
			var materialContainers = model.GetComponentsInChildren<CarMaterialContainer>();
			// Renderers marked by CarMaterialContainer components take priority; only a model with
			// none of them falls back to all of its mesh renderers.
			if (materialContainers.Length > 0)
			{
				renderers = new List<Renderer>();
				foreach (var materialContainer in materialContainers)
				{
					if (materialContainer.renderer != null)
					{
						renderers.Add(materialContainer.renderer);
					}
				}
			}
			else
			{
				renderers = new List<Renderer>(model.GetComponentsInChildren<MeshRenderer>());
			}
		}
		
		foreach (MeshRenderer renderer in renderers)
			if (renderer.gameObject.name != "StaticShadow") {
			renderer.sharedMaterials = materials;
			}
	}
	
	public void SetModelAndMaterial(String modelName, Material material)
	{
		SetActiveModel(modelName);
		SetMaterialForModel(modelName, material);
	}
	
	private void RefreshDecoration(GameObject modelObj, string decorationName)
	{
		var obj = modelObj.FindChild(decorationName);
		if (obj != null) {
			// PlayerController loads the decoration into the object's material and reports whether
			// the decoration should be shown.
			var isActive = TASingleton<PlayerController>.Instance.LoadCarDecoration(obj.renderer.sharedMaterial, decorationName);
			obj.SetActive(isActive);
		}
	}
	
	private void RefreshDecorations(GameObject modelObj) {
		RefreshDecoration(modelObj, "CarDecorationTop");
		RefreshDecoration(modelObj, "CarDecorationLeft");
		RefreshDecoration(modelObj, "CarDecorationRight");
		RefreshDecoration(modelObj, "CarDecorationBack");
	}
}
