/*
 * Drives the menus only through the scripted keys and waits that Do takes, and checks them through
 * the text Look returns and a few fields read directly. Every test starts with Boot, so none
 * relies on state left by another.
 */
using UnityEngine;
using Xunit;

public class MenuTests : PlayTest
{
    [Fact]
    public void StartShowsTheMainMenu()
    {
        Boot();

        string look = Look();
        Assert.Contains("main-menu", look);
        Assert.Contains("prefab-store", look);
        Assert.Contains("game: Menu", look);
        Assert.Contains("music: Menu", look);
        // The description sits between its neighbours' labels, so one string checks the order
        // Single Race, its text, then Grand Prix.
        Assert.Contains("Single Race | One level, with the best times kept | Grand Prix", look);
        Assert.Contains("| Remix |", look);
    }

    [Fact]
    public void MenusMoveOpenAndGoBack()
    {
        Boot();

        // Up from SingleRace wraps to Remix, the last item, and two moves down from there pass
        // SingleRace to reach GrandPrix.
        Do("UpArrow");
        Assert.Contains("selected: Remix", Look());
        Do("DownArrow", "DownArrow");
        Assert.Contains("selected: GrandPrix", Look());

        Do("Return", "wait 0.2");
        Assert.Contains("world-select", Look());
        Assert.Contains("selected: World1", Look());
        // Three moves down come back to World1, so the world list wraps.
        Do("DownArrow", "DownArrow", "DownArrow");
        Assert.Contains("selected: World1", Look());
        Do("Escape", "wait 0.2");
        Assert.Contains("main-menu", Look());

        Do("Tab", "wait 0.2");
        Assert.Contains("options", Look());
        Do("Escape", "wait 0.2");
        Assert.Contains("main-menu", Look());

        // Reaches the Thanks entry through options, and Escape then lands on SingleRace, not on
        // the item left selected before.
        Do("Tab", "wait 0.2", "UpArrow", "Return", "wait 0.2", "Return");
        Assert.Contains("selected: Thanks", Look());
        Do("Escape", "wait 0.2");
        Assert.Contains("selected: SingleRace", Look());
    }

    [Fact]
    public void HoldingBackOnTheMainMenuQuitsAfterASecondUnlessLetGo()
    {
        Boot();

        Do("hold Escape", "wait 0.5");
        Assert.Contains("Hold to quit", Look());
        Do("release Escape");
        Assert.DoesNotContain("Hold to quit", Look());
        Assert.False(Application.QuitRequested);

        // At 0.95 s no quit has been asked and no prompt is shown; the next 0.1 s passes the full
        // second and the quit is requested.
        Do("hold Escape", "wait 0.95");
        Assert.False(Application.QuitRequested);
        Assert.DoesNotContain("Hold to quit", Look());
        Do("wait 0.1");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void MenuSelectionSkipsUnselectableItemsAndRebuildsAfterARemovedOne()
    {
        Boot();
        Do("DownArrow", "Return", "wait 0.2");
        // The cast reaches the selector's Index directly.
        MenuItemSelector worlds = (MenuItemSelector)Game.Instance.CurrentMenuSelector;

        Do("UpArrow");
        // Four worlds are listed, yet up from 0 gives 2 and down from 2 gives 0, so the fourth
        // entry is skipped both ways.
        Assert.Equal(2, worlds.Index);
        Do("DownArrow");
        Assert.Equal(0, worlds.Index);

        Do("DownArrow");
        // Marks the item at index 1, World2, to be removed when chosen; Return removes it, the
        // index goes back to 0, and the rebuilt list puts World3 next.
        worlds.GetComponentsInChildren<MenuItemBase>()[1].RemoveOnSelect = true;
        Do("Return");
        Assert.Equal(0, worlds.Index);
        Assert.Equal(new[] { "World1", "World3", "World4" }, System.Array.ConvertAll(worlds.GetComponentsInChildren<MenuItemBase>(), i => i.name));
        Do("DownArrow");
        Assert.Contains("selected: World3", Look());
    }

    [Fact]
    public void LevelSelectWrapsAndBringsASavedWorldOutOfRangeIntoRange()
    {
        Boot();
        // World 7, level 9 lie past the last world and level, and the selection is brought to
        // world 4, level 3.
        Save.SaveLastSelectedLevel(7, 9);
        Game.Instance.StartLevelSelect();
        Do("wait 0.3");
        Assert.Contains("selected: world 4, level 3", Look());

        // Down wraps from world 4 to world 1 and keeps level 3; right wraps level 3 to level 1.
        Do("DownArrow");
        Assert.Contains("selected: world 1, level 3", Look());
        Do("RightArrow");
        Assert.Contains("selected: world 1, level 1", Look());
        Do("LeftArrow", "UpArrow", "wait 0.3");
        Assert.Contains("selected: world 4, level 3", Look());
        Assert.Contains("remix-coins", Look());
    }
}
