using UnityEngine;

/// <summary>
/// Spins in local space by Axis * Speed degrees per second, scaled by frame time.
/// </summary>
public class Rotate : MonoBehaviour
{
    public Vector3 Axis = Vector3.up;
    public float Speed = 100.0f;

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Axis * Time.deltaTime * Speed, Space.Self);
    }
}
