using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's spawn points: the SpawnPoint children of this object, in child order.
/// </summary>
public class SpawnPoints : Singleton<SpawnPoints>
{
    public SpawnPoint[] Points { get; private set; }

    void Awake()
    {
        List<SpawnPoint> points = new List<SpawnPoint>();
        for (int i = 0; i < transform.childCount; i++)
        {
            SpawnPoint point = transform.GetChild(i).GetComponent<SpawnPoint>();
            if (point != null)
            {
                points.Add(point);
            }
        }
        Points = points.ToArray();
    }
}
