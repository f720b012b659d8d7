/*
 * Makes the player's car grow to double size while active and shows a particle effect shaped like
 * the car body, whose particle growth shrinks as expiry nears. Initialize, started by
 * PrepareForGame, builds the effect once the car body exists. Activation tweens the scale up,
 * shows the effect and starts AnimateCarEffect. Deactivation tweens the car back to normal size
 * and hides the effect. DebugManager flags can turn off the scaling or the effect separately.
 */
using UnityEngine;
using System.Collections;

public class PUMonstrosity : PUObject
{
    public AudioSource activationSound;
    public iTween.EaseType tweenEasType;
    public float tweenDuration;
    public GameObject carEffect;

    private GameObject carEffectInstance;
    private bool effectRunning;

    void Start()
    {
    }

    void Update()
    {
    }

    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
        activationSound.Play();

        GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        if (car != null && !TASingleton<DebugManager>.Instance.disableMonstrosityScale)
            iTween.ScaleTo(car, iTween.Hash("scale", Vector3.one * 2f, "time", tweenDuration, "easetype", tweenEasType));

        if (carEffectInstance != null && !TASingleton<DebugManager>.Instance.disableMonstrosityEffect)
            carEffectInstance.SetActive(true);

        // The time left at activation becomes the length that the particle animation is measured
        // against.
        StartCoroutine(AnimateCarEffect(NextExpirationTime - Time.time));
    }

    public override void DeactivatePowerup()
    {
        effectRunning = false;
        base.DeactivatePowerup();

        GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        if (car != null && !TASingleton<DebugManager>.Instance.disableMonstrosityScale)
            iTween.ScaleTo(car, iTween.Hash("scale", Vector3.one, "time", tweenDuration, "easetype", tweenEasType));

        if (carEffectInstance != null)
            carEffectInstance.SetActive(false);
    }

    public override void PrepareForGame()
    {
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        Car carScript = car.GetComponent<Car>();

        // Polls every 0.2 s until the car's 3D body is assigned, since the body mesh is looked up
        // inside it.
        while (carScript.car3dBody == null)
            yield return new WaitForSeconds(0.2f);

        IAmBodyMesh bodyMesh = carScript.car3dBody.GetComponentInChildren<IAmBodyMesh>();
        if (bodyMesh != null)
        {
            carEffectInstance = Utility.NewInstance(carEffect, car.transform.position, bodyMesh.gameObject, null);

            MeshFilter meshFilter = bodyMesh.gameObject.GetComponent<MeshFilter>();
            // The effect takes the body's mesh, so its particles follow the car's shape.
            carEffectInstance.GetComponent<MeshFilter>().mesh = meshFilter.mesh;

            carEffectInstance.transform.localPosition = Vector3.zero;
            carEffectInstance.transform.localRotation = Quaternion.identity;
            carEffectInstance.transform.localScale = Vector3.one * 0.9f;
            // After its local transform is reset at 0.9 scale, the effect is raised by 0.18 times
            // its world y-scale, so the offset grows with the car. It stays hidden until
            // ActivatePowerup.
            carEffectInstance.transform.Translate(new Vector3(0f, 0.18f * carEffectInstance.transform.lossyScale.y, 0f), Space.World);
            carEffectInstance.SetActive(false);
        }
    }

    private IEnumerator AnimateCarEffect(float effectLength)
    {
        // effectRunning keeps a second loop from starting while one runs; DeactivatePowerup clears
        // it.
        if (carEffectInstance == null || TASingleton<DebugManager>.Instance.disableMonstrosityEffect || effectRunning)
            yield break;

        effectRunning = true;
        ParticleAnimator panim = carEffectInstance.GetComponent<ParticleAnimator>();

        while (NextExpirationTime - Time.time >= 0f && carEffectInstance != null)
        {
            float remaining = NextExpirationTime - Time.time;
            // sizeGrow falls from 0.1 at the start to -0.6 at expiry. Halfway through it is 0.1 -
            // 0.5 × 0.7 = -0.25, and it is updated every 0.2 s.
            panim.sizeGrow = 0.1f - (1f - remaining / effectLength) * 0.7f;
            yield return new WaitForSeconds(0.2f);
        }
    }
}
