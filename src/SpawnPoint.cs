using UnityEngine;

/// <summary>
/// A place where a rider's bike selector and bike appear; a player holds it while using it.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    public bool Claimed { get; set; }
}
