using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen-wide UI: the join prompt, the pause screen, the quit fade and the panel that names
/// the level.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    public GameObject JoinPrompt;
    public GameObject QuitFade;
    public Image PauseScreenImage;
    public GameObject LevelPanel;
    public Text LevelNameText;

    public void ShowPauseScreen()
    {
        PauseScreenImage.gameObject.SetActive(true);
    }

    public void HidePauseScreen()
    {
        PauseScreenImage.gameObject.SetActive(false);
    }

    public void ShowLevelPanel(bool showJoinPrompt)
    {
        LevelPanel.SetActive(true);
        LevelNameText.text = Level.Current.gameObject.scene.name;
        JoinPrompt.SetActive(showJoinPrompt);
    }

    public void HideLevelPanel()
    {
        LevelPanel.SetActive(false);
    }
}
