/*
 * Holds inspector references to one player's HUD elements: texts, rect transforms, a bike selector
 * and colour graphics. Players and RoundEndUI reach these through a player's UI to show, hide and
 * anchor them.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    public Text ScoreUI;
    public Text TimeUI;
    public Text NameUI;
    public Text ReadyCountdownUI;
    public RectTransform IndicatorUI;
    public RectTransform ReadyUI;
    public RectTransform QuitUI;
    public RectTransform FadeUI;
    public RectTransform FadeWhiteUI;
    public RectTransform RoundEndUI;
    public RectTransform BorderUI;
    public RectTransform BellUI;
    public BikeSelectorUI BikeSelectorUI;
    public Graphic[] PlayerColorGraphics;
}
