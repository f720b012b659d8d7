/*
 * Links a water tile to the PlanarReflection and WaterBase on its parent, or on itself when it has
 * no parent. Before each render it tells both which camera is drawing this tile, in the editor as
 * well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterTile : MonoBehaviour
{
	public PlanarReflection reflection;
	public WaterBase waterBase;
	
	public void Start( )
	{
		AcquireComponents( );
	}

	void AcquireComponents()
	{
		if( !reflection )
		{
			if( transform.parent )
			{
				reflection = transform.parent.GetComponent< PlanarReflection  >();
			} else {
				reflection = transform.GetComponent< PlanarReflection  >();
			}
		}

		if( !waterBase )
		{
			if( transform.parent )
			{
				waterBase = transform.parent.GetComponent< WaterBase  >();
			} else {
				waterBase = transform.GetComponent< WaterBase  >();
			}
		}
	}

	public void OnWillRenderObject()
	{
		if( reflection )
			reflection.WaterTileBeingRendered(transform, Camera.current);
		if( waterBase )
			waterBase.WaterTileBeingRendered(transform, Camera.current);
	}
}
