// Stand-in for the (locally modified) Detonator explosion asset: components keep their settings and count explosions, no effects.
using UnityEngine;

public class Detonator : MonoBehaviour
{
    public float size = 10f;
    public Color color = Color.white;
    public float duration = 3f;
    public int explosions;
    public static bool staticMaterialsReady;

    // The modified asset builds its shared materials once up front; there is nothing to build here.
    public static void InitStaticMaterials()
    {
        staticMaterialsReady = true;
    }

    // Fires every switched-on, enabled sub-component (sound, flash, ...) on this object and its children.
    public void Explode()
    {
        explosions++;
        foreach (DetonatorComponent c in GetComponentsInChildren<DetonatorComponent>())
        {
            if (c.on && c.enabled)
            {
                c.Explode();
            }
        }
    }
}

public class DetonatorComponent : MonoBehaviour
{
    public bool on = true;
    public int explosions;

    public virtual void Explode()
    {
        explosions++;
    }
}

public class DetonatorSound : DetonatorComponent
{
}

public class DetonatorFlash : DetonatorComponent
{
    public static Color ambientColor = Color.white;
}
