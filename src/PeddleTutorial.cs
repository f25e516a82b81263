/*
 * Shows a blinking left/right pedalling hint, using the keyboard or the pad hint objects according
 * to IsKeyboard. Show and Hide switch Update on and off through active. While active, Update swaps
 * which side is lit once per pedal period.
 */
using UnityEngine;

public class PeddleTutorial : MonoBehaviour
{
    public GameObject LeftHint;
    public GameObject RightHint;

    public GameObject LeftKeyboardHint;
    public GameObject RightKeyboardHint;

    public bool IsKeyboard;

    private bool active = false;
    private bool flip;
    /// <summary>
    /// Starting at infinity makes the first active Update flip at once instead of waiting a full
    /// period.
    /// </summary>
    private float timer = Mathf.Infinity;

    public void Hide()
    {
        active = false;
        LeftHint.SetActive(false);
        RightHint.SetActive(false);
        LeftKeyboardHint.SetActive(false);
        RightKeyboardHint.SetActive(false);
    }

    public void Show()
    {
        active = true;

        // Copies this object's layer onto the hints. Show turns none of them on; they appear at
        // the next flip in Update.
        LeftHint.layer = gameObject.layer;
        RightHint.layer = gameObject.layer;

        LeftKeyboardHint.layer = gameObject.layer;
        RightKeyboardHint.layer = gameObject.layer;
    }

    private void Start()
    {
        Hide();
        Show();
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }

        // The pad hints may still be up from a flip made before IsKeyboard was set.
        if (IsKeyboard)
        {
            LeftHint.SetActive(false);
            RightHint.SetActive(false);
        }

        timer += Time.deltaTime;

        // With a PeddleSpeed of 2, the hint swaps every 0.5 s.
        if (timer >= (1f / BikeController.PeddleSpeed))
        {
            flip = !flip;

            if (IsKeyboard)
            {
                LeftKeyboardHint.SetActive(flip);
                RightKeyboardHint.SetActive(!flip);
            }
            else
            {
                LeftHint.SetActive(flip);
                RightHint.SetActive(!flip);
            }

            timer = 0f;
        }
    }
}
