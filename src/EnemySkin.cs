/*
 * Picks a skin material for a pooled enemy from a 0–100 index and applies it to the child
 * renderers that use a Diffuse or Reflective/Diffuse shader. Materials are loaded from Resources
 * under EnemySkin/ and cached in a static dictionary keyed by item type, so every instance of one
 * type shares the last material chosen for it. The index comes from the current round, from an
 * explicit value, or from a shared counter that CycleMaterial steps in 20s.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySkin : MonoBehaviour, IGameObjectLifecycleListener
{
    public string[] skins;

    private Renderer[] childRenderers;
	private string itemType;
	
	void Start()
	{
		OnPrepareGameObject();
		// Runs after OnPrepareGameObject, so the GameObject name replaces the Poolable item type
		// as the cache key.
		itemType = name;
	}

	void GetRenderers()
	{
		if (skins.Length == 0)
            return;

        // The true argument includes renderers on inactive children.
        childRenderers = GetComponentsInChildren<Renderer>(true);
	}

    private static float materialIndex = 0;

    private static Dictionary<string, Material> carsMaterials = new Dictionary<string, Material>();
	
	bool BuildMaterial(float newIndex)
    {
        if (carsMaterials.ContainsKey(itemType))
        {
            // Reloads only when the cached material's name differs from the skin now chosen;
            // returns true when the cache entry was replaced or added.
            if (carsMaterials[itemType].name != skins[GetMaterialID(newIndex)])
            {
                carsMaterials[itemType] = GenerateMaterial(skins[GetMaterialID(newIndex)]);
                return true;
            }
        }
        else
        {
            carsMaterials.Add(itemType, GenerateMaterial(skins[GetMaterialID(newIndex)]));
            return true;
        }

        return false;
    }

    Material GenerateMaterial(string material)
    {
        return Resources.Load<Material>("EnemySkin/" + material);
    }

    int  GetMaterialID(float newIndex)
    {
        // Maps 0–100 onto the skins array: with 5 skins, index 50 gives round(0.5 * 4) = 2 and 100
        // gives the last skin, 4.
        return Mathf.RoundToInt(newIndex / 100f * (skins.Length - 1));
    }

    public void ChangeMaterialAccordingToCurrentLevel()
    {
        // Round 1 gives 0, round 3 gives 50, round 5 gives 100; later rounds are clamped to 100 in
        // ChangeMaterial.
        ChangeMaterial((TASingleton<LevelManager>.Instance.GetCurrentRound() - 1) * 25);
    }

    public void CycleMaterial()
    {
        // The shared counter runs 20, 40, 60, 80, 100 and then wraps to 0, since 120 exceeds 100.
        materialIndex += 20f;
        if (materialIndex > 100f)
        {
            materialIndex = 0f;
        }
        ChangeMaterial(materialIndex);
    }

    public void ChangeMaterial(float newIndex)
    {
        if (skins.Length == 0)
            return;

        if (newIndex > 100f)
        {
            newIndex = 100f;
        }

        bool buildMat = BuildMaterial(newIndex);
        materialIndex = newIndex;

        if (childRenderers == null)
            GetRenderers();

        foreach (Renderer r in childRenderers)
        {
            // Only renderers with these two shader names take the skin; each receives the type's
            // cached material as a shared material.
            if (r.material.shader.name == "Diffuse" || r.material.shader.name == "Reflective/Diffuse")
            {
                r.sharedMaterial = carsMaterials[itemType];
            }
        }
    }
	
	#region IGameObjectLifecycleListener methods
	public void OnResetGameObject()
	{
	}
	
	public void OnPrepareGameObject()
	{
		if (childRenderers == null)
            GetRenderers();
        itemType = GetComponent<Poolable>().ItemType;
	}
	
	public void OnReturnGameObject()
	{
	}
	#endregion
}
