/*
 * Main-menu entry that starts the single race, grand prix or remix flow when entered, and each
 * frame eases its title and description between a centred layout and a selected layout.
 */
using UnityEngine;

public class MenuItemMain : MenuItemBase
{
	public enum ActionType
	{
		None,
		SingleRace,
		GrandPrix,
		Remix
	}

	private float selectedTime;
	public ActionType Action;

	public RectTransform Title;
	public RectTransform Description;

	protected override void OnSelectEnter()
	{
		if (Action == ActionType.SingleRace)
		{
			Game.Instance.GameMode = Game.GameModeType.SingleRace;
			
			// Single race opens level select for world index 0; MenuItemWorld makes the same call
			// with its own world index.
			Game.Instance.StartLevelSelect(0);
		}
		else if (Action == ActionType.GrandPrix)
		{
			Game.Instance.GameMode = Game.GameModeType.GrandPrix;
			
			Game.Instance.StartWorldSelect();
		}
		else if (Action == ActionType.Remix)
		{
			Game.Instance.GameMode = Game.GameModeType.GrandPrix;

			// Remix runs as a grand prix, so the queue is cleared first to drop levels left from
			// an earlier run.
			Game.Instance.LevelQueue.Clear();

			// Pick up to 6 random levels for the remix
			var remixWorld = LevelController.Instance.Worlds[3];
			// Copy the names so RemoveAt never alters the world's own list, and removing each pick
			// means no level is queued twice; with 4 names, all 4 are queued in random order.
			var levelNames = new System.Collections.Generic.List<string>(remixWorld.LevelNames);
			int levelCount = Mathf.Min(6, levelNames.Count);
			for (int i = 0; i < levelCount; ++i)
			{
				// The integer overload excludes the upper bound, so the index is always valid for
				// the shrinking list.
				int index = Random.Range(0, levelNames.Count);
				Game.Instance.LevelQueue.Add(levelNames[index]);
				levelNames.RemoveAt(index);
			}

			Game.Instance.StartGame();
		}
	}

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();

		// Counts seconds while selected and resets to 0 otherwise, so the selected layout starts
		// only after one second of continuous selection.
		selectedTime = Selected ? selectedTime + Time.deltaTime : 0;

		if (Description && Title)
		{
			Vector2 descOffset;
			Vector2 titlePos;

			// At 60 fps this moves about 8% of the remaining distance each frame, giving an eased
			// approach.
			float lerp = Time.deltaTime * 5;

			if (Selected && selectedTime > 1)
			{
				Title.pivot = Vector2.Lerp(Title.pivot, new Vector2(0, 0.5f), lerp);

				Title.anchorMin = Vector2.Lerp(Title.anchorMin, new Vector2(0, 0.5f), lerp);
				Title.anchorMax = Vector2.Lerp(Title.anchorMax, new Vector2(0, 0.5f), lerp);

				titlePos = new Vector2(20, 0);
				descOffset = new Vector2(-20, 0.5f);
			}
			else
			{
				Title.pivot = Vector2.Lerp(Title.pivot, new Vector2(0.5f, 0.5f), lerp);

				Title.anchorMin = Vector2.Lerp(Title.anchorMin, new Vector2(0.5f, 0.5f), lerp);
				Title.anchorMax = Vector2.Lerp(Title.anchorMax, new Vector2(0.5f, 0.5f), lerp);

				titlePos = Vector2.zero;
				// Parks the description 2000 units to the right, out of view, while not selected.
				descOffset = Vector2.right * 2000;
			}

			Description.anchoredPosition = Vector2.Lerp(Description.anchoredPosition, descOffset, lerp);
			Title.anchoredPosition = Vector2.Lerp(Title.anchoredPosition, titlePos, lerp);
		}
	}
}
