/*
 * Shows a small icon for one active powerup, copying its thumbnail's atlas and sprite at the
 * configured alpha and scale. Two indicators are equal when they show the same powerup.
 */
using UnityEngine;

public class PUIndicator : MonoBehaviour {
	public float alpha;
	public float size;
	
	private PUObject puObject;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetPowerup(PUObject puObject) {
		this.puObject = puObject;
		UISprite frame = puObject.thumbnail;
		UISprite thumb = GetComponent<UISprite>();
		thumb.atlas = frame.atlas;
		thumb.spriteName = frame.spriteName;
		thumb.alpha = alpha;
		transform.localScale = Vector3.one * size;
	}
	
	public PUObject GetPowerup()
	{
		return puObject;
	}
	
	public override bool Equals(object obj)
	{
		if(obj == null)
		{
			return false;
		}
		
		if(Object.ReferenceEquals(this, obj))
		{
			return true;
		}
		
		// Requires the exact type, so subclass instances never compare equal.
		if(obj.GetType() != typeof(PUIndicator))
		{
			return false;
		}
		
		PUIndicator other = (PUIndicator)obj;
			
		return puObject == other.puObject;
	}
	
	public override int GetHashCode()
	{
		// Hashes the same field that Equals compares, and uses 0 when no powerup is set.
		return (puObject != null) ? puObject.GetHashCode() : 0;
	}
}
