/*
 * Nudges a rigidbody with small random impulses on Y and Z each frame, keeping their running sums
 * near the band from -forceLimit to forceLimit.
 */
using UnityEngine;

public class SeaweedJoint : MonoBehaviour
{
    float cumulativeForceY = 0;
    float cumulativeForceZ = 0;
    float forceLimit = 1;
    float speed = 5;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float forceY = Time.deltaTime * Random.Range(-1.0f, 1.0f) * speed;
        float forceZ = Time.deltaTime * Random.Range(-1.0f, 1.0f) * speed;

        // A step that would leave the band is reversed and doubled. A sum of 0.95 with a step of
        // +0.1 instead takes -0.2, leaving 0.75.
        if ( cumulativeForceY + forceY > forceLimit || cumulativeForceY + forceY < -forceLimit )
            forceY *= -1f * 2;
        if ( cumulativeForceZ + forceZ > forceLimit || cumulativeForceZ + forceZ < -forceLimit )
            forceZ *= -1f * 2;

        cumulativeForceY = cumulativeForceY + forceY;
        cumulativeForceZ = cumulativeForceZ + forceZ;

        gameObject.GetComponent<Rigidbody>().AddForce(0.0f, forceY, forceZ, ForceMode.Impulse);
    }
}
