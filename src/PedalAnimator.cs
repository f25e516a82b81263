/*
 * Turns both pedals together about their local x axis, with PedalSpeed counting revolutions per
 * second; for example, 2 gives 720° per second in the negative direction.
 */
using UnityEngine;

public class PedalAnimator : MonoBehaviour
{
    public Transform LeftPedal;
    public Transform RightPedal;
    public float PedalSpeed;

    float pedalRotation;

    private void Update()
    {
        pedalRotation += PedalSpeed * Time.deltaTime;
        float angle = pedalRotation * -360f;
        LeftPedal.transform.localRotation = Quaternion.Euler(angle, 0f, 0f);
        RightPedal.transform.localRotation = Quaternion.Euler(angle, 0f, 0f);
    }
}
