/*
 * Contract for pooling game objects and map tiles: objects are taken by prefab name and position
 * and later returned, tile-grid contents can be enabled or freed, and several members are
 * coroutines that return IEnumerator.
 */
using System;
using System.Collections;
using UnityEngine;

public interface IObjectPoolManager
{
	void Init();
    void Init(IPoolManagerConfig config);
    /// <summary>
    /// The optional parameters default the surface angle and tile coordinates to 0 and the
    /// attributes to null, so a call may pass only the prefab name and location.
    /// </summary>
    GameObject GetGameObject(String prefabname, Vector3 loc, float surfaceAngle = 0, ObjectAttributes attributes = null, int globalTileX = 0, int globalTileY = 0);
    void returnGameObject(GameObject go);
    void Destroy();
    void GetCurrentState();
    void GetMinimalState();
    void AddPoolSpace(String prefabname, int size);
    IEnumerator SetTileContentsEnabled(int globalTileX, int globalTileY, bool enabled);
    void FreeSpace(int globalTileX, int globalTileY);
    IEnumerator FreeSpaceMT(int globalTileX, int globalTileY);
    void FreeSpaceOB(GameObjectLocation carlocation);
    void returnAllGOs();
    void restart();
    Hashtable PostStats();
    GameObject GetMapTile(int globalTileX, int globalTileY);
    int GetAllocatedMapTiles();
    int GetAllocatedGameObjects();
    void EnsureMinimalCapacityForParent(string parent);
	void PrepareObjectsForStage();
	void MarkObjectsNotPreparedForStage();
	IEnumerator LoadPooledObjectsToVRAM(string poolToProces="");	
}
