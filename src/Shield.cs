/*
 * Drives the shield's look and collisions. Awake stores each child renderer's starting tint
 * colour, OnEnable puts those colours back, and AdjustTransparency scales their alpha, so every
 * activation starts fully visible. On contact, the shield destroys cars, projectiles and enemy
 * explosives. When the Monstrosity power-up is active, the hit is handed to the player's car
 * instead.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
    public GameObject carHitEffect;
    public GameObject eggHitEffect;

    private MeshRenderer[] renderers;
    private Color[] colors;

    void Awake()
    {
        // Reading material gives each renderer its own material instance, so tint changes affect
        // only this shield.
        renderers = GetComponentsInChildren<MeshRenderer>();
        colors = new Color[renderers.Length];

        int index = 0;
        foreach (MeshRenderer meshRenderer in renderers)
            colors[index++] = meshRenderer.material.GetColor("_TintColor");
    }

    void OnEnable()
    {
        int index = 0;
        foreach (MeshRenderer meshRenderer in renderers)
            meshRenderer.material.SetColor("_TintColor", colors[index++]);
    }

    void Update()
    {
    }

    private void ChangeSpin()
    {
        Spin spin = GetComponent<Spin>();
        // Reverses the spin direction by negating the rate.
        spin.rotationsPerSecond = -1f * spin.rotationsPerSecond;
    }

    public void OnTriggerEnter(Collider other)
    {
        bool monstrosityActive;

        // Tags other than the ones checked in this method are ignored.
        if (other.tag == "general_car")
        {
            Moveable moveable = other.GetComponent<GeneralCarModel>().GetMoveable();
            monstrosityActive = TASingleton<PUManager>.Instance.powerupMonstrosity.IsPowerupActive();
            if (monstrosityActive)
            {
                // While Monstrosity is active, the shield does not destroy the car but passes it
                // to the player's car as a hit.
                TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>().GetHitByMoveable(moveable);
            }
            else
            {
                if (carHitEffect != null)
                    moveable.explosionEffect = carHitEffect;
                moveable.Explode(true, moveable.GetVisualPosition(), true, null);
            }
        }
        else if (other.tag == "bullet" || other.tag == "enemymissle" || other.tag == "sniper_bullet")
        {
            Projectile projectile = other.GetComponent<Projectile>();
            monstrosityActive = TASingleton<PUManager>.Instance.powerupMonstrosity.IsPowerupActive();
            // Projectiles follow the same rule: the player's car takes the hit under Monstrosity;
            // otherwise the projectile explodes.
            if (monstrosityActive)
                TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>().GetHitByProjectile(projectile);
            else
                projectile.Explode(true, false);
        }
        else if (other.tag == "enemyexplosives")
        {
            monstrosityActive = TASingleton<PUManager>.Instance.powerupMonstrosity.IsPowerupActive();
            if (monstrosityActive)
                TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>().GetAttacked(other.gameObject);
            else
                other.GetComponent<Attacker>().KillMe(true, false);
        }
    }

    /// <summary>
    /// Always scales the stored starting alpha, so calls do not compound: a starting alpha of 0.8
    /// and a percent of 0.25 give 0.2.
    /// </summary>
    public void AdjustTransparency(float percent)
    {
        int index = 0;
        foreach (MeshRenderer meshRenderer in renderers)
        {
            Color color = colors[index++];
            color.a = percent * color.a;
            meshRenderer.material.SetColor("_TintColor", color);
        }
    }
}
