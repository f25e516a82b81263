/*
 * Publishes the most recently awoken instance in a static field that Roid follows.
 */
using UnityEngine;

public class RoidTarget : MonoBehaviour
{
    public static RoidTarget Instance;

    void Awake()
    {
        Instance = this;
    }
}
