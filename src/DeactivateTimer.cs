using UnityEngine;

/// <summary>
/// Deactivates its object after DeactivateTime seconds of real time, then removes itself.
/// </summary>
public class DeactivateTimer : MonoBehaviour
{
    public float DeactivateTime;

    private float elapsed;

    void Update()
    {
        elapsed += Time.unscaledDeltaTime;
        if (elapsed >= DeactivateTime)
        {
            gameObject.SetActive(false);
            Destroy(this);
        }
    }
}
