/*
 * Menu entry for one world: it shows the world's name and, on enter, opens that world's level
 * select in single race or queues all of its levels and starts a grand prix.
 */
using UnityEngine;

public class MenuItemWorld : MenuItemBase
{
	public int WorldIndex;

	public UnityEngine.UI.Text WorldName;

	protected override void Start()
	{
		if (LevelController.Instance)
		{
			WorldName.text = LevelController.Instance.Worlds[WorldIndex].Name;
		}
	}

	protected override void OnSelectEnter()
	{
		if (Game.Instance.GameMode == Game.GameModeType.SingleRace)
		{
			Game.Instance.StartLevelSelect(WorldIndex);
		}
		else if (Game.Instance.GameMode == Game.GameModeType.GrandPrix)
		{
			// The queue is cleared first so only this world's levels play, in their listed order.
			Game.Instance.LevelQueue.Clear();
			Game.Instance.LevelQueue.AddRange(LevelController.Instance.Worlds[WorldIndex].LevelNames);

			Game.Instance.StartGame();
		}
	}
}
