/*
 * Serializable debug setup holding a stage and rank, car model and material names, a coin count,
 * and usage counts for named inventory items.
 */
using UnityEngine;
using System;

[Serializable]
public class InventoryItemDebugProfile
{
	public string itemName;
	public int usage;
}

[Serializable]
public class LevelDebugProfile
{
	public int stage;
	public int rank;
	
	public string carModel;
	public string carMaterial;
	public int coins;
	public InventoryItemDebugProfile[] inventoryItems;
}
