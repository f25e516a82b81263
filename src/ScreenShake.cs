/*
 * Jitters the full-screen image by a random offset for Duration seconds, then removes just this
 * component.
 */
using UnityEngine;

public class ScreenShake : FullscreenShader
{
    public float Intensity = 1.0f;
    public float Delay = 1.0f;
    public float Duration = 0.2f;

    public float Scale = 1.0f;

    float timer;
    float elapsed;

    Vector4 offsetAndScale = new Vector4(0, 0, 1, 1);

    void Update()
    {
        elapsed += Time.deltaTime;
        timer -= Time.deltaTime;
        if ( timer < 0 )
        {
            // Retargets every 0.03 to 0.09 seconds times Delay. Each offset has a random direction
            // and a length of 0.01 to 0.03 times Intensity.
            timer = Random.Range(0.03f, 0.09f) * Delay;

            Vector2 offset = Random.insideUnitCircle.normalized * Random.Range(0.01f, 0.03f) * Intensity;
            offsetAndScale = new Vector4(offset.x, offset.y, Scale, Scale);
        }

        if ( elapsed > Duration )
        {
            Destroy(this);
        }
    }

    protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The offset goes in xy and Scale in zw of the shader vector, set before the base class
        // renders.
        Material.SetVector("_OffsetAndScale", offsetAndScale);
        base.OnRenderImage(source, destination);
    }
}
