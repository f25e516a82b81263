/*
 * When a player's object hits, the ball receives that object's velocity as an impulse.
 */
using UnityEngine;

public class SoccerBall : ImpactReaction
{
    public override void HandleImpact(GameObject obj)
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        Vector3 vel = obj.GetComponent<Rigidbody>().velocity;
        Player pc = Player.GetFrom(obj.transform);
        if ( pc )
            rb.AddForce(vel, ForceMode.Impulse);
    }
}
