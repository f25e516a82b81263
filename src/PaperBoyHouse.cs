/*
 * Knocks a house over when a newspaper hits it, once only. The house becomes a tumbling physics
 * body and an explosion effect plays facing the thrower's camera. Die then shrinks the house to
 * nothing over three seconds and destroys it.
 */
using System.Collections;
using UnityEngine;

public class PaperBoyHouse : ImpactReaction
{
    public GameObject ExplodeFXPrefab;
    public GameObject CoinPrefab;

    private bool dead;

    public override void HandleImpact(GameObject obj)
    {
        var newspaper = obj.GetComponent<Newspaper>();
        if (newspaper != null && !dead)
        {
            var collider = GetComponent<MeshCollider>();
            // Unity does not support a non-convex MeshCollider on a non-kinematic Rigidbody, so
            // the collider is made convex before the Rigidbody is added.
            collider.convex = true;

            var rb = gameObject.AddComponent<Rigidbody>();
            rb.mass = 10f;

            var tiltForce = obj.GetComponent<Rigidbody>().velocity.normalized * 200f;
            // The push follows the paper's direction with strength 200, but its vertical part is
            // replaced by a fixed lift of 120.
            tiltForce.y = 120f;
            rb.AddForce(tiltForce, ForceMode.Impulse);
            rb.AddTorque(Random.onUnitSphere * 75f, ForceMode.Impulse);

            var explodeFx = Instantiate<GameObject>(ExplodeFXPrefab);
            explodeFx.transform.position = obj.transform.position;

            var cameraDir = Random.onUnitSphere;
            if (newspaper.ThrownFromPlayer.Camera != null)
            {
                cameraDir = newspaper.ThrownFromPlayer.Camera.transform.position - explodeFx.transform.position;
            }

            explodeFx.transform.rotation = Quaternion.LookRotation(cameraDir);
            explodeFx.transform.localScale = Vector3.one * 30f;
            Destroy(explodeFx, 5f);
            dead = true;
            StartCoroutine(Die());
        }
    }

    private IEnumerator Die()
    {
        float startTime = Time.time;
        var startScale = transform.localScale;
        while (Time.time < startTime + 3f)
        {
            // t runs from 0 to 1 over the three seconds, so at 1.5 s the house is half its
            // starting scale.
            float t = (Time.time - startTime) / 3f;
            transform.localScale = Vector3.Lerp(startScale, Vector3.zero, t);
            yield return null;
        }

        Destroy(gameObject);
    }
}
