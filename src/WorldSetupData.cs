using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class hold data important for world revision and updates.
/// Serves as simple and ephemeral transportation of data between different unity classes, as cashing.
/// </summary>
public class WorldSetupData
{

    // Shared data by the map tiles during spawning 
    // All map tiles index
    private MapTileData[] tilesDataByIndex;
    // All map tiles data, which holds all the necessary information for the world generation. 
    private Dictionary<MapTileID, MapTileData> tilesData = new Dictionary<MapTileID, MapTileData>();
    // Last visited map tile
    private MapTileID lastVisitedTileID;
    // Last visited map tile data
    private MapTileData lastVisitedTileData;
    // Contains all the road pieces in order to create the connected mesh we need to know which one are valid neighbours
    private Dictionary<SegmentKey, RoadPieceGameObject> allRoadPieces = new Dictionary<SegmentKey, RoadPieceGameObject>(200);
    // Road meshes by segment
    private Dictionary<SegmentKey, Mesh> allRoadMeshes = new Dictionary<SegmentKey, Mesh>(200);

    // Getter and Setter

    public void AddMapTileData(MapTileID tileID, MapTileData data)
    {
        // Each tile ID may be added only once per world build.
        tilesData.Add(tileID, data);
    }

    public bool ContainsMapTile(MapTileID tileID)
    {
        return tilesData.ContainsKey(tileID);
    }

    public MapTileData GetMapTileData(MapTileID tileID)
    {
        // Throws KeyNotFoundException for a tile outside the stage; use ContainsMapTile first when
        // unsure.
        return tilesData[tileID];
    }

    public MapTileData[] TilesDataByIndex { get { return tilesDataByIndex; } }

    public MapTileID LastVisitedTileID { get { return lastVisitedTileID; } set { lastVisitedTileID = value; } }

    public MapTileData LastVisitedTileData { get { return lastVisitedTileData; } set { lastVisitedTileData = value; } }

    public void ReIndexTilesData(IList<MapTileID> indexedTileIDs)
    {
        tilesDataByIndex = new MapTileData[(indexedTileIDs.Count)];
        int index = 0;
        foreach (MapTileID tileID in indexedTileIDs)
        {
            tilesDataByIndex[index] = GetMapTileData(tileID);
            index++;
        }
    }

    /// <summary>
    /// Returns the existing piece when the key is known, so the display text is only used on
    /// creation.
    /// </summary>
    public RoadPieceGameObject CreateOrGetRoadPiece(SegmentKey key, string displayText)
    {
        // Search for an existing RoadPiece
        RoadPieceGameObject roadPiece = null;
        if (!allRoadPieces.TryGetValue(key, out roadPiece))
        {
            // Not found then create a new RoadPiece
            roadPiece = new RoadPieceGameObject(key.p1, key.p2, displayText);
            allRoadPieces.Add(key, roadPiece);
        }
        return roadPiece;
    }

    public bool ContainsRoadPiece(SegmentKey key)
    {
        return allRoadPieces.ContainsKey(key);
    }

    public ICollection<RoadPieceGameObject> GetAllRoadPieces()
    {
        return allRoadPieces.Values;
    }


    /// <summary>
    /// Frees the per-tile materials and meshes but leaves the dictionaries in place; the caller
    /// drops this object afterwards.
    /// </summary>
    public void ReleaseResources()
    {
        // Releasing resources tile per tile
        foreach (MapTileData tileData in tilesData.Values)
        {
            tileData.ReleaseResources();
        }
    }
}
