using UnityEngine;

/// <summary>
/// Marks an object placed in the level editor and remembers which prefab list and index it was
/// made from, so the level can be saved and loaded again.
/// </summary>
public class EditorObject : MonoBehaviour
{
    public bool SnapToGrid;
    public GameObject[] ParentPrefabList;
    public int PrefabListIndex;
}
