using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar that shows a fraction from 0 to 1 through the fill amount of its image.
/// </summary>
public class FillBar : MonoBehaviour
{
    public Image Fill;

    private float percent;

    public float Percent
    {
        get
        {
            return percent;
        }
        set
        {
            percent = value;
            Fill.fillAmount = Mathf.Clamp01(value);
        }
    }
}
