using UnityEngine;

/// <summary>
/// A player's camera: it follows the player's current transform from behind and above, or from
/// the front when not Backwards, and can fall away when the rider dies.
/// </summary>
public class BikeCamera : MonoBehaviour
{
    public Camera UICamera;
    public float Distance = 5;
    public float Height = 5;

    public Player FollowPlayer { get; set; }

    /// <summary>
    /// Bikes ride towards their frame's -forward, so Backwards puts the camera behind the rider.
    /// </summary>
    public bool Backwards { get; set; }

    private bool falling;

    void LateUpdate()
    {
        if (falling || FollowPlayer == null || FollowPlayer.CurrentTransform == null)
        {
            return;
        }

        Transform target = FollowPlayer.CurrentTransform;
        Vector3 side = Backwards ? target.forward : -target.forward;
        transform.position = target.position + side * Distance + Vector3.up * Height;
        transform.LookAt(target);
    }

    public void Fall()
    {
        falling = true;

        if (GetComponent<Rigidbody>() == null)
        {
            gameObject.AddComponent<Rigidbody>();
        }
        if (GetComponent<Collider>() == null)
        {
            gameObject.AddComponent<SphereCollider>();
        }
    }

    public void Reset()
    {
        falling = false;
    }

    public void LittleShake()
    {
        ScreenShake shake = gameObject.AddComponent<ScreenShake>();
        shake.Shader = Singleton<Game>.Instance.ScreenShakePrefab.GetComponent<ScreenShake>().Shader;
        shake.Intensity = 0.3f;
        shake.Duration = 0.1f;
    }

    public void DisableRendering()
    {
        GetComponent<Camera>().enabled = false;
        UICamera.enabled = false;
    }

    public void EnableRendering()
    {
        GetComponent<Camera>().enabled = true;
        UICamera.enabled = true;
    }
}
