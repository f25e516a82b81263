/*
 * Shows a player's round result over their HUD while enabled: a win or lose caption, the points
 * gained since enabling, and optionally a best-time comparison. Player and IsWinner must be set
 * before the object is enabled, because OnEnable reads them.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundEndUI : MonoBehaviour
{
    public Text WinOrLoseText;
    public Text BestTimeText;

    [HideInNormalInspector]
    public bool IsWinner;

    [HideInNormalInspector]
    public Player Player;

    int startScore;

    Color textStartColor;
    Color scoreStartColor;

    void OnEnable()
    {
        WinOrLoseText.text = IsWinner ? "Bicycle!" : "Not a Bicycle!";

        // Snapshot that Update uses to show the gain. A score of 12 rising to 15 shows "12 + 3" in
        // Grand Prix and "+3" otherwise.
        startScore = Player.Score;

        Player.UI.IndicatorUI.GetComponent<Image>().enabled = true;

        // OnDisable restores the name and the score to these colours.
        textStartColor = Player.UI.NameUI.color;
        scoreStartColor = Player.UI.ScoreUI.color;
        Player.UI.NameUI.color = Color.white;
        Player.UI.ScoreUI.color = Color.white;
    }

    void OnDisable()
    {
        Player.UI.IndicatorUI.GetComponent<Image>().enabled = false;

        Player.UI.NameUI.color = textStartColor;
        Player.UI.ScoreUI.color = scoreStartColor;
    }

    void Update()
    {
        if ( Singleton<Game>.Instance.GameMode == Game.GameModeType.GrandPrix )
        {
            Player.UI.ScoreUI.text = string.Format("{0} + {1}", startScore, Player.Score - startScore);
        }
        else
        {
            Player.UI.ScoreUI.text = string.Format("+{0}", Player.Score - startScore);
        }
    }

    public void ShowBestTime(float newTime, float oldTime)
    {
        BestTimeText.enabled = true;
        // F1 rounds to one decimal, so 12.345 shows as 12.3.
        BestTimeText.text = string.Format("New Best Time - {0:F1}\n Old Time - {1:F1}", newTime, oldTime);
    }
}
