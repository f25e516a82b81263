/*
 * Loads SwitchToScene once SwitchTime seconds have passed since Start. An empty or null name keeps
 * the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class SceneSwitcher : MonoBehaviour
{
    public string SwitchToScene;
    public float SwitchTime = 3.0f;

    float startTime;

    void Start()
    {
        startTime = Time.time;
    }

    void Update()
    {
        if ( Time.time > startTime + SwitchTime && !string.IsNullOrEmpty(SwitchToScene) )
        {
            SceneManager.LoadScene(SwitchToScene);
        }
    }
}
