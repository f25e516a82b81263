using UnityEngine;

/// <summary>
/// Marks an object that GravityItem can name as its current source of gravity; it has no
/// behaviour of its own.
/// </summary>
public class GravitySource : MonoBehaviour
{
}
