/*
 * Holds per-object gravity data in public fields and has no methods of its own.
 */
using UnityEngine;

public class GravityItem : MonoBehaviour {

	public int ActiveFieldCount = 0;
    public Vector3 Up = Vector3.up;
    public GravitySource CurrentGravitySource = null;
    public float CurrentDistance = Mathf.Infinity;
    public float Multiplier = 1;
}
