/*
 * Free-fly editor camera: each player's movement axes and up and down buttons push its Rigidbody,
 * and their look axes build up yaw and pitch that are reapplied as a fresh rotation every frame.
 */
using UnityEngine;
using Rewired;

public class LevelEditorCamera : MonoBehaviour
{
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Pitch is kept negated because Update applies it around Vector3.left, and taken between
        // -180 and 180 degrees, so an x of 350 (pitched up) becomes 10, not -350.
        rotationX = -Mathf.DeltaAngle(0, transform.localEulerAngles.x);
        rotationY = transform.localEulerAngles.y;
    }

    void Update()
    {
        if (ReInput.isReady == false)
        {
            return;
        }

        for (int i = 0; i < Singleton<Players>.Instance.PlayerList.Length; ++i)
        {
            var player = Singleton<Players>.Instance.PlayerList[i].PlayerInput;

            // Forces are scaled by deltaTime, so MoveSpeed sets a per-second push, and input from
            // all players adds together.
            rb.AddForce(transform.forward * player.GetAxis("CameraForward") * MoveSpeed * Time.deltaTime);
            rb.AddForce(transform.right * player.GetAxis("CameraStrafe") * MoveSpeed * Time.deltaTime);

            if(player.GetButton("CameraMoveUp"))
            {
                rb.AddForce(transform.up * MoveSpeed * Time.deltaTime);
            }

            if (player.GetButton("CameraMoveDown"))
            {
                rb.AddForce(-transform.up * MoveSpeed * Time.deltaTime);
            }

            // The first player's look input is scaled to 30 percent.
            float mult = (i == 0) ? 0.3f : 1f;
            rotationY += player.GetAxis("CameraYaw") * Sensitivity * Time.deltaTime * mult;
            rotationX += player.GetAxis("CameraPitch") * Sensitivity * Time.deltaTime * mult;
            // Pitch is clamped to ±90 degrees so the view cannot flip over the top.
            rotationX = Mathf.Clamp(rotationX, -90, 90);
        }
      
        // Yaw about the up axis is applied first, then pitch about the yawed left axis.
        transform.localRotation = Quaternion.AngleAxis(rotationY, Vector3.up);
        transform.localRotation *= Quaternion.AngleAxis(rotationX, Vector3.left);
    }

    public float MoveSpeed = 1;
    public float Sensitivity = 1;

    private float rotationX = 0;
    private float rotationY = 0;

    Rigidbody rb;
}
