/*
 * A time bomb that also plays fire: the first particle system under its visual is cached when
 * prepared, stopped and cleared on each reset, and started by Fire.
 */
using UnityEngine;

public class InfernoFire : TimeBomb
{
    private ParticleSystem fireParticle;

	public override void OnPrepareGameObject()
	{
		base.OnPrepareGameObject();
		this.fireParticle = visual.transform.GetComponentsInChildren<ParticleSystem>(true)[0];
	}

	public override void OnResetGameObject()
	{
		this.fireParticle.Stop();
		this.fireParticle.Clear();
		base.OnResetGameObject();
	}

    public void Fire()
    {
        this.fireParticle.Play();
    }
}
