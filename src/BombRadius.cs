/*
 * Draws the ring marker around a bomb: SetRadius scales the radius object evenly and GetRadius
 * reads back its x scale. LateUpdate spins the ring 90 degrees per second when rotating is set.
 */
using UnityEngine;

public class BombRadius : MonoBehaviour
{
	public bool rotating;
	
	public GameObject radiusObj;
	
	public GameObject explosionObj;
	
	// Update is called once per frame
	private void LateUpdate()
	{
		if (rotating)
		{
			radiusObj.transform.Rotate(Vector3.up, 90f * Time.deltaTime);
		}
	}
	
	public void SetRadius(float radius)
	{
		radiusObj.transform.localScale = Vector3.one * radius;
	}
	
	public float GetRadius()
	{
		return radiusObj.transform.localScale.x;
	}
	
	public void SetExplosionRadius(float radius)
	{
		explosionObj.transform.localScale = Vector3.one * radius;
	}
	
	public void Hide()
	{
		// Both objects are shrunk to almost nothing rather than deactivated.
		this.SetRadius(0.00001f);
		this.SetExplosionRadius(0.00001f);
	}
	
	public void SetBombLocation(Vector3 bombLocation)
	{
		// The marker is never placed below a height of 1.
		Vector3 newPosition = new Vector3(bombLocation.x, (bombLocation.y < 1f ? 1f : bombLocation.y), bombLocation.z);
		this.transform.position = newPosition;
	}
}
