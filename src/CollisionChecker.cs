using UnityEngine;

/// <summary>
/// Sits on a tire and tells whether it touches anything; each new contact asks for a camera shake
/// and tells the object hit with "OnPlayerHit".
/// </summary>
public class CollisionChecker : MonoBehaviour
{
    public bool TriggerCameraShake { get; set; }

    public bool IsColliding
    {
        get { return contacts > 0; }
    }

    private int contacts;

    void OnCollisionEnter(Collision collision)
    {
        contacts++;
        TriggerCameraShake = true;
        collision.gameObject.SendMessage("OnPlayerHit", SendMessageOptions.DontRequireReceiver);
    }

    void OnCollisionExit(Collision collision)
    {
        contacts = Mathf.Max(0, contacts - 1);
    }
}
