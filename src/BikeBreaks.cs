using UnityEngine;

/// <summary>
/// Breaks the bike apart when its rider dies: the joints holding it together are removed.
/// </summary>
public class BikeBreaks : MonoBehaviour
{
    public bool bikeBroken;

    void OnBikeBreak()
    {
        bikeBroken = true;

        Joint[] joints = GetComponentsInChildren<Joint>();
        for (int i = 0; i < joints.Length; i++)
        {
            Destroy(joints[i]);
        }
    }
}
