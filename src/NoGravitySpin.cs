/*
 * Spins an object at a fixed angular velocity. Unless RandomVelocity is off, the velocity points
 * in a random direction with magnitude 0.1–0.3 times Speed.
 */
using UnityEngine;

public class NoGravitySpin : MonoBehaviour
{
    public Vector3 AngularVelocity;
    public float Speed = 1f;
    public bool RandomVelocity = true;

    private Rigidbody rb;
    private Vector3 velocity;

    private void Start()
    {
        velocity = AngularVelocity;
        if (RandomVelocity)
        {
            velocity = Random.onUnitSphere * Random.Range(0.1f, 0.3f) * Speed;
        }

        rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            // This is set only once; the physics engine then carries the spin, so Update does
            // nothing for this object.
            rb.angularVelocity = velocity;
        }
    }

    private void Update()
    {
        if (rb == null)
        {
            transform.Rotate(velocity * Time.deltaTime);
        }
    }
}
