/*
 * Pushes its Rigidbody toward the waypoint last passed to MoveTowards. The push starts at full
 * MoveForce and shrinks by 10% each physics step until the next waypoint resets it.
 */
using UnityEngine;

public class GenericPhysicsAI : WaypointAI
{
    float modifier = 0;

    Vector3 dir;

    public float MoveForce = 100;

    void FixedUpdate()
    {
        Rigidbody rgbd = GetComponent<Rigidbody>();

        rgbd.AddForce(dir * MoveForce * modifier * Time.deltaTime);
        modifier *= 0.9f;
    }

    public override void MoveTowards(Waypoint point)
    {
        dir = (point.transform.position - transform.position).normalized;
        modifier = 1;
    }
}
