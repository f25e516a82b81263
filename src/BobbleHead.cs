/*
 * Lets BikeSelector tie a spawned head to a bike frame.
 */
using UnityEngine;

public class BobbleHead : MonoBehaviour
{
    public Joint RootJoint;
}
