using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps at most a set number of objects under one name: past the limit the oldest are destroyed.
/// </summary>
public class LimitInstances : MonoBehaviour
{
    public string Name;

    private static Dictionary<string, int> limits = new Dictionary<string, int>();
    private static Dictionary<string, List<LimitInstances>> instances = new Dictionary<string, List<LimitInstances>>();

    public static void SetInstanceLimit(string name, int limit)
    {
        limits[name] = limit;
        Enforce(name);
    }

    /// <summary>
    /// Registers in Start, since Name is set after the component is added.
    /// </summary>
    void Start()
    {
        if (!instances.ContainsKey(Name))
        {
            instances[Name] = new List<LimitInstances>();
        }
        instances[Name].Add(this);
        Enforce(Name);
    }

    void OnDestroy()
    {
        if (Name != null && instances.ContainsKey(Name))
        {
            instances[Name].Remove(this);
        }
    }

    private static void Enforce(string name)
    {
        List<LimitInstances> list;
        int limit;
        if (!instances.TryGetValue(name, out list) || !limits.TryGetValue(name, out limit))
        {
            return;
        }

        list.RemoveAll(instance => instance == null);
        while (list.Count > limit)
        {
            Destroy(list[0].gameObject);
            list.RemoveAt(0);
        }
    }
}
