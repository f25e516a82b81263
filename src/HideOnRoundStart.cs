using UnityEngine;

public class HideOnRoundStart : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        // Once the object is inactive, Update no longer runs, so it never re-shows itself.
        if (Singleton<Game>.Instance && Singleton<Game>.Instance.RoundStarted)
        {
            gameObject.SetActive(false);
        }
    }
}
