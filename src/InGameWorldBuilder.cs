/*
 * Streams the set of map tiles visible around the player's car in and out while it drives.
 * StartWorldUpdateLoop launches a loop that polls the car every 0.1 s and maps its position to a
 * tile ID. When that ID changes, the loop enables every tile visible from the new tile and
 * disables those that were visible only from the old one, each through SetMapTileEnabled.
 * ClearMapTile separately frees a tile's pooled space and disposes its road segments.
 * WorldSetupData must be assigned before the loop starts, because the loop dereferences it
 * directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameWorldBuilder : TASingleton<InGameWorldBuilder> 
{	
	private WorldSetupData worldData;
	
	public WorldSetupData WorldSetupData 
	{
		get { return worldData; }
		set { worldData = value; }
	}
	
	/// <summary>
	/// All work runs before the single yield, so a caller using StartCoroutine sees the change at
	/// once. With the debug flag on, each poolable object is activated or deactivated as a whole;
	/// otherwise only the renderers of objects not marked alwaysRendered are toggled, so their
	/// other components keep running. IsActive records the requested state in both modes. The call
	/// does nothing if the world data or the tile entry is null.
	/// </summary>
	public IEnumerator SetMapTileEnabled(int tileIndex, bool enabled)
	{
		if(worldData != null)
		{
			MapTileData tileData = worldData.TilesDataByIndex[tileIndex];
			if(tileData != null)
			{
				bool deactivateObjects = false;
				if(TASingleton<DebugManager>.Instance.deactivateObjects) deactivateObjects = true;

				if(deactivateObjects)
				{
					foreach(Poolable p in (IEnumerable<Poolable>)tileData.AllGameObjects) p.SetActive(enabled);
				}
				else
				{
					foreach(Poolable p in (IEnumerable<Poolable>)tileData.AllGameObjects) 
					{
						if(!p.alwaysRendered)
						{
							p.setRenderersEnabled(enabled);
						}
					}
				}
				
				
				tileData.IsActive =  enabled;
			}
		}
        yield return null;
	}
	
	/// <summary>
	/// The tile is marked inactive first. Freeing pooled space and disposing the road segments then
	/// run as independent coroutines.
	/// </summary>
	public IEnumerator ClearMapTile(int tileIndex)
    {
        if (this.worldData != null)
		{
			MapTileData tileData = worldData.TilesDataByIndex[tileIndex];
			if(tileData != null)
			{
			    tileData.IsActive = false;

				if (tileData.GameObject != null) {
                    StartCoroutine(GameServerProxy.getPoolManager().FreeSpaceMT(tileData.TileID.Tilex, tileData.TileID.Tiley));
                    // Clearing the reference means a repeated call skips the pool release for this
                    // tile.
                    tileData.GameObject = null;
				}

                StartCoroutine(TASingleton<RoadGenerator>.Instance.Dispose(tileData.GetAllSegments()));
			}
        }
        yield return null;
    }
	
	public void StartWorldUpdateLoop()
	{
		StartCoroutine(this.WorldUpdateLoop());
	}
	
	private IEnumerator WorldUpdateLoop()
	{
		yield return new WaitForSeconds(1);
		Car car = TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>();
		ICollection<MapTileID> tiles = TASingleton<SiteCacheManager>.Instance.GetCurrentStageTileIDs();
		// Indexed by tile index and sized from the stage's tile count, so every index in
		// VisibleNeighboursIndexes must be below that count.
		bool[] tileVisibility = new bool[ tiles.Count ];
		
		while (true)
		{
			// The loop ends once the car object is gone.
			if(car == null) break;
			
			if (car.carState == CarStateEnum.DRIVING)
			{
				Vector3 carPosition = car.transform.position;
				MapTileID currentTileID = TASingleton<SiteCacheManager>.Instance.CalcMapTileIDForPosition(carPosition.x, carPosition.z);
			
				// The order of passes matters: the old visible set is cleared, then the new set is
				// marked true, so a tile visible from both stays true and is not disabled in the
				// last pass. Example: old neighbours {3,4,5} and new {4,5,6} leave 3 false, and
				// only tile 3 is disabled.
				if (worldData.LastVisitedTileID != currentTileID)
				{
					foreach (int tileIndex in worldData.LastVisitedTileData.VisibleNeighboursIndexes)
					{
						tileVisibility[tileIndex] = false;
					}
					
					MapTileData currentTileData = worldData.GetMapTileData(currentTileID);
					foreach (int visibleTileIndex in currentTileData.VisibleNeighboursIndexes)
					{
						tileVisibility[visibleTileIndex] = true;
						
						MapTileData visibleTileData = worldData.TilesDataByIndex[visibleTileIndex];
						if(!visibleTileData.IsActive)
						{
							StartCoroutine(SetMapTileEnabled(visibleTileIndex, true));
							// Yielding a frame after each enable spreads the tile work across
							// frames.
							yield return null;
						}
					}
					
					foreach (int tileIndex in worldData.LastVisitedTileData.VisibleNeighboursIndexes)
					{
						if (!tileVisibility[tileIndex])
						{
							StartCoroutine(SetMapTileEnabled(tileIndex, false));
							yield return null;
				
						}
					}
					
					// The last visited tile is updated only after both passes, so the next change
					// is compared against this tile.
					worldData.LastVisitedTileID = currentTileID;
					worldData.LastVisitedTileData = currentTileData;
				}
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
}
