/*
 * Pools pre-instantiated GameObjects by prefab name so that they can be handed out and taken back
 * instead of being created and destroyed. Init(config) builds a free list for each definition:
 * managed definitions get `size` parked instances, and unmanaged ones get an empty list.
 * GetGameObject takes the first free instance, grows the list when it is empty, and unparks the
 * instance at the requested position. returnGameObject appends an instance back to its list and
 * parks it. Tile-keyed lists, otherGOs and unManagedGOs track placed objects for the freeing,
 * stats, Destroy and restart paths. Init must run before any request, because prefabDef and
 * GOPools are only filled there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseObjectPoolManager : IObjectPoolManager
{
    /// <summary>
    /// Origin that GetWorldLocationTile snaps positions to. The constructor and restart both set it
    /// to the same starting value.
    /// </summary>
    private GameObjectLocation minregion;
    private GameObjectLocation maxregion;
    /// <summary>
    /// Maps a prefab name to a LinkedList of free, parked instances. An instance is removed from
    /// the list while it is handed out and is appended again by returnGameObject.
    /// </summary>
    private System.Collections.Hashtable GOPools = new System.Collections.Hashtable();
    /// <summary>
    /// Maps a prefab name to its PrefabLoadDefinition, for both managed and unmanaged entries. Its
    /// key set decides which names GetGameObjectFromPool will serve at all.
    /// </summary>
    private System.Collections.Hashtable prefabDef = new System.Collections.Hashtable();
    /// <summary>
    /// Placed objects tracked outside the tile view. FreeSpaceOB and returnAllGOs return these
    /// objects to their pools and drop their entries.
    /// </summary>
    private System.Collections.ArrayList otherGOs = new System.Collections.ArrayList();
    /// <summary>
    /// Instances created by LoadUnmanagedPrefab. They are never returned to a pool; only Destroy
    /// and restart touch this list.
    /// </summary>
    private System.Collections.ArrayList unManagedGOs = new System.Collections.ArrayList();
    /// <summary>
    /// Maps a GameObjectLocation to an ArrayList of the objects on that tile. Lookups build a fresh
    /// GameObjectLocation each time, so they depend on that type's Equals and GetHashCode.
    /// </summary>
    private System.Collections.Hashtable UnityTileView = new System.Collections.Hashtable();
    /// <summary>
    /// Sum of the configured sizes of managed pools, added up in Init(config).
    /// </summary>
    private int totalpoolsize = 0;
    /// <summary>
    /// Written only by PostStats; these values are a snapshot from its last call.
    /// </summary>
    public int freePoolGOs = 0;
    public int alocPoolGOs = 0;
    public int nearEmptyPools = 0;
    /// <summary>
    /// generateID pre-increments this value, so the first id handed out is 2.
    /// </summary>
    private long genid = 1;

    /// <summary>
    /// Set while a FreeSpaceMT coroutine is running, so that a second coroutine waits for it to
    /// finish.
    /// </summary>
    private bool busy = false;
    /// <summary>
    /// Collects text describing pool requests that could not be served.
    /// </summary>
    System.Text.StringBuilder messages = new System.Text.StringBuilder();
    /// <summary>
    /// Maps a prefab name to the number of instances CreatePool actually made. DebugPoolState
    /// lowers an entry to the current free count when the free count has dropped below it.
    /// </summary>
    private System.Collections.Hashtable minimalpool = new System.Collections.Hashtable();
    private Dictionary<string, int> missingPoolElements = new Dictionary<string, int>();

    /// <summary>
    /// Raised by unpark with the Poolable of each spawned object, before its tile id and position
    /// are set. The event is static, so it is shared across every manager instance.
    /// </summary>
    public delegate void OnObjectSpawned(Poolable itemType);
    public static event OnObjectSpawned On_ObjectSpawned;

    public BaseObjectPoolManager()
	    {
		    minregion = new GameObjectLocation(1000000, 1000000);
		    maxregion = new GameObjectLocation(-600000, -600000);
	    }
	
	    public void Init()
	    {
	    }
	
	/// <summary>
	/// For each definition under the given parent, tops the free list up to minimalSize. For
	/// example, with minimalSize 10 and 4 free, it asks for 6 more. A name starting with "Lndmrk"
	/// still grows by only one instance per call, because of how CheckAddMoreSpace works.
	/// </summary>
	public void EnsureMinimalCapacityForParent(string parent)
	{
		foreach(PrefabLoadDefinition pfld in prefabDef.Values)
		{
			LinkedList<GameObject> gameObjectList = (LinkedList<GameObject>)GOPools[pfld.prefabname];
			int minimalSize = pfld.minimalSize;
			if(pfld.parent == parent && gameObjectList.Count < minimalSize)
			{
				CheckAddMoreSpace(pfld.prefabname, minimalSize - gameObjectList.Count);
			}
		}
	}
	
    /// <summary>
    /// Definitions are added with Hashtable.Add, so a prefab name that appears twice in the config
    /// throws ArgumentException.
    /// </summary>
    public void Init(IPoolManagerConfig config)
    {
        long time1 = GetTimestamp();

        Init();
        foreach (PrefabLoadDefinition pfld in config.PrefabLoadDefinitionList)
        {
            if (pfld.managed)
            {
                // Managed pools are filled right away. Unmanaged entries get only a definition and
                // an empty list, and AddPoolSpace fills them on demand.
                CreatePool(pfld.prefabname, pfld.size, pfld.minimalSize, pfld.parent, pfld.regenerateAtRestart);
                totalpoolsize += pfld.size;
            }
            else
            {
                prefabDef.Add(pfld.prefabname, pfld);
                GOPools.Add(pfld.prefabname, new LinkedList<GameObject>());
            }
        }

        long time2 = GetTimestamp();
        // Ticks are 100 ns each, so dividing by 10000 gives milliseconds.
        long total = (time2 - time1) / 10000;
    }
    /// <summary>
    /// Loads the prefab from Resources only when size &gt; 0. Otherwise the definition's go stays
    /// null and AddPoolSpace loads it later. Each instance is created at the pooling position under
    /// `parent`, given an id, parked and appended to the list. Null results from
    /// Utility.NewInstance are skipped, so minimalpool records the count actually created, which
    /// can be less than size.
    /// </summary>
    private LinkedList<GameObject> CreatePool(string prefabname, int size, int minimalSize, string parent, bool regen)
    {
        GameObject go = size > 0 ? (GameObject)Resources.Load(prefabname) : null;
        PrefabLoadDefinition pf = new PrefabLoadDefinition(prefabname, size, parent, regen, true, go, null, null);
        pf.minimalSize = minimalSize;

        prefabDef.Add(prefabname, pf);
        GameObject temp;


        LinkedList<GameObject> rs = new LinkedList<GameObject>();
        GOPools.Add(prefabname, rs);
        for (int i = 0; i < size; i++)
        {
            temp = Utility.NewInstance(go, GameWorldController.PYS_LOC_FOR_POOLING, parent);
            if (temp != null)
            {
                long id = generateID();
                if (temp.GetComponent<Poolable>() != null)
                    temp.GetComponent<Poolable>().Initialize(prefabname, id);
                park(temp);
                rs.AddLast(temp);
            }
        }

        minimalpool.Add(prefabname, rs.Count);

        return rs;
    }

    /// <summary>
    /// The tile location uses the given coordinates only when both are nonzero. For example, (5,0)
    /// becomes (0,0). A "MapTile" request is refused by GetGameObjectFromPool when UnityTileView
    /// already holds that location; other prefabs ignore the tile view.
    /// </summary>
    public GameObject GetGameObject(string _prefabname, Vector3 loc, float surfaceAngle, ObjectAttributes attributes, int globalTileX = 0, int globalTileY = 0)
    {
        LinkedList<GameObject> temp = null;
        GameObject output = null;

        GameObjectLocation GOLocation = null;
  		
        if (globalTileX != 0 && globalTileY != 0)
        {
            GOLocation = new GameObjectLocation(globalTileX, globalTileY);
        }
        else
        {
            GOLocation = new GameObjectLocation(0, 0);
        }

        if (_prefabname == "MapTile")
        {
            output = GetGameObjectFromPool(_prefabname, GOLocation, true, loc, surfaceAngle, attributes, globalTileX, globalTileY);
        }
        else
        {
            output = GetGameObjectFromPool(_prefabname, GOLocation, false, loc, surfaceAngle, attributes, globalTileX, globalTileY);
        }


        return output;
    }

    /// <summary>
    /// Returns null in any of these cases: the name has no definition, a map tile already exists at
    /// goLocation, or the request throws. A thrown exception is caught and recorded in messages.
    /// When the free list is empty, it grows the list through CheckAddMoreSpace before extracting.
    /// </summary>
    protected GameObject GetGameObjectFromPool(string prefabname, GameObjectLocation goLocation, bool mapTileInd, Vector3 loc, float surfaceAngle, ObjectAttributes attributes, int globalTileX, int globalTileY)
    {
        GameObject output = null;
        LinkedList<GameObject> temp = null;

        if (prefabDef.ContainsKey(prefabname))
        {
            if (!UnityTileView.ContainsKey(goLocation) || !mapTileInd)
            {
                temp = (LinkedList<GameObject>)GOPools[prefabname];
                if (temp != null)
                {
                    try
                    {
                        if (temp.First != null)
                        {
                            output = ExtractGOFromPool(temp, loc, surfaceAngle, attributes, globalTileX, globalTileY);
                        }
                        else
                        {
                            if (CheckAddMoreSpace(prefabname))
                            {
                                output = ExtractGOFromPool(temp, loc, surfaceAngle, attributes, globalTileX, globalTileY);
                            }
                            else
                            {
                                messages.Append("BaseObjectPoolManager:GetGameObject() pool:" + prefabname + " has run out of space, element isnt spawned").AppendLine();
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        messages.Append("BaseObjectPoolManager:GetGameObject() pool has empty need to spawn on the fly , prefab name=" + prefabname).AppendLine("#");
                    }
                }
            }
        }
        return output;
    }

    protected void AddGameObjectToManagementView(GameObject output, bool mapTileInd, Vector3 loc, GameObjectLocation goLocation)
    {
        ArrayList temp = null;
    }

    /// <summary>
    /// Unparks the first free instance at loc and then unlinks it from the list. pool.First must be
    /// non-null; otherwise the Value access throws, and the catch in GetGameObjectFromPool records
    /// that in messages.
    /// </summary>
    private GameObject ExtractGOFromPool(LinkedList<GameObject> pool, Vector3 loc, float surfaceAngle, ObjectAttributes attributes, int globalX = 0, int globalY = 0)
    {
        GameObject output = pool.First.Value;
        unpark(output, loc, surfaceAngle, attributes, globalX, globalY);
        pool.RemoveFirst();
        return output;
    }

    /// <summary>
    /// Names starting with "Lndmrk" grow by one instance. Other names grow by additionalSpace when
    /// it is positive, or by ADD_POOL_SIZE_LARGE otherwise. Returns true once the growth request
    /// has been made, whether or not any instance was created.
    /// </summary>
    protected bool CheckAddMoreSpace(string _prefabname, int additionalSpace = -1)
    {
        if (_prefabname.StartsWith("Lndmrk"))
            AddPoolSpace(_prefabname, 1);
        else
        {
            AddPoolSpace(_prefabname, additionalSpace > 0 ? additionalSpace : PrefabLoadDefinition.ADD_POOL_SIZE_LARGE);
        }
        return true;
    }

    /// <summary>
    /// Destroys free pooled objects, tile-view objects, otherGOs and unManagedGOs. The collections
    /// are not emptied, so they keep references to the destroyed objects.
    /// </summary>
    public void Destroy()
    {
        foreach (LinkedList<GameObject> pool in GOPools.Values)
        {
            foreach (GameObject go in pool)
            {
                GameObject.Destroy(go);
            }
        }
        foreach (GameObjectLocation goLocation in UnityTileView.Keys)
        {
            if (UnityTileView[goLocation] != null)
            {
                ArrayList output = (ArrayList)UnityTileView[goLocation];

                foreach (GameObject go in output)
                {
                    GameObject.Destroy(go);
                }
            }
        }

        foreach (GameObject go in otherGOs)
        {
            GameObject.Destroy(go);
        }

        foreach (GameObject go in unManagedGOs)
        {
            GameObject.Destroy(go);
        }

    }

    /// <summary>
    /// Uses the definition's parent and its cached prefab. When the cache is null, the prefab is
    /// loaded from Resources and stored back. This happens for pools created with size 0 and for
    /// pools regenerated by specialInstructions. New instances follow the same id, park and append
    /// steps as CreatePool.
    /// </summary>
    public void AddPoolSpace(string prefabname, int size)
    {
        LinkedList<GameObject> temp = (LinkedList<GameObject>)GOPools[prefabname];
        string parent = ((PrefabLoadDefinition)prefabDef[prefabname]).parent;
        GameObject go = ((PrefabLoadDefinition)prefabDef[prefabname]).go;
        if (go == null)
        {
            go = (GameObject)Resources.Load(prefabname);
            ((PrefabLoadDefinition)prefabDef[prefabname]).go = go;
        }

        GameObject temp2;
        for (int i = 0; i < size; i++)
        {
            temp2 = Utility.NewInstance(go, GameWorldController.PYS_LOC_FOR_POOLING, parent);
            if (temp2 != null)
            {
                long id = generateID();
                if (temp2.GetComponent<Poolable>() != null)
                    temp2.GetComponent<Poolable>().Initialize(prefabname, id);
                park(temp2);
                temp.AddLast(temp2);
            }
        }

    }

    /// <summary>
    /// Rebuilds minimalpool as a low-water mark: each entry becomes the smaller of its stored value
    /// and the current free count. For example, stored 20 with 12 free becomes 12.
    /// </summary>
    private void DebugPoolState()
    {
        Hashtable temp = new Hashtable();
        int mpoolsize;
        foreach (string name in minimalpool.Keys)
        {
            mpoolsize = (int)minimalpool[name];

            if (((LinkedList<GameObject>)GOPools[name]).Count < mpoolsize)
            {
                temp.Add(name, ((LinkedList<GameObject>)GOPools[name]).Count);
            }
            else
            {
                temp.Add(name, mpoolsize);
            }
        }

        minimalpool = temp;
    }

    /// <summary>
    /// Free space is the sum of free-list lengths, and a list with fewer than 3 free instances
    /// counts as near empty. Allocated space is the total size of the tile-view lists. The public
    /// fields are updated, and the same three values are returned under their field names.
    /// </summary>
    public Hashtable PostStats()
    {
        int allocedSpace = 0;
        int freeSpace = 0;
        int nearEmptyPool = 0;

        int dif;

        foreach (string name in GOPools.Keys)
        {
            dif = ((LinkedList<GameObject>)GOPools[name]).Count;
            if (dif < 3)
                nearEmptyPool++;

            freeSpace += dif;
        }

        foreach (GameObjectLocation goLocation in UnityTileView.Keys)
        {
            if (UnityTileView[goLocation] != null)
                allocedSpace += ((ArrayList)UnityTileView[goLocation]).Count;
        }

        freePoolGOs = freeSpace;
        alocPoolGOs = allocedSpace;
        nearEmptyPools = nearEmptyPool;

        Hashtable output = new Hashtable();
        output.Add("freePoolGOs", freePoolGOs);
        output.Add("alocPoolGOs", alocPoolGOs);
        output.Add("nearEmptyPools", nearEmptyPools);

        return output;
    }


    public void GetMinimalState()
    {
        int i = 0;
        foreach (string key in missingPoolElements.Keys)
        {
        }

    }

    public void GetCurrentState()
    {
        int allocedSpace = 0;
        foreach (string name in GOPools.Keys)
        {
            allocedSpace += ((LinkedList<GameObject>)GOPools[name]).Count;
        }

        int freeSpace = 0;
        int tilecount = 0;
        int goarrsize;
        foreach (GameObjectLocation goLocation in UnityTileView.Keys)
        {
            if (UnityTileView[goLocation] != null)
            {
                goarrsize = ((ArrayList)UnityTileView[goLocation]).Count;
                tilecount++;
                freeSpace += goarrsize;
            }
        }

        foreach (string name in minimalpool.Keys)
        {
        }

    }

    /// <summary>
    /// DateTime ticks are 100 ns units counted from year 1, taken here in UTC.
    /// </summary>
    public static long GetTimestamp()
    {
        return System.DateTime.UtcNow.Ticks;
    }

    /// <summary>
    /// Increments before returning, so ids are unique for the lifetime of this manager.
    /// </summary>
    private long generateID()
    {
        genid += 1;
        return genid;
    }

    /// <summary>
    /// Snaps a position down to the tile grid anchored at minregion. If TILE_SIZE were 100 with
    /// minregion.x 1,000,000, x = 1,000,250 gives 250/100 = 2 and snaps to 1,000,200. The int cast
    /// truncates toward zero, so x = 999,950 gives 0 and snaps to 1,000,000 rather than to the tile
    /// below.
    /// </summary>
    private GameObjectLocation GetWorldLocationTile(float x, float y)
    {
        GameObjectLocation position = null;
        int xTmp = (int)((x - minregion.x) / GameServerProxy.TILE_SIZE);
        int yTmp = (int)((y - minregion.y) / GameServerProxy.TILE_SIZE);
        position = new GameObjectLocation(xTmp * GameServerProxy.TILE_SIZE + minregion.x, yTmp * GameServerProxy.TILE_SIZE + minregion.y);
        return position;
    }

    /// <summary>
    /// Acts only on objects that have a Poolable and are not already in a pool. The inPool check
    /// keeps an instance from being appended twice. The target list is found through ItemType,
    /// which Initialize set to the prefab name. An unknown ItemType leaves the object untouched.
    /// Tile and other lists are not updated here; callers remove entries themselves.
    /// </summary>
    public void returnGameObject(GameObject go)
    {
        Poolable pool = go.GetComponent<Poolable>();
        if (pool != null && pool.inPool == false)
        {
            LinkedList<GameObject> targetPool = (LinkedList<GameObject>)GOPools[pool.ItemType];
            if (targetPool != null)
            {
                targetPool.AddLast(go);
                park(go);
            }

        }
    }

    /// <summary>
    /// Returns every object on the tile except one that carries MapTile. If any map tile is found,
    /// it becomes the tile's only entry; if several are present, the last one seen is kept. When no
    /// map tile is found, the location key is removed.
    /// </summary>
    public void FreeSpace(int globalTileX, int globalTileY)
    {
        int index = 0;
        GameObject mapTile = null;
        ArrayList temp;
        GameObjectLocation goLocation = new GameObjectLocation(globalTileX, globalTileY);

        temp = (ArrayList)UnityTileView[(goLocation)];
        foreach (GameObject go in temp)
        {
            if (go != null)
            {
                if (go.GetComponent<MapTile>() != null)
                {
                    mapTile = go;
                }
                else
                {
                    returnGameObject(go);
                    index++;
                }
            }
        }

        if (mapTile != null)
        {
            ArrayList tile = new ArrayList();
            tile.Add(mapTile);
            UnityTileView[goLocation] = tile;
        }
        else
        {
            UnityTileView.Remove(goLocation);
        }


    }

    /// <summary>
    /// Coroutine version of FreeSpace. It waits for any other run to clear busy, then returns one
    /// object per frame. Unlike FreeSpace, it removes the whole tile entry, map tile included.
    /// </summary>
    public IEnumerator FreeSpaceMT(int globalTileX, int globalTileY)
    {
        while (busy)
            yield return null;

        busy = true;

        GameObjectLocation tile = new GameObjectLocation(globalTileX, globalTileY);
        ArrayList releaseGOs = (ArrayList)UnityTileView[(tile)];
        if (releaseGOs != null)
        {
            foreach (GameObject go in releaseGOs)
            {
                if (go != null)
                {
                    returnGameObject(go);
                    yield return null;
                }
            }

            if (tile != null)
                UnityTileView.Remove(tile);
        }
        busy = false;
    }

    /// <summary>
    /// Toggles the objects on a tile one per frame, so large tiles spread the cost over several
    /// frames.
    /// </summary>
    public IEnumerator SetTileContentsEnabled(int globalTileX, int globalTileY, bool enabled )
    {
        GameObjectLocation tile = new GameObjectLocation( globalTileX, globalTileY );
        ArrayList gos = (ArrayList)UnityTileView[(tile)];
        if( gos != null )
        {
            foreach( GameObject go in gos )
            {
                if (go != null)
                {
                    go.SetActive(enabled);
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Returns every otherGOs object whose snapped tile lies outside a box of ±1225 world units
    /// around carlocation, and removes null entries. The indices are gathered in ascending order
    /// and then reversed, so each RemoveAt leaves the indices still pending in place. For example,
    /// [1,4] removes 4 first and then 1.
    /// </summary>
    public void FreeSpaceOB(GameObjectLocation carlocation)
    {
        ArrayList indextoremove = new ArrayList();
        GameObjectLocation minrange = GenerateMinRange(carlocation);
        GameObjectLocation maxrange = GenerateMaxRange(carlocation);
        if (otherGOs.Count > 0)
        {
            int index = 0;
            foreach (GameObject go in otherGOs)
            {
                if (go != null)
                {
                    if (validateTile(minrange, maxrange, GetWorldLocationTile((int)go.transform.position.x, (int)go.transform.position.z)) == false)
                    {
                        // IndexOf gives the first occurrence, so an object listed twice records
                        // the same index twice.
                        indextoremove.Add(otherGOs.IndexOf(go));
                        returnGameObject(go);
                    }
                }
                else
                {
                    indextoremove.Add(index);
                }
                index++;
            }
            indextoremove.Reverse();
            foreach (int i in indextoremove)
            {
                otherGOs.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Bounds are inclusive on both ends, so a tile exactly at min or max counts as inside.
    /// </summary>
    private bool validateTile(GameObjectLocation min, GameObjectLocation max, GameObjectLocation checkedTile)
    {
        if (checkedTile.x < min.x || checkedTile.y < min.y || checkedTile.x > max.x || checkedTile.y > max.y)
            return false;
        else
            return true;
    }

    private GameObjectLocation GenerateMinRange(GameObjectLocation curCarTile)
    {
        return new GameObjectLocation(curCarTile.x - 1225, curCarTile.y - 1225);
    }

    private GameObjectLocation GenerateMaxRange(GameObjectLocation curCarTile)
    {
        return new GameObjectLocation(curCarTile.x + 1225, curCarTile.y + 1225);
    }

    /// <summary>
    /// Compares the text before the first '_' with the names of unmanaged definitions. For example,
    /// "abc_2" matches a definition named "abc".
    /// </summary>
    private bool CheckUnManagedPrefab(string prefabname)
    {
        string[] name = prefabname.Split('_');
        foreach (PrefabLoadDefinition pf in prefabDef.Values)
        {
            if (pf.managed == false && name[0] != null && name[0] == pf.prefabname)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Loads the full name from Resources but takes the parent from the definition for the prefix
    /// before '_'. The instance is parked and then unparked, so its Poolable goes through the park
    /// state before it spawns at loc. It is tracked in unManagedGOs and never pooled.
    /// </summary>
    private GameObject LoadUnmanagedPrefab(string prefabname, Vector3 loc, float surfaceAngle, ObjectAttributes attributes, int tilex = 0, int tiley = 0)
    {
        GameObject go = (GameObject)Resources.Load(prefabname);
        string[] name = prefabname.Split('_');
        string parent = ((PrefabLoadDefinition)prefabDef[name[0]]).parent;
        GameObject output = Utility.NewInstance(go, loc, parent);
        park(output);
        unpark(output, loc, surfaceAngle, attributes, tilex, tiley);
        unManagedGOs.Add(output);
        return output;
    }

    /// <summary>
    /// Tile keys are gathered first and removed afterwards, because a Hashtable cannot be changed
    /// while it is being enumerated. Null entries in otherGOs are skipped and stay in the list.
    /// </summary>
    public void returnAllGOs()
    {
        ArrayList toremove = new ArrayList();

        foreach (GameObjectLocation goLocation in UnityTileView.Keys)
        {
            ArrayList res = (ArrayList)UnityTileView[goLocation];

            foreach (GameObject go in res)
            {
                if (go != null)
                {
                    returnGameObject(go);
                }
            }

            toremove.Add(goLocation);
        }

        foreach (GameObjectLocation go in toremove)
        {
            UnityTileView.Remove(go);
        }

        ArrayList otherremove = new ArrayList();
        foreach (GameObject go in otherGOs)
        {
            if (go != null)
            {
                otherremove.Add(otherGOs.IndexOf(go));
                returnGameObject(go);
            }
        }

        otherremove.Reverse();
        foreach (int i in otherremove)
        {
            otherGOs.RemoveAt(i);
        }
    }

    /// <summary>
    /// Replaces the tracking collections without returning or destroying their objects;
    /// specialInstructions handles those through their parent objects. GOPools and prefabDef
    /// survive a restart.
    /// </summary>
    public void restart()
    {
        otherGOs = new ArrayList();
        unManagedGOs = new ArrayList();
        UnityTileView = new Hashtable();

        minregion = new GameObjectLocation(1000000, 1000000);
        maxregion = new GameObjectLocation(-600000, -600000);

        missingPoolElements = new Dictionary<string, int>();

        specialInstructions();

    }

    /// <summary>
    /// For definitions with regenerateAtRestart, it drops the cached prefab, swaps in an empty free
    /// list and destroys the children of their parent. Later requests then reload and refill
    /// through AddPoolSpace. For the other definitions, unparked children of their parents are
    /// returned to the pools. Children of "OTHER" are destroyed, and unused assets are unloaded
    /// last.
    /// </summary>
    private void specialInstructions()
    {
        HashSet<string> cleancollection = new HashSet<string>();
        HashSet<string> parkcollection = new HashSet<string>();

        foreach (PrefabLoadDefinition prefab in prefabDef.Values)
        {
            if (prefab.regenerateAtRestart)
            {
                if (prefab.go != null)
                {
                    prefab.go = null;

                }
                if (cleancollection.Contains(prefab.parent) == false)
                {
                    cleancollection.Add(prefab.parent);
                }
                GOPools[prefab.prefabname] = new LinkedList<GameObject>();
            }
            else
            {
                if (parkcollection.Contains(prefab.parent) == false)
                {
                    parkcollection.Add(prefab.parent);
                }
            }
        }

        foreach (string dirname in cleancollection)
        {
            cleanGODirectory(dirname);
        }

        foreach (string dirname in parkcollection)
        {
            parkAll(dirname);
        }

        cleanGODirectory("OTHER");
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Destroys each child returned by Children() under the object found by name, and does nothing
    /// when no such object exists.
    /// </summary>
    private void cleanGODirectory(string dirname)
    {
        GameObject shouldbeclean = GameObject.Find(dirname);
        if (shouldbeclean != null)
        {
            Transform[] children = shouldbeclean.transform.Children();
            foreach (Transform child in children)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns each child that is not already parked. returnGameObject ignores children without a
    /// Poolable.
    /// </summary>
    private void parkAll(string dirname)
    {
        GameObject shouldbeclean = GameObject.Find(dirname);
        if (shouldbeclean != null)
        {
            Transform[] children = shouldbeclean.transform.Children();
            foreach (Transform child in children)
            {
                if (IsParked(child.gameObject) == false)
                {
                    returnGameObject(child.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first non-null object on the tile that has a MapTile component, or null when the
    /// tile is unknown or holds no map tile.
    /// </summary>
    public GameObject GetMapTile(int globalTileX, int globalTileY)
    {
        GameObjectLocation goLocation = new GameObjectLocation(globalTileX, globalTileY);
        ArrayList tilecontents = (ArrayList)UnityTileView[goLocation];
        if (tilecontents != null)
        {
            foreach (GameObject go in tilecontents)
            {
                if (go != null)
                {
                    MapTile Tilescript = go.GetComponent<MapTile>();
                    if (Tilescript != null)
                        return go;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Counts tile locations, including tiles whose only entry is a map tile kept by FreeSpace.
    /// </summary>
    public int GetAllocatedMapTiles()
    {
        return UnityTileView.Keys.Count;
    }

    public int GetAllocatedGameObjects()
    {
        int count = 0;
        foreach (ArrayList tilepart in UnityTileView.Values)
        {
            count += tilepart.Count;
        }
        return count;
    }

    /// <summary>
    /// The spawn event fires before the tile id, position and attributes are applied, so
    /// subscribers see the object before it is placed. Objects without a Poolable are left as they
    /// are.
    /// </summary>
    private static void unpark(GameObject go, Vector3 loc, float surfaceAngle, ObjectAttributes attributes, int globalX = 0, int globalY = 0)
    {
        Poolable pool = go.GetComponent<Poolable>();
        if (pool != null)
        {
            On_ObjectSpawned(pool);
            pool.tileID = new MapTileID(globalX, globalY, 15, 1);
            pool.UnPark(loc, surfaceAngle);
            if (TASingleton<DebugManager>.Instance.enableNameFormatting)
            {
                // visualID is set only while the debug name formatting flag is on.
                pool.visualID = pool.tileID.ToString();
            }
            pool.Attributes = attributes;
        }
    }

    private static void park(GameObject go)
    {
        Poolable pool = go.GetComponent<Poolable>();
        if (pool != null)
        {
            pool.Park();
        }
    }

    private static bool IsParked(GameObject go)
    {
        Poolable pool = go.GetComponent<Poolable>();
        return pool != null && pool.inPool;
    }

    /// <summary>
    /// Only free instances are visited, and each one is expected to carry a Poolable.
    /// </summary>
    public void PrepareObjectsForStage()
    {
        foreach (var pool in GOPools.Values)
        {
            foreach (GameObject go in ((LinkedList<GameObject>)pool))
            {
                go.GetComponent<Poolable>().PrepareForStage();
            }
        }
    }

    /// <summary>
    /// Same traversal as PrepareObjectsForStage, covering free instances only.
    /// </summary>
    public void MarkObjectsNotPreparedForStage()
    {
        foreach (var pool in GOPools.Values)
        {
            foreach (GameObject go in ((LinkedList<GameObject>)pool))
            {
                go.GetComponent<Poolable>().MarkNotPrepared();
            }
        }
    }

    /// <summary>
    /// An empty poolToProces processes every pool. Otherwise only the pool with that name is
    /// processed.
    /// </summary>
    public IEnumerator LoadPooledObjectsToVRAM(string poolToProces = "")
    {
        // position objects in the center of view before enabling them to make sure they are in the camera for rendering
        Vector3 renderPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (Camera.main.nearClipPlane + Camera.main.farClipPlane) / 2));

        // need loop pool by pool as need to enable and disable each to ensure ALL OBJECTS ARE RENDERED
        foreach (string poolName in GOPools.Keys)
        {
            // Only the first free instance of each pool is shown, so each selected non-empty pool
            // costs one frame.
            LinkedList<GameObject> pool = (LinkedList<GameObject>)GOPools[poolName];

            bool processPool = (poolToProces == string.Empty || poolName == poolToProces);

            if (pool.Count > 0 && processPool)
            {
                // set active 
                bool activeInPool = pool.First.Value.activeSelf;
                if (!activeInPool)
                {
                    pool.First.Value.SetActive(true);
                }

                // move to render pos
                pool.First.Value.transform.position = renderPos;

                //wait - allowing for the objct to be rendered
                yield return 0;

                // set back to orginal
                pool.First.Value.SetActive(activeInPool);
                // The instance goes back to the origin, not to its previous position.
                pool.First.Value.transform.position = Vector3.zero;

            }
        }

        // handle landmark objects - not in object pool
        Transform pfParent = GameObject.Find("PrefabsParent").transform;
        // Landmark children are each shown for one frame and then moved back to the positions they
        // had before.
        if (pfParent != null)
        {
            GameObject lmFolder = null;
            for (int i = 0; i < pfParent.childCount; i++)
            {
                if (pfParent.GetChild(i).gameObject.name == "LANDMARKS")
                {
                    lmFolder = pfParent.GetChild(i).gameObject;
                    break;
                }
            }

            if (lmFolder != null)
            {
                foreach (GameObject go in lmFolder.Children())
                {
                    // keep track of orginal pos
                    Vector3 orgPos = go.transform.position;

                    // move to render pos
                    go.transform.position = renderPos;

                    // wait
                    yield return 0;

                    // set back to orginal
                    go.transform.position = orgPos;
                }
            }
        }
    }
}
