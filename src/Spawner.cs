/*
 * Once the round has started, creates a copy of Prefab at this position every SpawnTime seconds,
 * optionally with random rotation and a forward impulse. Time does not accumulate before the round
 * starts. SpawnOnce disables the component after the first copy.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject Prefab;
    public float SpawnTime;
    public bool SpawnOnce;
    public bool RandomRotation;
    public float SpawnForce;

    float timer;

    void Update()
    {
        if ( !Singleton<Game>.Instance || !Singleton<Game>.Instance.RoundStarted )
        {
            return;
        }

        timer += Time.deltaTime;

        if ( timer >= SpawnTime )
        {
            // Reset to zero, dropping the overshoot, so a SpawnTime of 0 spawns every frame.
            timer = 0;
            GameObject go = Instantiate(Prefab);
            go.transform.position = transform.position;

            if ( RandomRotation )
            {
                go.transform.rotation = Random.rotation;
            }

            if ( SpawnForce != 0.0f )
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if ( rb != null )
                {
                    rb.AddForce(transform.forward * SpawnForce, ForceMode.Impulse);
                }
            }

            if ( SpawnOnce )
            {
                this.enabled = false;
            }
        }
    }
}
