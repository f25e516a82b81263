/*
 * Alternates a grey tint between two pedal icons every half second, so the pair seems to take
 * turns.
 */
using UnityEngine;
using UnityEngine.UI;

public class PedalIconAnimator : MonoBehaviour
{
    public Image LeftImage;
    public Image RightImage;

    private const float kCycleTime = 0.5f;
    private Color startColor;
    private Color tint = new Color(0.75f, 0.75f, 0.75f, 1f);
    private float lastCycleTime;
    private bool state;

    private void Start()
    {
        // When not tinted, both icons are reset to the left icon's starting colour.
        startColor = LeftImage.color;
    }

    private void Update()
    {
        // lastCycleTime starts at 0, so the first swap happens once 0.5 s of game time has passed.
        if (Time.time > (lastCycleTime + kCycleTime))
        {
            lastCycleTime = Time.time;
            state = !state;
            if (state)
            {
                LeftImage.color = tint;
                RightImage.color = startColor;
            }
            else
            {
                LeftImage.color = startColor;
                RightImage.color = tint;
            }
        }
    }
}
