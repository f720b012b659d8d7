using c4.world.entities;
using System.Collections.Generic;
using UnityEngine;

public class MapTileData
{
    // MapTile index of iteration of the world inClientWorldInfo Array
    private int tileIndex;
    
    // Index used to exchange information with the server (has nothing to do with the array index)
    private MapTileID tileID;
    // Server tile data retreived from the cache
    private STileDTO stileDTO;
    
    // Materials used to texture the tile
    private Material[] tileMaterials;

    // A map of possible roads up in this map
    private RouteConnectionMap roadConnectionMap;

    // Position of the main tile GameObject
    private Vector3 tilePosition;
    
    // Used to control wich map tile is visible or not
    private bool isActive; // false originally
    // An of all map tiles which the current map tile can see across
    private int[] visibleNeighboursIndexes;
    // Main terrain game object 
    private GameObject gameObject;
    private Transform gameObjectTransform;


    // All segments of the map tile
    private Dictionary<SegmentKey, RoadPieceGameObject> segments = new Dictionary<SegmentKey, RoadPieceGameObject>();

    // All the enrichments inside this map tile
    private List<LocalEnrichment> localEnrichments = new List<LocalEnrichment>();

    // All the game objects spawned from this tile. It contains the main GameObject, roads and enrichments.
    //	With this list it is easy to release the resources by destroing the objects and freeing memory
    private List<Poolable> allGameObjects = new List<Poolable>();

    // Dummy empty set used as a default response
    private static readonly HashSet<RouteConnection> EMPTY_CONNECTION_SET = new HashSet<RouteConnection>();

    // Getter and Setter

    public int TileIndex { get { return tileIndex; } set { tileIndex = value; } }
    public MapTileID TileID { get { return tileID; } set { tileID = value; } }
    public STileDTO STileDTO { get { return stileDTO; } set { stileDTO = value; } }
    public bool IsActive { get { return isActive; } set { isActive = value; } }
    public Vector3 TilePosition { get { return tilePosition; } set { tilePosition = value; } }
    public GameObject GameObject { get { return gameObject; } set { gameObject = value; } }
    public Transform GameObjectTransform { get { return gameObjectTransform; } set { gameObjectTransform = value; } }
    public RouteConnectionMap RoadConnectionMap { get { return roadConnectionMap; } set { roadConnectionMap = value; } }
    public int[] VisibleNeighboursIndexes { get { return visibleNeighboursIndexes; } set { visibleNeighboursIndexes = value; } }

    public void AddSegment(SegmentKey segmentKey, RoadPieceGameObject roadPiece)
    {
        // Throws if the key is already present, so callers check ContainsSegment first.
        segments.Add(segmentKey, roadPiece);
    }

    public RoadPieceGameObject GetSegment(SegmentKey segmentKey)
    {
        return segments[segmentKey];
    }

    public bool ContainsSegment(SegmentKey segmentKey)
    {
        return segments.ContainsKey(segmentKey);
    }

    public ICollection<RoadPieceGameObject> GetAllSegments()
    {
        return segments.Values;
    }

    /// <summary>
    /// Returns a shared empty set for unknown points so callers can loop without a null check; the
    /// map must already be set.
    /// </summary>
    public ICollection<RouteConnection> GetRoadConnections(Vector3 point)
    {
        ICollection<RouteConnection> connections = null;
        if (!roadConnectionMap.TryGetValue(point, out connections))
        {
            return EMPTY_CONNECTION_SET;
        }
        return connections;
    }

    public Material[] TileMaterials { get { return tileMaterials; } set { tileMaterials = value; } }

    public void AddGameObject(Poolable poolable)
    {
        allGameObjects.Add(poolable);
    }

    public ICollection<Poolable> AllGameObjects { get { return allGameObjects; } }

    public List<LocalEnrichment> LocalEnrichments { get { return localEnrichments; } }

    public void AddLocalEnrichment(LocalEnrichment enrichment)
    {
        localEnrichments.Add(enrichment);
    }


    /// <summary>
    /// Destroys the textures and materials built for this tile and the meshes of its road pieces; a
    /// piece shared with a neighbouring tile is asked to destroy its mesh once per tile.
    /// </summary>
    public void ReleaseResources()
    {
        // Releasing tile tail -> materials and meshes
        
        foreach(Material tileMaterial in tileMaterials)
        {
            Object.Destroy(tileMaterial.mainTexture);
            Object.Destroy(tileMaterial);
        }

        // Releasing tail -> segmentMesh
        foreach(RoadPieceGameObject roadPiece in segments.Values)
        {
            roadPiece.DestroyMesh();
        }
    }
}
