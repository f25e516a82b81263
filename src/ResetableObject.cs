/*
 * Remembers the world pose an object had in Start and puts it back on demand, zeroing linear and
 * angular velocity when a Rigidbody is attached. ResetAll does this for every active instance
 * found in the scene.
 */
using UnityEngine;

public class ResetableObject : MonoBehaviour
{
    Vector3 startPos;
    Quaternion startRot;

    void Start()
    {
        startPos = transform.position;
        startRot = transform.rotation;
    }

    public void ResetObject()
    {
        transform.position = startPos;
        transform.rotation = startRot;

        Rigidbody rb = GetComponent<Rigidbody>();
        if ( rb != null )
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
    }

    public static void ResetAll()
    {
        ResetableObject[] resets = FindObjectsOfType<ResetableObject>();

        for ( int i = 0; i < resets.Length; i++ )
        {
            resets[i].ResetObject();
        }
    }
}
