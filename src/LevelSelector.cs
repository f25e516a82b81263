/*
 * A level select menu driven by Update each frame. Update clamps the world and level indices into
 * range, loads the chosen level as a preview only when the pair has changed, and fills the name,
 * best time and coin texts from Save. The Select methods from ListSelector only move the indices,
 * wrapping at the ends. Enter queues the single chosen level and starts the game, Back returns to
 * the main menu, and both then destroy the selector.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Single race level select: Left and Right change the level, Up and Down the world, both
/// wrapping; each change previews the level and shows its name, best time and coins.
/// </summary>
public class LevelSelector : ListSelector
{
    public Text LevelNameText;
    public Text BestTimeText;
    public Text CoinsText;

    public int WorldIndex { get; set; }
    public int LevelIndex { get; set; }

    /// <summary>
    /// -1 matches no index, so the first Update always loads a preview.
    /// </summary>
    private int shownWorld = -1;
    private int shownLevel = -1;

    protected override void Update()
    {
        List<World> worlds = LevelController.Instance.Worlds;

        // The indices may come from saved data that no longer fits the worlds.
        WorldIndex = Mathf.Clamp(WorldIndex, 0, worlds.Count - 1);
        LevelIndex = Mathf.Clamp(LevelIndex, 0, worlds[WorldIndex].LevelNames.Count - 1);

        if (WorldIndex != shownWorld || LevelIndex != shownLevel)
        {
            shownWorld = WorldIndex;
            shownLevel = LevelIndex;
            LevelController.Instance.LoadLevel(WorldIndex, LevelIndex);
        }

        string levelName = worlds[WorldIndex].LevelNames[LevelIndex];
        float bestTime = Save.GetLevelTime(levelName);

        LevelNameText.text = levelName;
        // A best time of positive infinity shows as blank; any other time shows with one decimal,
        // so 42.37 reads 42.4.
        BestTimeText.text = float.IsPositiveInfinity(bestTime) ? "" : string.Format("{0:F1}", bestTime);
        CoinsText.text = string.Format("{0} / {1}", Save.GetLevelCollectedCoinCount(levelName), Save.GetLevelCoinCount(levelName));

        base.Update();
    }

    public override void SelectLeft()
    {
        LevelIndex = Wrap(LevelIndex - 1, CurrentWorld.LevelNames.Count);
    }

    public override void SelectRight()
    {
        LevelIndex = Wrap(LevelIndex + 1, CurrentWorld.LevelNames.Count);
    }

    public override void SelectUp()
    {
        WorldIndex = Wrap(WorldIndex - 1, LevelController.Instance.Worlds.Count);
    }

    public override void SelectDown()
    {
        WorldIndex = Wrap(WorldIndex + 1, LevelController.Instance.Worlds.Count);
    }

    public override void SelectEnter()
    {
        Save.SaveLastSelectedLevel(WorldIndex, LevelIndex);

        Game.Instance.LevelQueue.Clear();
        Game.Instance.LevelQueue.Add(CurrentWorld.LevelNames[LevelIndex]);
        Game.Instance.StartGame();

        Destroy(gameObject);
    }

    public override void SelectBack()
    {
        Game.Instance.StartMainMenu();

        Destroy(gameObject);
    }

    private World CurrentWorld
    {
        get { return LevelController.Instance.Worlds[WorldIndex]; }
    }

    private static int Wrap(int index, int count)
    {
        // C#'s % keeps the sign of index, so count is added before a second %: Wrap(-1, 4) is (-1
        // + 4) % 4 = 3, and Wrap(4, 4) is 0.
        return (index % count + count) % count;
    }
}
