/*
 * Holds the selector's arrows and control-hint panels, plays the arrow select animation, and pins
 * both hint panels together to the bottom-left or bottom-right corner.
 */
using UnityEngine;
using UnityEngine.UI;

public class BikeSelectorUI : MonoBehaviour {

    public RectTransform LeftArrow;
    public RectTransform RightArrow;

    public GameObject ControlsGamepad;
    public GameObject ControlsKeyboard;
    public Animator ControlsChangedAnimator;
    public Text ControlSchemeText;

    public void SelectLeft()
    {
        LeftArrow.GetComponent<Animation>().Play("Generic_Arrow_Select");
    }
    public void SelectRight()
    {
        RightArrow.GetComponent<Animation>().Play("Generic_Arrow_Select");
    }

    /// <summary>
    /// Anchor, pivot and position are all set to (0, 0), so each panel's bottom-left corner sits
    /// exactly on its parent's bottom-left corner.
    /// </summary>
    public void PositionControlsLeft()
    {
        RectTransform rt = ControlsGamepad.GetComponent<RectTransform>();
        rt.anchorMin = new Vector3(0f, 0f);
        rt.anchorMax = new Vector3(0f, 0f);
        rt.pivot = new Vector3(0f, 0f);
        rt.anchoredPosition = Vector2.zero;

        rt = ControlsKeyboard.GetComponent<RectTransform>();
        rt.anchorMin = new Vector3(0f, 0f);
        rt.anchorMax = new Vector3(0f, 0f);
        rt.pivot = new Vector3(0f, 0f);
        rt.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Mirror of PositionControlsLeft: x is 1, so both panels hug the bottom-right corner.
    /// </summary>
    public void PositionControlsRight()
    {
        RectTransform rt = ControlsGamepad.GetComponent<RectTransform>();
        rt.anchorMin = new Vector3(1f, 0f);
        rt.anchorMax = new Vector3(1f, 0f);
        rt.pivot = new Vector3(1f, 0f);
        rt.anchoredPosition = Vector2.zero;

        rt = ControlsKeyboard.GetComponent<RectTransform>();
        rt.anchorMin = new Vector3(1f, 0f);
        rt.anchorMax = new Vector3(1f, 0f);
        rt.pivot = new Vector3(1f, 0f);
        rt.anchoredPosition = Vector2.zero;
    }
}
