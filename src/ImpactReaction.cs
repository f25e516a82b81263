using UnityEngine;

/// <summary>
/// Base for objects that react when something hits them: collisions and trigger contacts both end
/// up in HandleImpact.
/// </summary>
public class ImpactReaction : MonoBehaviour
{
    public virtual void HandleImpact(GameObject obj)
    {
    }

    public virtual void HandleImpact(GameObject obj, bool isTrigger)
    {
        HandleImpact(obj);
    }

    void OnCollisionEnter(Collision collision)
    {
        HandleImpact(collision.gameObject, false);
    }

    void OnTriggerEnter(Collider other)
    {
        HandleImpact(other.gameObject, true);
    }
}
