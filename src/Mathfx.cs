using UnityEngine;

/// <summary>
/// Easing helpers on top of Mathf.
/// </summary>
public static class Mathfx
{
    /// <summary>
    /// Eases in and out between start and end: a Lerp by value * value * (3 - 2 * value).
    /// </summary>
    public static float Hermite(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }
}
