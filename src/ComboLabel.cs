/*
 * Shows a pooled combo label whose material is picked by its localized name, fades its tint each
 * frame, and returns itself to the pool when its animation stops.
 */
using UnityEngine;

public class ComboLabel : MonoBehaviour, IGameObjectLifecycleListener
{
	/// <summary>
	/// Materials are cached by localized name and shared by all instances; a localization change
	/// clears the cache.
	/// </summary>
	static System.Collections.Generic.Dictionary<string, Material> matList = new System.Collections.Generic.Dictionary<string, Material>();
	private Vector3 startPosition;
    public string materialName;

    void OnLocalize()
    {
        matList.Clear();
    }

	void Update()
	{
		// The frame still runs the fade below after the label is handed back to the pool.
		if (!animation.isPlaying)
            ReturntoPool();
		
		// The fade steps 0.1 per frame, not per second. a is reset each time the label is taken
		// from the pool.
		a-=0.1f;
        // From 1 the alpha reaches 0 after ten frames; after that it goes negative and the tint is
        // no longer set.
        if (a >= 0f)
		    renderer.material.SetColor("TintColor", new Color(1f,1f,1f,a));
	}

    protected void ReturntoPool()
    {
        GameServerProxy.getPoolManager().returnGameObject(this.gameObject);
    }
	
	public void OnResetGameObject ()
    {
        a = 1f;
    }

    public void OnPrepareGameObject()
    {
        string translatedMatName = Localization.Localize(materialName);

        if (renderer.material.name != translatedMatName)
        {
            if (matList.ContainsKey(translatedMatName))
            {
                renderer.material = matList[translatedMatName];
            }
            else
            {
                // Materials load from Resources under ComboMat/ using the localized name and go
                // into the shared cache.
                renderer.material = Resources.Load<Material>("ComboMat/" + translatedMatName);
                matList.Add(translatedMatName, renderer.material);
            }
        }
    }

    public void OnReturnGameObject()
    {
	}
	
	float a = 1f;
}
