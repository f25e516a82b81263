using UnityEngine;

/// <summary>
/// A full-screen image effect on a camera: each frame's image is drawn through a material made
/// from Shader, with Strength passed to it.
/// </summary>
public class FullscreenShader : MonoBehaviour
{
    public Shader Shader;
    public float Strength = 1;

    private Material material;

    /// <summary>
    /// Made on first use as well as in Start, since an effect can be added and set up before its
    /// Start has run.
    /// </summary>
    public Material Material
    {
        get
        {
            if (material == null)
            {
                material = new Material(Shader);
            }
            return material;
        }
    }

    protected virtual void Start()
    {
        Material.SetFloat("_Strength", Strength);
    }

    protected virtual void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Material.SetFloat("_Strength", Strength);
        Graphics.Blit(source, destination, Material);
    }
}
