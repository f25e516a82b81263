using UnityEngine;

/// <summary>
/// Options-menu entry whose selection steps the sound or music volume or the AI riders and saves
/// them, clears the saved data or opens the credits; the menu then shows again.
/// </summary>
public class MenuItemOption : MenuItemBase
{
	public enum ActionType
	{
		None,
		SoundVolume,
		MusicVolume,
		AIMode,
		Clear,
		Credits
	}

	public ActionType Action;

	public UnityEngine.UI.Text Value;

	protected override void OnSelectEnter()
	{
		if (Action == ActionType.SoundVolume)
		{
			AudioListener.volume = StepVolume(AudioListener.volume);
		}
		else if (Action == ActionType.MusicVolume)
		{
			AudioSource music = Music.Instance.GetComponent<AudioSource>();
			music.volume = StepVolume(music.volume);
		}
		else if (Action == ActionType.AIMode)
		{
			Game.Instance.CurrentAIMode = (Game.AIMode)(((int)Game.Instance.CurrentAIMode + 1) % (int)Game.AIMode.Count);
		}
		else if (Action == ActionType.Clear)
		{
			Save.Clear();
		}
		else if (Action == ActionType.Credits)
		{
			// The credits take over, so this menu stays hidden.
			Game.Instance.StartCredits();
			return;
		}

		if (Action == ActionType.SoundVolume || Action == ActionType.MusicVolume || Action == ActionType.AIMode)
		{
			Save.SaveOptions();
			ShowValue();
		}

		// The selector hid itself before this item acted.
		Game.Instance.CurrentMenuSelector.gameObject.SetActive(true);
	}

	protected override void Start()
	{
		base.Start();

		ShowValue();
	}

	/// <summary>
	/// Steps up by a tenth and wraps from full back to silent.
	/// </summary>
	float StepVolume(float volume)
	{
		return (Mathf.RoundToInt(volume * 10) + 1) % 11 / 10f;
	}

	void ShowValue()
	{
		if (Action == ActionType.SoundVolume)
		{
			Value.text = Mathf.RoundToInt(AudioListener.volume * 100) + "%";
		}
		else if (Action == ActionType.MusicVolume)
		{
			Value.text = Mathf.RoundToInt(Music.Instance.GetComponent<AudioSource>().volume * 100) + "%";
		}
		else if (Action == ActionType.AIMode)
		{
			Value.text = Game.Instance.CurrentAIMode.ToString();
		}
	}
}
