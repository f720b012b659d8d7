/*
 * Describes which prefabs to pool and how. Each PrefabLoadDefinition holds a prefab name, a parent
 * name, a pool size and optional GameObject and atlas references. IPoolManagerConfig gathers these
 * definitions, in the order added, into an untyped ArrayList through addConfiguration, where code
 * that builds the pools can read them.
 */
using UnityEngine;
using System;
using System.Collections;

public class PrefabLoadDefinition {
    public string prefabname,parent;
    public int size;
    public int minimalSize;
    public GameObject go,parentgo;
    public String atlasid;
    public bool managed;
    public bool regenerateAtRestart;

    public static int ADD_POOL_SIZE_SMALL = 1;
    public static int ADD_POOL_SIZE_MED = 5;
    public static int ADD_POOL_SIZE_LARGE = 10;
    public static int START_UP_POOL_SIZE = 5;

    public PrefabLoadDefinition(String _prefabname,int _size, String _parent, bool _regenerateAtRestart=false, bool _managed=true, GameObject _go=null, GameObject _parentgo=null, String _atlasid=null)
    {
        parent = _parent;
        prefabname = _prefabname;
        // size is the request capped at DebugManager.maxPoolSize and then passed to GetPoolSize
        // for this prefab. For example, a request of 20 with a max of 10 hands 10 to GetPoolSize.
        // minimalSize keeps the uncapped request.
        size = TASingleton<DebugManager>.Instance.GetPoolSize(_prefabname,Mathf.Min(_size, TASingleton<DebugManager>.Instance.maxPoolSize));
        minimalSize = _size;
        go = _go;
        parentgo = _parentgo;
        atlasid = _atlasid;
        managed = _managed;
        regenerateAtRestart = _regenerateAtRestart;
    }
}

public class IPoolManagerConfig
{
    public ArrayList PrefabLoadDefinitionList = new ArrayList();

    public IPoolManagerConfig()
    {
    }
    
    public void addConfiguration(PrefabLoadDefinition def)
    {
        PrefabLoadDefinitionList.Add(def);
    }
}
