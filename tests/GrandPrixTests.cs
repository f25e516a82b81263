/*
 * Plays grand prix runs from the main menu with one keyboard rider and one pad rider. The runs are
 * the first world's three levels in order, the remix levels as a grand prix, and a tie that adds a
 * remix level. Preview takes each level from its preview to the start of the round. Goals come
 * from touch commands or from calling GoalReached. The tests check scores, the podium or remix-end
 * scene, and the return to the menu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GrandPrixTests : PlayTest
{
    /// <summary>The level shows its preview; a key goes on, then both riders get ready and ride.</summary>
    static void Preview(string scene)
    {
        Assert.Contains("game: LevelPreview", Look());
        Assert.Contains("LevelCamera", Look());
        Assert.Contains("texts: " + scene, Look());
        Do("Space", "wait 0.1", "Return", "pad 1 Menu Enter", "Return");
        // Checked without a wait, so getting both riders ready must start the round within these
        // inputs.
        Assert.True(Game.Instance.RoundStarted);
    }

    [Fact]
    public void GrandPrixPlaysTheWorldInOrderAndEndsOnThePodium()
    {
        Boot();
        // These menu inputs lead to the first world's grand prix, whose three levels are queued in
        // order.
        Do("DownArrow", "Return", "wait 0.3", "Return", "wait 0.3");
        Assert.Equal(new[] { "race-1", "race-2", "mushrooms" }, Game.Instance.LevelQueue);
        Assert.Contains("game: LevelPreview", Look());
        Do("Space", "pad 1 Menu Enter", "wait 0.1");
        Assert.Equal(2, Players.Instance.ActivePlayerList.Count);
        // Rider 0 wins race-1. The 6 s wait covers the end of the round and the load of the next
        // level.
        Do("Return", "pad 1 Menu Enter", "Return", "touch 0 Goal", "wait 6");

        Preview("race-2");
        Do("touch 1 Goal", "wait 6");
        // Each win is worth 10, so after one win apiece the riders are level.
        Assert.Equal(new[] { 10, 10 }, new[] { Rider(0).Score, Rider(1).Score });
        Preview("mushrooms");
        // The last level waits 6.5 s, a little more than the 6 between races, before the podium is
        // checked.
        Do("touch 0 Goal", "wait 6.5");

        Assert.Same(Rider(0), Game.Instance.WinningPlayer);
        Assert.Contains("meadow-end", Look());
        Assert.Contains("Final Score 20 | Final Score 10", Look());
        Assert.Null(GameObject.Find("Place3"));
        // Only two riders stand on the podium, the winner at x -6 and the other at -2, and no
        // third place is made.
        Assert.Equal(new[] { -6f, -2f }, new[] { Rider(0).Bike.Frame.transform.position.x, Rider(1).Bike.Frame.transform.position.x });
        Assert.True(Rider(1).Bike.Frame.GetComponent<Rigidbody>().isKinematic);

        // Bell from pad 1 and then B free rider 1's bike. A second B leaves for the main menu,
        // dropping all players and ending the round.
        Do("pad 1 Bell", "B");
        Assert.False(Rider(1).Bike.Frame.GetComponent<Rigidbody>().isKinematic);
        Do("B", "wait 0.3");
        Assert.Contains("main-menu", Look());
        Assert.True(Players.Instance.NoPlayers);
        Assert.False(Game.Instance.RoundStarted);
    }

    [Fact]
    public void RemixPlaysTheRemixLevelsAsAGrandPrixAndReportsItsEnd()
    {
        List<bool> completed = new List<bool>();
        // The event passes whether the finished grand prix was a remix, so a single remix run
        // leaves one true.
        System.Action<bool> onComplete = remix => completed.Add(remix);
        Game.GrandPrixComplete += onComplete;
        Boot();
        Do("UpArrow", "Return", "wait 0.3");
        // The remix levels are world 3's entries after its first two. The queue may hold them in
        // any order, so both sides are sorted.
        string[] remixLevels = MainScene.Worlds[3].Skip(2).ToArray();
        Assert.Equal(remixLevels.OrderBy(l => l), Game.Instance.LevelQueue.OrderBy(l => l));
        Assert.Equal(Game.GameModeType.GrandPrix, Game.Instance.GameMode);

        Do("Space", "wait 0.1", "Return", "Return");
        for (int i = 0; i < remixLevels.Length; i++)
        {
            // Each pass plays the queue's level i, gives rider 0 the goal, then gets through the
            // next preview.
            Assert.Equal(Game.Instance.LevelQueue[i], Level.Current.gameObject.scene.name);
            Game.Instance.GoalReached(Rider(0));
            Do("wait 6", "Space", "wait 0.1", "Return", "Return");
        }
        Assert.Equal(new[] { true }, completed);
        Assert.Contains("remix-end", Look());
        Game.GrandPrixComplete -= onComplete;
    }

    [Fact]
    public void ATieAtTheTopAddsOneRemixLevelAndThenScoresTheMatch()
    {
        Boot();
        Game.Instance.LevelQueue.Add("race-2");
        Game.Instance.StartGame();
        Do("wait 0.3", "Space", "pad 1 Menu Enter", "wait 0.1", "Return", "pad 1 Menu Enter", "Return");
        // Both riders reach the goal together, so they score alike and the top is tied.
        Game.Instance.GoalReached(new List<Player> { Rider(0), Rider(1) });
        Do("wait 6");

        // The tie appends one of the remix levels after race-2 and loads it, and no winner is
        // named yet.
        Assert.Equal(2, Game.Instance.LevelQueue.Count);
        Assert.Contains(Game.Instance.LevelQueue[1], MainScene.Worlds[3].Skip(2));
        Assert.Contains("scenes: main, DontDestroyOnLoad, prefab-store, " + Game.Instance.LevelQueue[1], Look());
        Assert.Null(Game.Instance.WinningPlayer);

        Preview(Game.Instance.LevelQueue[1]);
        // Rider 0 alone wins the extra level and so the grand prix, which ends on remix-end.
        Game.Instance.GoalReached(Rider(0));
        Do("wait 6.5");
        Assert.Same(Rider(0), Game.Instance.WinningPlayer);
        Assert.Contains("remix-end", Look());
    }
}
