using UnityEngine;

/// <summary>
/// A timed effect on one player: a full-screen shader on the player's camera and the global
/// "_LSDMod" value, both gone again after Duration seconds.
/// </summary>
public class DrugEffect : MonoBehaviour
{
    public Shader Shader;
    public float Duration = 10;

    public Player Player { get; set; }

    protected FullscreenShader fullscreenShader;

    private float startTime;

    protected virtual void Start()
    {
        startTime = Time.time;

        fullscreenShader = Player.Camera.gameObject.AddComponent<FullscreenShader>();
        fullscreenShader.Shader = Shader;
    }

    protected virtual void Update()
    {
        float elapsed = Time.time - startTime;
        if (elapsed >= Duration)
        {
            Destroy(gameObject);
            return;
        }

        // Fades in over the first second and out over the last.
        float strength = Mathf.Clamp01(Mathf.Min(elapsed, Duration - elapsed));
        fullscreenShader.Strength = strength;
        Shader.SetGlobalFloat("_LSDMod", strength);
    }

    void OnDestroy()
    {
        if (fullscreenShader != null)
        {
            Destroy(fullscreenShader);
        }
        Shader.SetGlobalFloat("_LSDMod", 0);
    }
}
