/*
 * Indexes two inspector arrays of prefabs by object name and deactivates each entry, so copies
 * made from them start inactive. GetPrefab and GetRoadPrefab look names up and return null when a
 * name is absent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PrefabStore : Singleton<PrefabStore>
{
    public GameObject[] Prefabs;
    public GameObject[] RoadPrefabs;

    Dictionary<string, GameObject> prefabLookup = new Dictionary<string, GameObject>();
    Dictionary<string, GameObject> roadLookup = new Dictionary<string, GameObject>();

    public static Action PrefabsLoaded;

    void Awake()
    {
        for ( int i = 0; Prefabs != null && i < Prefabs.Length; i++ )
        {
            // Dictionary.Add throws on a repeated name, so names must be unique within each array.
            // A null array is skipped by the loop condition.
            prefabLookup.Add(Prefabs[i].name, Prefabs[i]);
            Prefabs[i].SetActive(false);
        }

        for ( int i = 0; RoadPrefabs != null && i < RoadPrefabs.Length; i++ )
        {
            roadLookup.Add(RoadPrefabs[i].name, RoadPrefabs[i]);
            RoadPrefabs[i].SetActive(false);
        }
    }

    void Start()
    {
        // Raised from Start, after this object's Awake has filled both lookups.
        if ( PrefabsLoaded != null ) PrefabsLoaded();
    }

    public GameObject GetPrefab(string name)
    {
        GameObject go = null;

        prefabLookup.TryGetValue(name, out go);

        return go;
    }

    public GameObject GetRoadPrefab(string name)
    {
        GameObject go = null;

        roadLookup.TryGetValue(name, out go);

        return go;
    }
}
