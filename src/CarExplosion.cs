/*
 * Effect whose only behaviour is passing OnEnable to GenericEffect.
 */
using UnityEngine;

public class CarExplosion : GenericEffect
{
	void Start () {
	}
	
	void Update () {
	}

    void OnEnable() {
        base.OnEnable();
    }

}
