/*
 * Pre-simulates child legacy particle emitters by one second, lets them emit for runTime seconds,
 * then stops emission and destroys the object 4 seconds later so emitted particles stay visible
 * until then.
 */
using UnityEngine;

public class SparkleRising : MonoBehaviour
{
    ParticleEmitter[] emitters;

    float runTime = 1f;

    void Start()
    {
        emitters = GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter pe in emitters)
        {
            pe.Simulate(1f);
            pe.emit = true;
        }
        Invoke("Stop", runTime);
    }

    void Stop()
    {
        foreach (ParticleEmitter pe in emitters)
        {
            pe.emit = false;
        }

        Destroy(gameObject, 4f);
    }


    void Update()
    {
    }
}
