using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using c4.world.entities;
using UnityEngine;

public class SiteCacheManager : TASingleton<SiteCacheManager>
{
    // ##### INSTANCE VARIABLES #####

    // The total number of enrichmentdtos currently loaded into memory
    public int enrichmentRepositorySize;

    // The current package loaded into memory
    public string enrichmentPackage = "None";

    // A handle to the EnrichmentLoader that downloads and parses the .zip files
    protected EnrichmentLoader enrichloader;

    // The list of all the possible routes
    protected List<SiteDef> sites;

    // The flag to determine if the current loader is in the state of download & parsing
    public bool loadingState;

    // The count of how many times the load phase was executed
    public int loadingTries;

    // The count of the total maximum retries for the load phase
    public int maxLoadingTries = 4;

    // The count of how many tiles a single stage consists of (at the moment it differs from stage to stage)
    public int tileCountInStage;

    // The count of how much tiles in x direction are loaded in to memory for rendering (shown in the beginning) N x N
    public int regionx;

    // The count of how much tiles in y direction are loaded in to memory for rendering (shown in the beginning) N x N
    public int regiony;

    // The active region, that is shown initially. (see calculation in InitializeGame() method)
    public BoundMapRegion activeRegion;

    // The prefix xče of the MapID that serves as a "center" for the active region
    public MapTileID centerRequest;

    //  The prefix xče of the MapID that serves as a "center" for the active region, but in a kind of a textual representation ready-to return to the server.
    public string viewCenterRequest;

    // The location of the "center" for the active region, based on the unity coordinate system.
    public Vector3 centerLocation;

    // The location of the game client's "top" position based on the used TASingleton<LocationManager>
    public TAPoint offsetxy;

    // The list of available site models
    public GameObject[] siteModels;

    // The textual representation of the applied view offset for the Remote Tile Server
    public string viewoffset;

    // The list of tile ids, that obtain an enrichmentDTO with definitions for the rendering for the current stage
    private IList<MapTileID> currentStageTileIDs;

    // Maximum count of how much enriments are actually painted on a single map stile
    private int maxEnrichment = 10;

    public SiteCacheManager(){
        
    }

    protected static bool created = false;

    public int MaxEnrichment 
    {
        get
        {
            return maxEnrichment;
        }
        set
        {
            maxEnrichment = value;
        }
    }

    public bool LoadingState 
    { 
        get 
        {
            return this.loadingState;
        }
        set
        {
            this.loadingState = value;
        }
    }

    /// <summary>
    /// Only the first instance builds the loader and site list. A later copy, for example after a
    /// scene reload, hands state to the surviving instance and destroys itself, so fields set on
    /// this copy are never used.
    /// </summary>
    void Awake()
    {
        if (!created) 
        {
            this.enrichloader = new EnrichmentLoader();
            // Fill the List of Sites
            this.LoadSites();
            created = true;
            this.loadingState = false;
        }
        else
        {
            if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED)
            {
                // A different route was chosen since the package was loaded, so the surviving
                // instance resets and loads the new one. With the same route already loaded, only
                // readiness is signalled again.
                if (TASingleton<GameSettings>.Instance.Route.ToString() != TASingleton<SiteCacheManager>.Instance.enrichmentPackage)
                {
                    TASingleton<SiteCacheManager>.Instance.Reset();
                }
                else if (TASingleton<SiteCacheManager>.Instance.LoadingState)
                {
                    TASingleton<NetworkInterface>.Instance.setReady();
                }
            }
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
	}

    // Update is called once per frame
    void Update()
    {
    }

    public void StartCampainMode()
    {
        // only start the loading phase, if we are in generated mode
        if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED) 
        {   
            int maxEnrichmentPerTile = TASingleton<DebugManager>.Instance.maxEnrichmentPerTile;
            // A negative debug value means no override, so the default of 10 stays in place. Zero
            // is accepted as a real limit.
            if(maxEnrichmentPerTile >= 0){
                maxEnrichment = maxEnrichmentPerTile;
            }
            // if we already have a package for the current route loaded, we do not need to re-download again
            // A package that failed to load is loaded again; one still loading signals ready from
            // CheckLoadingState.
            if (enrichmentPackage != TASingleton<GameSettings>.Instance.Route.ToString() || (!this.loadingState && !IsInvoking("CheckLoadingState")))
            {
                TASingleton<PlayerController>.Instance.debugMM += " # Load Package #";
                this.loadingTries = 0;
                LoadPackage();
            }
            else if (this.loadingState)
            {
                TASingleton<NetworkInterface>.Instance.setReady();
            }
        }
    }

    public SiteDef GetDefaultSite()
    {
        return this.sites.Get(0) ;
    }

    public void LoadPackage()
    {
        if (TASingleton<GameSettings>.Instance.EnrichmentProcess == EnrichmentWorkProcess.LOCAL &&
            TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED)
        {
            this.enrichmentPackage = TASingleton<GameSettings>.Instance.Route.ToString();

            // if we are running in online mode ==> loading and parsing and cache package
            this.enrichloader.LoadPackage(this.enrichmentPackage, true);
        }
        // The check is scheduled even when no download was started, for example in offline mode.
        // It then reports whatever state the loader already holds.
        Invoke("CheckLoadingState", 1.0f);
    }

    /// <summary>
    /// Polls the loader after the first 1 s delay and then every 0.75 s until it reports loaded.
    /// With maxLoadingTries = 4 that makes at most five checks, about 4 s in total, before giving
    /// up. Reset and StartCampainMode restore loadingTries to 0.
    /// </summary>
    protected void CheckLoadingState()
    {
        this.loadingState = this.enrichloader.GetLoadingState();
        if (this.loadingState)
        {
            // The network connection is dropped only once the package is in memory, and then
            // readiness is signalled.
            DisconnectServer();
            
            TASingleton<PlayerController>.Instance.debugMM += " # Package Loaded #";
            TASingleton<NetworkInterface>.Instance.setReady();
        }
        else
        {
            if (this.loadingTries < this.maxLoadingTries)
            {
                this.loadingTries++;
                Invoke("CheckLoadingState", 0.75f);
            }
            else
            {
                TASingleton<PlayerController>.Instance.debugMM += " # Could not load package #";
                TASingleton<PlayerController>.Instance.debugMM += this.enrichloader.debugLogger;
            }
        }
    }

    public void Init4GameScene ()
    {
    }

    public void DisconnectServer()
    {
        TASingleton<NetworkInterface>.Instance.Disconnect();
    }

    public void ReconnectServer()
    {
        TASingleton<NetworkInterface>.Instance.Restart();
    }
    
    /// <summary>
    /// This runs only in generated mode. It clears the view region so InitializeGame can rebuild
    /// it, but it downloads again only when the route has changed. Setting enrichmentPackage here
    /// means LoadPackage sees the new name even in offline mode.
    /// </summary>
    public void Reset()
    {
        if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED)
        {
            this.regionx = 0;
            this.regiony = 0;
            this.activeRegion = null;
            this.centerLocation = Vector3.zero;
            this.viewoffset = string.Empty;
            
            // Check if we still need to load the package then do not reload
            if (this.enrichmentPackage != TASingleton<GameSettings>.Instance.Route.ToString())
            {
                this.loadingTries = 0;
                this.enrichloader.Reset();
                this.loadingState = false;
                this.enrichmentPackage = TASingleton<GameSettings>.Instance.Route.ToString();
                LoadPackage();
            }
        }
    }

    public void RunAfterRestartGameScene()
    {
		Reset ();
    }
    /// <summary>
    /// Collects every loaded tile within an 11x11 block around each route point from startPointId
    /// to endPointId, both ends included. The tile must also lie within the visibility radius. The
    /// HashSet drops tiles reached from several points, so each ID appears once, in no set order.
    /// </summary>
    private IList<MapTileID> GetAllMapTilesForStage(RouteDef route, RouteStage stage)
    {
        var list = new HashSet<MapTileID>();
        for (int i = stage.startPointId; i <= stage.endPointId; i++)
        { 
            var vec = route.route[i].loc;
            TAPoint origin = MapUtils.TranslateToAbsolute(vec.x, vec.z, offsetxy);
            int tileSize = TASingleton<GameSettings>.Instance.TileSize;
            MapTileID originId = MapUtils.AbsoluteXY2TileID(origin, tileSize);
            for (int xLoop = -5; xLoop <= 5; xLoop++)
            {
                for (int yLoop = -5; yLoop <= 5; yLoop++)
                {
                    // The world position of the neighbour tile is offset from the route point by
                    // whole tile sizes. Forward (+z) goes with tile y + yLoop here.
                    Vector3 position = vec + Vector3.forward * yLoop * tileSize + Vector3.right * xLoop * tileSize;
                    // The values 15 and 1 are passed to every neighbour ID as they stand. A tile
                    // is kept only if the package holds data under exactly that ID.
                    MapTileID id = new MapTileID(originId.Tilex + xLoop, originId.Tiley + yLoop, 15, 1);
                    if (this.enrichloader.ContainsKey(id) && IsVisibleFrom(vec, position))
                    {
                        list.Add(id);
                    }                    
                }
            }
        }
        return new List<MapTileID>(list);
    }

    public IList<MapTileID> GetCurrentStageTileIDs()
    {
        return this.currentStageTileIDs;
    }

    /// <summary>
    /// Compares squared distances to avoid a square root. The limit 1,500,000 corresponds to a
    /// radius of about 1224.7 world units, and a tile exactly at that distance is excluded.
    /// </summary>
    public bool IsVisibleFrom(Vector3 carPosition, Vector3 tilePosition)
    {
        float distance2 = (tilePosition - carPosition).sqrMagnitude;
        return distance2 < 1500 * 1000;
    }



    /// <summary>
    /// The order of steps matters. LON and LAT must be stored before offsetxy is computed, and
    /// offsetxy must exist before any translation to absolute coordinates, including the stage
    /// tiles computed last.
    /// </summary>
    public void InitializeGame()
    {
        // Look up the route by RouteEnum
        RouteDef route = this.enrichloader.GetRouteDefById(TASingleton<GameSettings>.Instance.Route);
        TASingleton<GameSettings>.Instance.LON = route.Lon;
        TASingleton<GameSettings>.Instance.LAT = route.Lat;


        // Get current Site
        SiteDef theSite = FindSiteByRoute(route.Type);


        // Set optimized locationText
        string locationDisplayName = Localization.Localize(route.GetStageByLevel(TASingleton<LevelManager>.Instance.GetCurrentLevel()).startDisplayName) + ",\n" + Localization.Localize(theSite.fullLocationText);
        TASingleton<LocationManager>.Instance.initialLocation = new MapPoint(route.Lat, route.Lon, locationDisplayName);

        // Compute the Origin Offset from the current stage
        int xlon = MapUtils.LonToAbsoluteX(TASingleton<GameSettings>.Instance.LON, TASingleton<GameSettings>.Instance.TileSize, 18);
        int ylat = MapUtils.LatToAbsoluteY(TASingleton<GameSettings>.Instance.LAT, TASingleton<GameSettings>.Instance.TileSize, 18);
        // The X term subtracts Unity_X, while the Y term adds Unity_Y through "- -". The world and
        // absolute y axes therefore relate with opposite sign, and CalcMapTileLocation subtracts y
        // offsets for the same reason.
        this.offsetxy = new TAPoint(xlon - Convert.ToInt32(TASingleton<GameSettings>.Instance.Unity_X), ylat - -Convert.ToInt32(TASingleton<GameSettings>.Instance.Unity_Y), new MapPoint(TASingleton<GameSettings>.Instance.LAT, TASingleton<GameSettings>.Instance.LON));     
        this.viewoffset = this.offsetxy.ToString();

        // Calculate center of current stage
        int level = TASingleton<LevelManager>.Instance.GetCurrentLevel();
        RouteStage stage = route.GetStageByLevel(level);
        Vector3 tilePosition = route.route[stage.startPointId].loc;
        TAPoint abs = MapUtils.TranslateToAbsolute(tilePosition.x, tilePosition.z, this.offsetxy);
        this.centerRequest = MapUtils.AbsoluteXY2TileID(abs, TASingleton<GameSettings>.Instance.TileSize);
        this.viewCenterRequest = this.centerRequest.ToString();

        this.regionx = 6;
        this.regiony = 6;
        // The region spans 6 tiles on each side of the centre tile, 13x13 in all. For example,
        // centre (100, 200) gives x 94..106 and y 194..206. The arguments are passed in the order
        // left, top, bottom, right.
        this.activeRegion = new BoundMapRegion(this.centerRequest.Tilex - this.regionx, this.centerRequest.Tiley - this.regiony, this.centerRequest.Tiley + this.regiony, this.centerRequest.Tilex + this.regionx);
        
        TAPoint clientXY = MapUtils.TileID2AbsoluteXY(this.centerRequest, TASingleton<GameSettings>.Instance.TileSize);
        TAPoint unityXY = MapUtils.TranslateToClientWorld(clientXY, this.offsetxy);
        // Moves from the tile's corner to its middle: +half a tile in x and -half a tile in z.
        // Integer division happens before the cast, so a TileSize of 255 gives 127.
        this.centerLocation = new Vector3(unityXY.x + Mathf.RoundToInt((float)(TASingleton<GameSettings>.Instance.TileSize / 2)), 0f, unityXY.y - Mathf.RoundToInt((float)(TASingleton<GameSettings>.Instance.TileSize / 2)));

        if (TASingleton<GameSettings>.Instance.DumpRouteToTempFile)
        {
            DumpRouteDef(route);
        }

        // Stored for GetCurrentStageTileIDs. It stays null until this runs and is cleared again on
        // game stop, so callers must handle null.
        this.currentStageTileIDs = GetAllMapTilesForStage(route, stage);
    }

    public IList<MapTileID> GetAllMapTilesForStage(int stageId)
    {
        // Look up the route by RouteEnum
        var route = enrichloader.GetRouteDefById(TASingleton<GameSettings>.Instance.Route);
        var stage = route.GetStageByLevel(stageId);
        return GetAllMapTilesForStage(route, stage);
    }

    public byte[] GetCachedTileImage(MapTileID tileID)
    {
        return this.enrichloader.GetCachedTileImage(tileID);
    }

    public void DumpAllEnrichments()
    {
        // Each call writes a new file with a GUID in its name, so earlier dumps are kept.
        // Path.GetTempPath already ends with a separator, so the name contains a doubled slash.
        var destinationPathFileName = Path.GetTempPath() + "/enrichments_" + Guid.NewGuid().ToString() + ".txt";
        using (var fileOutStream = new StreamWriter(destinationPathFileName))
        {
            var dict = new Dictionary<string, List<int>>();
            // Stages 1 to 10 are assumed to exist. GetStageByLevel throws for a route with fewer
            // stages.
            for (int i = 1; i <= 10; i++)
            {
                IList<MapTileID> ids = TASingleton<SiteCacheManager>.Instance.GetAllMapTilesForStage(i);
                var dict2 = new Dictionary<string, int>();
                foreach (var id in ids)
                {
                    List<STileDTO.EnrichmentDTO> enrichments = TASingleton<SiteCacheManager>.Instance.GetSTileDTO(id).enrichment;
                    foreach (STileDTO.EnrichmentDTO enrichmentDTO in enrichments)
                    {
                        int count;
                        if (dict2.TryGetValue(enrichmentDTO.type, out count))
                        {
                            dict2[enrichmentDTO.type] = count + 1;
                        }
                        else
                        {
                            dict2.Add(enrichmentDTO.type, 1);
                        }
                    }
                }
                // Merges the per-stage counts into one list per enrichment type. Stages that have
                // none of a type add nothing, so list positions do not always line up with stage
                // numbers.
                foreach (KeyValuePair<string, int> keyValuePair in dict2)
                {
                    List<int> list;
                    if (dict.TryGetValue(keyValuePair.Key, out list))
                    {
                        dict[keyValuePair.Key].Add(keyValuePair.Value);
                    }
                    else
                    {
                        list = new List<int>();
                        list.Add(keyValuePair.Value);
                        dict.Add(keyValuePair.Key, list);
                    }
                }
            }
            foreach (KeyValuePair<string, List<int>> keyValuePair2 in dict)
            {
                var list = keyValuePair2.Key + "  -->";
                foreach (int num in keyValuePair2.Value)
                {
                    list = list + "  " + num;
                }
                fileOutStream.WriteLine(list);

            }
        }
    }

    private void DumpRouteDef(RouteDef routeDef)
    {
        string destinationPathFileName = Path.GetTempPath() + "/" + routeDef.Name + "_" + Guid.NewGuid().ToString() + ".txt";
        using (StreamWriter fileOutStream = new StreamWriter(destinationPathFileName))
        {
            // Let's dump the list of points
            fileOutStream.WriteLine("########### POINTS ###########");
            foreach (NavLoc point in routeDef.route)
            {
                // Each point is converted with the current offsetxy. That value is set earlier in
                // InitializeGame, before this dump is called.
                TAPoint abs = MapUtils.TranslateToAbsolute(point.loc.x, point.loc.z, this.offsetxy);
                double lat = MapUtils.AbsoluteYToLat(abs.y, TASingleton<GameSettings>.Instance.TileSize, TASingleton<GameSettings>.Instance.ZoomLevel);
                double lon = MapUtils.AbsoluteXToLon(abs.x, TASingleton<GameSettings>.Instance.TileSize, TASingleton<GameSettings>.Instance.ZoomLevel);
                fileOutStream.WriteLine(point.id + " --> " + lat + "," + lon + " (" + point.loc.x + "," + point.loc.z + ")");
            }

            fileOutStream.WriteLine("########### STAGES ###########");
            foreach (RouteStage stage in routeDef.stages)
            {
                fileOutStream.WriteLine("# " + stage.stageId + " (" + stage.targetDisplayName + "): " + stage.startPointId + " --> " + stage.endPointId);
            }
        }
    }
    
    /**
     * Retrieves the STileDTO object for a given MapTileID. 
     */
    public STileDTO GetSTileDTO(MapTileID tileID)
    {
        // Query the response in our cache
        return this.enrichloader.GetSTileDTO(tileID);
    }

    public bool ContainsSTileDTO(MapTileID tileID)
    {
        return this.enrichloader.ContainsKey(tileID);
    }

    protected void LoadSites()
    {
        // generateds sites :-)
        this.sites = new List<SiteDef>();
        this.sites.Add(new SiteDef(7, 20, RouteEnum.NewYorkR1, "sites_ny", "sites_ny_long"));
    }

    public List<SiteDef> GetAllSites()
    {
        return this.sites;
    }

    public SiteDef FindSiteByID(string siteID)
    {
        return this.sites.Find(delegate(SiteDef siteDef) { return siteDef.siteID == siteID; });
    }

    public SiteDef FindSiteByRoute(RouteEnum route)
    {
        return this.sites.Find(delegate(SiteDef siteDef) { return siteDef.route == route; });
    }
    public int GetCacheSizeLoaded()
    {
        return this.enrichloader.loadedFiles;
    }

    public GameObject GetSiteModelPrefab(string siteID)
    {
        GameObject siteModel = null;
        string siteModelName = siteID + "Model";
        // Returns the first prefab named "<siteID>Model", or null if none matches or siteModels is
        // empty.
        foreach (GameObject siteObject in this.siteModels)
        {
            if (siteObject.name == siteModelName)
            {
                siteModel = siteObject;
                break;
            }
        }
        return siteModel;
    }

    public Vector3 TranslateAbsoluteToClientWorld(float x, float y, float z)
    {
        // The y value is ignored. World z becomes absolute y, and both are rounded to the nearest
        // int by Convert.ToInt32.
        TAPoint absolute = new TAPoint(Convert.ToInt32(x), Convert.ToInt32(z));
        TAPoint ifcPoint = MapUtils.TranslateToClientWorld(absolute, this.offsetxy);
        return new Vector3((float)ifcPoint.x, 0f, (float)ifcPoint.y);
    }

    /*
     * Return the location of the tile relative to the center tile.
     */
    public Vector3 CalcMapTileLocation(int tilex, int tiley)
    {
        var originX = centerLocation.x;
        var originY = centerLocation.z;
        var offsetX = (tilex - centerRequest.Tilex) * TASingleton<GameSettings>.Instance.TileSize;
        var offsetY = (tiley - centerRequest.Tiley) * TASingleton<GameSettings>.Instance.TileSize;
        var positionX = originX + offsetX;
        var positionY = originY - offsetY;
        return new Vector3(positionX, 0, positionY);
    }

    public MapTileID CalcMapTileIDForPosition(float x, float z)
    {
        TAPoint absolute = MapUtils.TranslateToAbsolute(x, z, this.offsetxy);
        int tileSize = TASingleton<GameSettings>.Instance.TileSize;
        return MapUtils.AbsoluteXY2TileID(absolute, tileSize);
    }

    public RouteConnectionMap GenerateRoadmapPoints(MapTileID tileID)
    {
        return GenerateRoadmapPoints(tileID, this.offsetxy);
    }

    private RouteConnectionMap GenerateRoadmapPoints(MapTileID id, TAPoint offset)
    {
        return this.enrichloader.GetRoadmapById(id, offset);
    }


    public bool IsSiteAvailable(string siteID)
    {
        return FindSiteByID(siteID) != null;
    }

    /// <summary>
    /// Finds route by id.
    /// </summary>
    /// <returns>The by id.</returns>
    /// <param name="id">Identifier.</param>
    public RouteDef GetRouteDefById(RouteEnum id)
    {
        return enrichloader.GetRouteDefById (id);
    }

    /// <summary>
    /// Determines if there is external storage available.
    /// </summary>
    /// <returns><c>true</c>, if access storage was gotten, <c>false</c> otherwise.</returns>
    public bool GetAccessStorage()
    {
        return enrichloader.direxists;
    }

    /// <summary>
    /// Gets the access storage dir.
    /// </summary>
    /// <returns>The access storage dir.</returns>
    public string GetAccessStorageDir()
    {
        return enrichloader.storagepath;
    }

    /// <summary>
    /// Gets the debug messages.
    /// </summary>
    /// <returns>The debug messages.</returns>
    public string GetDebugMessages()
    {
        return enrichloader.debugLogger;
    }

    /// <summary>
    /// Checks cache for key enrich tile
    /// </summary>
    /// <returns><c>true</c>, if key was contained, <c>false</c> otherwise.</returns>
    public bool ContainsKey(MapTileID id)
    {
        return enrichloader.ContainsKey(id);
    }
    
    /// <summary>
    /// Checks cache for key roadmap ie route
    /// </summary>
    /// <returns><c>true</c>, if key was contained, <c>false</c> otherwise.</returns>
    public bool ContainsKey(RouteEnum id)
    {
        return enrichloader.ContainsKey(id);
    }
    
    void OnApplicationQuit()
    {
        this.enrichloader.Quit();
    }


    private void On_GameStop()
    {
        this.currentStageTileIDs = null;
    }

    /// <summary>
    /// The handler is attached while the component is enabled. OnDestroy removes it again, and
    /// removing a handler that is not attached has no effect.
    /// </summary>
    void OnEnable()
    {
        GameManager.On_GameStop += On_GameStop;
    }

    void OnDisable()
    {
        GameManager.On_GameStop -= On_GameStop;
    }

    void OnDestroy()
    {
        GameManager.On_GameStop -= On_GameStop;
    }
}
