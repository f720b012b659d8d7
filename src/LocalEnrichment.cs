/*
 * Serializable record of a prefab placed at a position with a surface angle.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalEnrichment
{
	public GameObject prefab = null;
	public Vector3 position = new Vector3(0,0,0);
	public float surfaceAngle = 0.0f;
}
