/*
 * Pushes a penguin toward its current waypoint, along the direction fixed when MoveTowards was
 * called.
 */
using System;
using UnityEngine;

public class PenguinAI : WaypointAI
{
    public float MoveForce = 100f;

    private Vector3 currentDir;

    public static event Action PlayerHit;

    private void FixedUpdate()
    {
        var rb = GetComponent<Rigidbody>();
        // Here Time.deltaTime is the fixed step, so a step of 0.02 s turns a MoveForce of 100 into
        // 2 per step.
        rb.AddForce(currentDir * MoveForce * Time.deltaTime);
    }

    public override void MoveTowards(Waypoint point)
    {
        currentDir = (point.transform.position - transform.position).normalized;
    }

    private void OnPlayerHit()
    {
        if (PlayerHit != null) PlayerHit.Invoke();
    }
}
