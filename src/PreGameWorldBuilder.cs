using c4.world.entities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class loads predefined data in order to compel the construction of a game world.
/// This is tailored to the existing dimensions and platforms.
/// 
/// Information requiring update: 
/// 1-size of the terrain
/// 2-list of road data. This varies with player location. we load appropriately enough of these before hand. 
/// 3-location/number of enrichments.
/// 4-texture of the terrain
/// 
/// In order to not block game play, we break down the loading into time slices (frames) and fortunately the same method can be used to both load new world from scratch as well as to
/// update the world after every player refocus.
/// </summary>
public class PreGameWorldBuilder : TASingleton<PreGameWorldBuilder>
{

    public Vector2[] rejectListByPosition;
    public string[] rejectListByName;
    public LocalEnrichment[] localEnrichments;
    public int defaultMaxEnrichmentsPerTile;

    // where the shizzle nizzle gets stored
    private IList<MapTileID> tileIDs;
    private WorldSetupData worldData;

    private float setupStepCount = 0; // Used to calculate the progress
    private int setupStepsPerformed = 0; // Incremented with each setup step
    private float setupProgress = 0; // From 0 (not started) to 1 (completed)
    private int warmupStepSize = 1;
    private bool objectsGotWarmedUp = false; // First setup is a bit longer as objects will need to be instantiated.

    public WorldSetupData GetWorldData()
    {
        
        return worldData;
    }

    public void ResetProgress()
    {
        setupProgress = 0;
        setupStepsPerformed = 0;
        // A count of 1 rather than 0 keeps the progress division defined until PrepareWorldForGame
        // sets the real total.
        setupStepCount = 1;
    }

    public IEnumerator WarmUpPoolObjects()
    {
        // Only after the pool has finished loading is the warm-up marked done, so later builds
        // give it a weight of a single step.
        yield return StartCoroutine(GameServerProxy.getPoolManager().LoadPooledObjectsToVRAM(""));
        objectsGotWarmedUp = true;
        SetupStepCompleted(warmupStepSize);

        yield return null;
    }

    // Method called to prepare the world in the Menu/Loader scene
    public IEnumerator PrepareWorldForGame()
    {

        //Real: Called when player just finished playing and might choose a new stage.
        setupProgress = 0;
        setupStepsPerformed = 0;
        tileIDs = SiteCacheManager.Instance.GetCurrentStageTileIDs();
        // Each tile counts twice, once for its materials and once when it is spawned, plus one
        // step for the data creation that ends this method.
        setupStepCount = (tileIDs.Count * 2) + 1; // x2 because of the other building list and +1 for the init and data creation needed for setups
        // The warm-up step is weighted by about a nineteenth of the other steps only on the first
        // build, when pooled objects still have to be instantiated; e.g. 40 tiles give 81 steps,
        // so warm-up counts 4 and the total becomes 85.
        warmupStepSize = objectsGotWarmedUp ? 1 : Mathf.RoundToInt(setupStepCount / 19f);
        setupStepCount += warmupStepSize;
        yield return null;

        // Create the basic world setup data, revised between map builds
        CreateWorldSetupData();

        // Create the map tiles data, creates the materials and larger visual data.
        CreateMapTilesData();

        // Runs after the tile data exists, because an enrichment is only attached when its owning
        // tile is part of the current stage; others are dropped.
        AssignLocalEnrichments(); // ASSIGN THE "magnetized" enrichments
        // Visibility is computed for every pair of tiles, so the cost grows with the square of the
        // tile count.
        UpdateVisibilityInfo();

        yield return StartCoroutine(CacheMapTileMaterials());
        

        // Road maps must exist before the segments are built, since segments are created from each
        // tile's connection map.
        CacheRoadMaps();
        CacheRoadSegments();

        // Reserves pool capacity before play so these groups do not need to instantiate objects
        // mid-game.
        PreCreateDynamicPool();
        // This step must be reported before the world is handed on, so progress can reach its
        // final share once the warm-up also completes.
        SetupStepCompleted(1); // If is it not completed the loofing target bar of InitialGameCutsceneManager breaks badly (usually WarmUpPoolObjects back-end job has not finished)
        StartCoroutine(TASingleton<GameManager>.Instance.CleanResources());

        yield return null;
    }


    private void SetupStepCompleted(int stepSize = 1)
    {
        setupStepsPerformed += stepSize;
        // Clamped to 1 because steps can be counted beyond the planned total, for example when the
        // initial region is spawned again off the same world.
        setupProgress = Mathf.Min(((float)setupStepsPerformed) / setupStepCount, 1);
    }

    // Value from 0 (not started) to 1 (completed)
    public float GetSetupProgress()
    {
        return setupProgress;
    }

    public void ClearWorldData()
    {
        worldData = null;
        tileIDs = null;
    }

    // Method used to spawn the initial region of the map
    // 				- The first tile is centered at the player
    // 				- The region extends in a tile area around the first tile
    // 				- Not all tiles from the extended area is spawned. Only those visible from the first tile.
    // 				- The not spawned tiles will be spawned later in the WorldBuilderInGame class
    public IEnumerator SpawnInitialRegion()
    {

        // Prepare pool objects for use
        MarkPoolObjectsNotPrepared();

        int maxTilesProcessedPerFrame = DebugManager.Instance.maxTilesProcessedPerFrame;
        int precessedCount = 0;

        Vector3 startPosition = Navigator.Instance.GetLastPoint();
        ICollection<MapTileID> tiles = SiteCacheManager.Instance.GetCurrentStageTileIDs();
        // Set the last visited position to the one where the hero currently is 
        worldData.LastVisitedTileID = SiteCacheManager.Instance.CalcMapTileIDForPosition(startPosition.x, startPosition.z);
        worldData.LastVisitedTileData = worldData.GetMapTileData(worldData.LastVisitedTileID);

        // Spawn visible tiles
        foreach (MapTileID tileID in tiles)
        {
            // Spawn the tile. The inactive Terrain is disabled automatically by the cache while the enrichment and the roads are terminateded individually.
            MapTileData tileData = worldData.GetMapTileData(tileID);
            SpawnMapTile(tileID);

            // Activate the tile only if it is visible
            bool tileVisible = SiteCacheManager.Instance.IsVisibleFrom(startPosition, tileData.TilePosition);
            // Every tile is spawned, but only tiles visible from the start position are enabled;
            // the rest stay spawned and disabled.
            StartCoroutine(InGameWorldBuilder.Instance.SetMapTileEnabled(tileData.TileIndex, tileVisible));
            
            SetupStepCompleted();

            // Check if it is time to yield the ticket back to unity
            if (++precessedCount % maxTilesProcessedPerFrame == 0)
            {
                yield return null;
            }
        }

        // Prepare pool objects for use
        PreparePoolObjects();

        // Cleaning for series of stages / re-spawn off of the same world
        StartCoroutine(TASingleton<GameManager>.Instance.CleanResources());
        yield return null;
    }

    // Create the main object holding the reusable data
    private void CreateWorldSetupData()
    {
        worldData = new WorldSetupData();
    }

    // Create all the tile data
    // Includes indexing of the tiles, create data per tile
    private void CreateMapTilesData()
    {

        int index = 0;
        foreach (MapTileID tileID in tileIDs)
        {
            MapTileData tileData = CreateMapTileData(index, tileID);
            worldData.AddMapTileData(tileID, tileData);
            index++;
        }
        // The index array follows the order of tileIDs, which matches the TileIndex given to each
        // tile in the loop above.
        worldData.ReIndexTilesData(tileIDs);
    }

    private void AssignLocalEnrichments()
    {
        foreach (LocalEnrichment enrichment in localEnrichments)
        {
            MapTileID ownerTile = SiteCacheManager.Instance.CalcMapTileIDForPosition(enrichment.position.x, enrichment.position.z);
            if (worldData.ContainsMapTile(ownerTile))
            {
                MapTileData td = worldData.GetMapTileData(ownerTile);
                td.AddLocalEnrichment(enrichment);
            }
        }
    }

    private MapTileData CreateMapTileData(int tileIndex, MapTileID tileID)
    {
        MapTileData tileData = new MapTileData
            {
                TileIndex = tileIndex,
                TileID = tileID,
                STileDTO = SiteCacheManager.Instance.GetSTileDTO(tileID),
                TilePosition = SiteCacheManager.Instance.CalcMapTileLocation(tileID.Tilex, tileID.Tiley), // Convert gps to clientworld. This uses offset!
            };

        return tileData;
    }

    // Call the tiles to determine visibility between each other
    private void UpdateVisibilityInfo()
    {
        foreach (MapTileData tileData in worldData.TilesDataByIndex)
        {
            // Starts with room for 70 entries to avoid regrowing the list; each tile also lists
            // itself whenever it counts as visible from its own position.
            List<int> neighbors = new List<int>(70);
            foreach (MapTileData otherTileData in worldData.TilesDataByIndex)
            {
                if (SiteCacheManager.Instance.IsVisibleFrom(tileData.TilePosition, otherTileData.TilePosition))
                {
                    neighbors.Add(otherTileData.TileIndex);
                }
            }
            tileData.VisibleNeighboursIndexes = neighbors.ToArray();
        }
    }
    


    // Creates the terrain materials of each tile from the back-end values
    private IEnumerator CacheMapTileMaterials()
    {
        int maxTilesProcessedPerFrame = DebugManager.Instance.maxTilesProcessedPerFrame;
        int precessedCount = 0;

        foreach (MapTileData tileData in worldData.TilesDataByIndex)
        {

            // Create tile terrain materials
            STileDTO stile = tileData.STileDTO;
            Material[] materials;
            // A non-negative single colour code replaces the tile image with one flat material;
            // negative values mean the image is used.
            if (stile.imageSingleColorCode >= 0)
            {
                materials = new Material[] { TerrainGen.Instance.CreateSingleColorMaterial((byte)stile.imageSingleColorCode) };
            }
            else
            {
                materials = TerrainGen.Instance.CreateMaterials(stile.image);
            }

            tileData.TileMaterials = materials;

            SetupStepCompleted();

            // Check if it is time to yield the ticket back to unity
            if (++precessedCount % maxTilesProcessedPerFrame == 0)
            {
                yield return null;
            }
        }
    }

    // Caches the road connection map of each tile.
    private void CacheRoadMaps()
    {

        foreach (MapTileData tileData in worldData.TilesDataByIndex)
        {
            tileData.RoadConnectionMap = SiteCacheManager.Instance.GenerateRoadmapPoints(tileData.TileID);
        }
    }


    // Create the RoadPiece instances of all the map tiles. 
    // This is required because RoadPieces of neighbouring tiles need to be used in order to avoid duplication.
    private void CacheRoadSegments()
    {

        foreach (MapTileData tileData in worldData.TilesDataByIndex)
        {
            CreateSegmentList(tileData);
        }
    }

    private void CreateSegmentList(MapTileData tileData)
    {
        // Create the road pieces from the map tile road connection map
        // For each map connection
        foreach (KeyValuePair<Vector3, ICollection<RouteConnection>> routeConnectionKVPair in tileData.RoadConnectionMap)
        {
            Vector3 source = routeConnectionKVPair.Key;
            ICollection<RouteConnection> connections = routeConnectionKVPair.Value;

            // for each target point
            foreach (RouteConnection connection in connections)
            {
                Vector3 target = connection.TargetPoint;
                if (source != target) // ignore the points where source and target are the same
                {

                    // Create the GameObject, mesh filled with the vertices, reuse road pieces when possible
                    SegmentKey key = new SegmentKey(source, target);
                    // Pieces are shared in the world data by key, so a segment on the border of
                    // two tiles is built only once.
                    RoadPieceGameObject road = worldData.CreateOrGetRoadPiece(key, connection.DisplayText);
                    connection.Segment = road; // It saves a lot of time when road building

                    // Save the GameObject to the main tile
                    if (!tileData.ContainsSegment(key))
                    {
                        tileData.AddSegment(key, road);
                    }
                }
            }
        }

        // Connect the neighbour road pieces
        foreach (RoadPieceGameObject road in tileData.GetAllSegments())
        {

            RoadPieceGameObject neighbour;
            // For each starting destination, check if there is another road piece that will end to it
            foreach (RouteConnection connection in tileData.GetRoadConnections(road.GetP1()))
            {
                Vector3 source = connection.TargetPoint;

                // If the dimension point is part of the road it is not a valid neighbour
                bool p1P2AreEqual = road.GetP1() == source;
                bool p2IsEqual = road.GetP2() == source;

                // A connection that leads back to one of the road's own ends cannot be a
                // neighbour.
                if (p1P2AreEqual || p2IsEqual)
                {
                    continue;
                }

                // Neighbours are only found when a piece already exists with the matching source
                // and end point in that order.
                SegmentKey key = new SegmentKey(source, road.GetP1());
                if (worldData.ContainsRoadPiece(key))
                {
                    // Found a match!
                    neighbour = worldData.CreateOrGetRoadPiece(key, connection.DisplayText);
                    connection.Segment = neighbour;
                    road.AddNeighbour(neighbour);
                }
            }
            // For each ending destination, check if there is another road piece that will end to it
            foreach (RouteConnection connection in tileData.GetRoadConnections(road.GetP2()))
            {

                Vector3 target = connection.TargetPoint;

                // If the dimension point is part of the road it is not a valid neighbour
                bool p1IsDifferent = road.GetP1() != target;
                bool p2P2AreDifferent = road.GetP2() != target;

                if (p1IsDifferent && p2P2AreDifferent)
                {
                    SegmentKey key = new SegmentKey(target, road.GetP2());
                    if (worldData.ContainsRoadPiece(key))
                    {
                        // Found a match!
                        neighbour = worldData.CreateOrGetRoadPiece(key, connection.DisplayText);
                        connection.Segment = neighbour;
                        road.AddNeighbour(neighbour);
                    }
                }
            }
        }
    }

    // Spawn the tile itself from a pooled GameObject and fill it with terrain, roads and enrichments
    private void SpawnMapTile(MapTileID tileID)
    {

        MapTileData tileData = worldData.GetMapTileData(tileID);
        
        // Use pooled tile models
        GameObject tileGameObject = ObtainMapTileGameObject(tileID);


        if (tileGameObject != null)
        {
            // Spawn terrain
            AssignTerrain(tileData, tileGameObject);

            // Spawn roads
            SpawnRoads(tileData, tileGameObject);

            // Spawn enrichments
            SpawnEnrichments(tileData);

            tileData.IsActive = true;
        }

    }


    private GameObject ObtainMapTileGameObject(MapTileID tileID)
    {
        MapTileData tileData = worldData.GetMapTileData(tileID);
        
        GameObject tileGameObject = GameServerProxy.getPoolManager().GetGameObject(
            "MapTile", tileData.TilePosition, 0, null, tileID.Tilex, tileID.Tiley);

        if (tileGameObject == null)
        {
            return null;
        }

        tileData.GameObject = tileGameObject;
        tileData.GameObjectTransform = tileGameObject.transform;
        tileData.AddGameObject(tileGameObject.GetComponent<Poolable>());

        return tileGameObject;
    }

    private void AssignTerrain(MapTileData tileData, GameObject tileGameObject)
    {
        // Assign the cached tile terrain materials
        Material[] materials = tileData.TileMaterials;
        
        tileGameObject.renderer.sharedMaterials = materials;
    }


    //Spawn the roads of the map according to the route connection map
    private void SpawnRoads(MapTileData tileData, GameObject tileGameObject)
    {

        if (!DebugManager.Instance.disableRoads)
        {
            MapTileID tileID = tileData.TileID;
            RouteConnectionMap connectionMap = tileData.RoadConnectionMap;

            ICollection<Vector3> roadPoints = new HashSet<Vector3>();


            if (connectionMap != null)
            {
                foreach (KeyValuePair<Vector3, ICollection<RouteConnection>> pair in connectionMap)
                {
                    Vector3 source = pair.Key;

                    // create road map
                    foreach (RouteConnection target in pair.Value)
                    {
                        TrafficManager.Instance.RoadMap.AddBidirectionalConnection(source, target);
                    }

                    roadPoints.Add(source);

                    // Disable roads if there are too much points at the moment
                    if (TrafficManager.Instance.RoadMap.GetTotalPointCount() > DebugManager.Instance.maxRoadPoints)
                    {
                        break;
                    }
                }
            }
            tileGameObject.GetComponent<MapTile>().RoadPoints = roadPoints;

            IEnumerator generator = RoadGenerator.Instance.GenerateNow(tileData.GetAllSegments(), tileID.Tilex, tileID.Tiley, true);
            // Runs the generator to completion in one go, since spawning happens before play
            // starts.
            while (generator.MoveNext())
            {
                // Don't have to yield, just let it go because this occurs at the beginning of the game and during the terrain build, so nothing will be affected by not taking turns
            }

            foreach (RoadPieceGameObject roadPiece in tileData.GetAllSegments())
            {
                if (roadPiece.goMain != null)
                {
                    tileData.AddGameObject(roadPiece.goMain.GetComponent<Poolable>());
                }
            }
        }
    }

    // Spawn enrichments for the map tile
    private void SpawnEnrichments(MapTileData tileData)
    {
        MapTileID tileID = tileData.TileID;

        // A negative debug limit means the default per-tile limit applies.
        int enrichmentLimit = DebugManager.Instance.maxEnrichmentPerTile >= 0 ? DebugManager.Instance.maxEnrichmentPerTile : defaultMaxEnrichmentsPerTile;
        int count = 0;

        // Spawn the local enrichments assigned to this tile
        foreach (LocalEnrichment localEnrichment in tileData.LocalEnrichments)
        {

            // Local and server enrichments share one limit, and local ones are placed first.
            if (count >= enrichmentLimit)
            {
                break;
            }
            GameObject enrichment;

            enrichment = GameServerProxy.getPoolManager().GetGameObject(
                localEnrichment.prefab.name, localEnrichment.position, localEnrichment.surfaceAngle * Mathf.Deg2Rad, null,
                tileID.Tilex, tileID.Tiley);

            if (enrichment != null)
            {
                Poolable enrichmentPoolable = enrichment.GetComponent<Poolable>();
                tileData.AddGameObject(enrichmentPoolable);

                if (enrichmentPoolable.alwaysRendered)
                {
                    enrichmentPoolable.setRenderersEnabled(true);
                }
            }
            // A local enrichment counts toward the limit even when the pool returns no object.
            count++;
        }

        // Spawn remote enrichment
        foreach (STileDTO.EnrichmentDTO enrichmentDTO in tileData.STileDTO.enrichment)
        {
            if (count >= enrichmentLimit)
            {
                break;
            }

            Vector3 enrichmentPosition = SiteCacheManager.Instance.TranslateAbsoluteToClientWorld(enrichmentDTO.x, enrichmentDTO.y, enrichmentDTO.z);
            GameObject enrichment;
            // Server type names use underscores while pool and reject names use dashes.
            string adjustedEnrichmentName = enrichmentDTO.type.Replace('_', '-');
            if (ForceRemoval(adjustedEnrichmentName, enrichmentPosition))
            {
                // Rejected enrichments are not spawned
            }
            else
            {


                enrichment =
                    GameServerProxy.getPoolManager().GetGameObject(adjustedEnrichmentName, enrichmentPosition, enrichmentDTO.rotation,
                        null, tileID.Tilex, tileID.Tiley);


                if (enrichment != null)
                {
                    Poolable enrichmentPoolable = enrichment.GetComponent<Poolable>();
                    tileData.AddGameObject(enrichmentPoolable);

                    if (enrichmentPoolable.alwaysRendered)
                    {
                        enrichmentPoolable.setRenderersEnabled(true);
                    }
                }
                // Rejected enrichments do not count toward the limit.
                count++;
            }
        }
    }

    private bool ForceRemoval(string enrichmentName, Vector3 position)
    {
        foreach (Vector2 rejectedPosition in rejectListByPosition)
        {
            // The reject position's y is compared with the world z, since the list holds
            // ground-plane coordinates; matching requires exact float equality.
            if (rejectedPosition.x == position.x && rejectedPosition.y == position.z)
            {
                // Position found on the reject list so don't spawn
                return true;
            }
        }

        foreach (string rejectedName in rejectListByName)
        {
            if (rejectedName == enrichmentName)
            {
                // Name found on the reject list so don't spawn
                return true;
            }
        }
        return false; // did not find any similarities
    }

    // Create dynamic pool at the beginning of the game to avoid crashes during gameplay due to object creation methods
    private void PreCreateDynamicPool()
    {
        GameServerProxy.getPoolManager().EnsureMinimalCapacityForParent("BOMBS");
        GameServerProxy.getPoolManager().EnsureMinimalCapacityForParent("BOMBS-INFERNO");
        GameServerProxy.getPoolManager().EnsureMinimalCapacityForParent("ENEMIES");
        GameServerProxy.getPoolManager().EnsureMinimalCapacityForParent("EXPLOSIONS-MAIN");
        GameServerProxy.getPoolManager().EnsureMinimalCapacityForParent("EXPLOSIONS-OTHER");
        GameServerProxy.getPoolManager().EnsureMinimalCapacityForParent("COINS"); // The rest gets created by frame as needed
    }

    // Marks all pool objects of all different pools as 'just created'
    private void PreparePoolObjects()
    {
        GameServerProxy.getPoolManager().PrepareObjectsForStage();
    }

    private void MarkPoolObjectsNotPrepared()
    {
        GameServerProxy.getPoolManager().MarkObjectsNotPreparedForStage();
    }
}
