using UnityEngine;

/// <summary>
/// Shows one of its objects at a time.
/// </summary>
public class CycleObjects : MonoBehaviour
{
    public GameObject[] Objects;

    public void SetIndex(int index)
    {
        for (int i = 0; i < Objects.Length; i++)
        {
            Objects[i].SetActive(i == index);
        }
    }
}
