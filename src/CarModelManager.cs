/*
 * Holds the fixed catalogue of car models as a singleton. It looks models up by name or index,
 * loads car materials from Resources, and writes the current selection and each model's locked
 * state as text. The list is built only in Start, so lookups and FlushToFileAsString must run
 * after Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CarModelManager : TASingleton<CarModelManager>
{
	/// <summary>
	/// The order of insertion in InitModels sets each model's index: PickupTruck is 0 and CopCar is
	/// 6.
	/// </summary>
	private List<CarModelDef> allModels;
	public string lastVisitedModel;
	public string lastVisitedMaterial;

	// Persistency
	protected static bool created = false;
	
	void Awake ()
	{   
		// created is static and shared by every instance, so the first one keeps it and any later
		// copy destroys its GameObject.
		if(!created) {   
			created = true;
		}
		else {
			Destroy(gameObject);
		}
	}		
	
	protected override void Start ()
	{
		base.Start();
		InitModels();
	}

	public void Init4GameScene ()
	{
        Reset();
	}
	
	public void RunAfterRestartGameScene ()
	{
        Reset();
	}

	public void Reset ()
	{
	}

	/// <summary>
	/// Returns -1 when no model has that exact name; "Taxi", for example, gives 2.
	/// </summary>
	public int GetModelIndex (string modelName)
	{
		CarModelDef modelDef = FindModelByName(modelName);
		return ((modelDef == null) ? -1 : allModels.IndexOf(modelDef));
	}

	private void InitModels ()
	{
		allModels = new List<CarModelDef>();
		// The first four models are priced in Coins and the last three in Gems.
		allModels.Add(new CarModelDef("PickupTruck", "cars_model_pickup", 0, InventoryItemCurrency.Coins, 1.0f, 0.0f, 25.0f, 12f, 1, 1));
		allModels.Add(new CarModelDef("SUV", "cars_model_suv", 1000, InventoryItemCurrency.Coins, 1.25f, 0.0f, 35.0f, 15.0f, 2, 1));
		allModels.Add(new CarModelDef("Taxi", "cars_model_taxi", 5000, InventoryItemCurrency.Coins, 1.25f, 16.0f, 25f, 20f, 2, 3));
		allModels.Add(new CarModelDef("Van1", "cars_model_armored_van", 10000, InventoryItemCurrency.Coins, 1.50f, 16.0f, 20f, 10f, 3, 3));
		// GEMS
		allModels.Add(new CarModelDef("Coupe", "cars_model_coupe", 8, InventoryItemCurrency.Gems, 1.25f, 32.0f, 40f, 30f, 2, 5));
		allModels.Add(new CarModelDef("Hummer", "cars_model_hummer", 15, InventoryItemCurrency.Gems, 1.75f, 24f, 25f, 15f, 4, 4));
		allModels.Add(new CarModelDef("CopCar", "cars_model_police", 40, InventoryItemCurrency.Gems, 2.0f, 32f, 30f, 25f, 5, 5));
	}

	/// <summary>
	/// Returns the live list rather than a copy, so a caller's changes alter the catalogue.
	/// </summary>
	public List<CarModelDef> GetAllModels()
	{
		return allModels;
	}

	/// <summary>
	/// Uses a case-sensitive exact match; the first match wins, and null means there is none.
	/// </summary>
	public CarModelDef FindModelByName (string name)
	{
		CarModelDef modelFound = null;
		foreach (var itm in allModels)
		{
			if(itm.name == name)
			{
				modelFound = itm;
				break;
			}
		}
		return modelFound;
	}

	public Material LoadCarMaterial (string name)
	{
		return Resources.Load<Material>("CarMaterials/" + name);
	}
    
	/// <summary>
	/// Writes a "#Cars#" header, then ":selected_model=X;selected_material=Y:" from GameSettings,
	/// then one ":name=N;locked=L:" line per model in list order.
	/// </summary>
	public void FlushToFileAsString(TextWriter output)
	{
		output.Write("#Cars#");
		output.WriteLine();
		
		output.Write(":");
		output.Write("selected_model");
		output.Write("=");
        output.Write(TASingleton<GameSettings>.Instance.CarModel);
		output.Write(";");
		output.Write("selected_material");
		output.Write("=");
		output.Write(TASingleton<GameSettings>.Instance.CarMaterial);
		output.Write(":");
		output.WriteLine();
		
		for (int i=0; i<allModels.Count; i++)
		{
			output.Write(":");
			output.Write("name");
			output.Write("=");
			output.Write(allModels[i].name);
			output.Write(";");
			output.Write("locked");
			output.Write("=");
			output.Write(allModels[i].locked);
			output.Write(":");
			output.WriteLine();
		}
	}
}
