/*
 * Drives the level editor through simulated keys and reads the game's state back from Look(). The
 * tests cover the E tool wheel, road and object placement with the ghost preview, and selection
 * with move, scale and rotate tools. They also cover camera flight, saving and loading Test.xml,
 * and playing a level from the editor or from its own scene. Each test starts with Boot and acts
 * with Do, while the helpers open tools and find placed EditorObjects. The constructor and Dispose
 * switch the working folder so saves land in the test's data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The level editor and its tools, a level saved and played from it, and a level played on its
/// own. The editor saves in the current folder: here, the test's own.
/// </summary>
public class EditorTests : PlayTest, IDisposable
{
    /// <summary>
    /// A field initializer runs before the constructor body, so this holds the folder from before
    /// the switch, and Dispose can go back to it.
    /// </summary>
    readonly string folder = Directory.GetCurrentDirectory();

    public EditorTests()
    {
        Directory.CreateDirectory(DataPath);
        // The editor writes Test.xml into the working folder, so moving into DataPath keeps each
        // test's save apart.
        Directory.SetCurrentDirectory(DataPath);
    }

    void IDisposable.Dispose()
    {
        Directory.SetCurrentDirectory(folder);
        // The editor remembers its last level for good; the next test's editor must not load it.
        typeof(LevelEditor).GetField("lastLevelLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Dispose();
    }

    /// <summary>Holds E, points the arrows, lets go.</summary>
    static void Tool(params string[] arrows)
    {
        Do("hold E");
        Do(arrows.Select(a => "hold " + a).ToArray());
        Do("wait 0.6");
        // The arrows are let go before E, so the pick is still pointed when releasing E activates
        // it.
        Do(arrows.Select(a => "release " + a).Append("release E").ToArray());
    }

    static EditorObject[] Placed()
    {
        // The tests below index this array in placement order: road first, then objects.
        return UnityEngine.Object.FindObjectsOfType<EditorObject>();
    }

    static Transform Placed(int i)
    {
        return Placed()[i].transform;
    }

    static string At(Transform t)
    {
        // Positions print with one decimal, and a value just below zero prints as -0.0. Folding it
        // to 0.0 lets exact strings match.
        return t.position.ToString().Replace("-0.0", "0.0");
    }

    [Fact]
    public void HoldingEShowsTheUsableToolsAndLettingGoActivatesTheOneTheArrowsPick()
    {
        Boot("level-editor");
        Assert.Contains("game: Editor", Look());
        Assert.Contains("tool Selection;", Look());

        // Holding LeftArrow for 0.6 s with E down highlights Road on the wheel before anything is
        // let go.
        Do("hold E", "hold LeftArrow", "wait 0.6", "release LeftArrow");
        Assert.Contains("texts: Selection | Road | Object | pick Road;", Look());
        // The short wait gives the chosen tool a frame to take over.
        Do("release E", "wait 0.05");
        Assert.Contains("tool Placement Roads; ghost Road Straight", Look());
    }

    [Fact]
    public void RoadPlacementPlacesTheGhostsPieceTurnedAndSelectable()
    {
        Boot("level-editor");
        Tool("LeftArrow");
        // After N and G the ghost is a Road Bump turned 90 degrees, which Space places.
        Do("N", "G", "Space");

        EditorObject road = Placed().Single();
        Assert.Equal("Road Bump(Clone)", road.name);
        Assert.Equal(new[] { true, true }, new[] { road.SnapToGrid, road.ParentPrefabList == PrefabStore.Instance.RoadPrefabs });
        Assert.Equal(90, road.transform.eulerAngles.y, 3);
        BoxCollider box = road.transform.Find("select-collision").GetComponent<BoxCollider>();
        Assert.Equal(new[] { "EditorSelection" }, new[] { LayerMask.LayerToName(box.gameObject.layer) });
        // The selection box covers the whole 16 by 16 tile and is 1.5 high.
        Assert.Equal(new Vector3(16, 1.5f, 16), box.size);

        // After the placement and two M presses, the ghost shows Road Wall at the origin with no
        // turn.
        Do("M", "M");
        Assert.Contains("ghost Road Wall at (0.0, 0.0, 0.0) turned (0.0, 0.0, 0.0)", Look().Replace("-0.0", "0.0"));
    }

    [Fact]
    public void GhostRoadSnapsToTheNearest16UnitTile()
    {
        Boot("level-editor");
        Tool("LeftArrow");
        Transform view = LevelEditor.Instance.EditorCamera.transform;
        // The camera looks 45 degrees down from 20 up: it aims 20 ahead of itself.
        string Ghost(float x, float z)
        {
            view.position = new Vector3(x, 20, z - 20);
            Do("wait 0.05");
            // Takes the ghost's position from the Look() text, between its label and the word
            // turned.
            return Look().Split("ghost Road Straight at ")[1].Split(" turned")[0];
        }

        // A camera at (23, 20, -13) aims at (23, 0, 7). With 16-unit tiles that rounds to tile
        // 1,0, which is world (16, 0, 0). Likewise (25, 9) rounds to 2,1 and (-9, -25) to -1,-2.
        Assert.Equal("(16.0, 0.0, 0.0)", Ghost(23, 7));
        Assert.Equal("(32.0, 0.0, 16.0)", Ghost(25, 9));
        Assert.Equal("(-16.0, 0.0, -32.0)", Ghost(-9, -25));
    }

    [Fact]
    public void ObjectPlacementRestsTheObjectOnTheSurfaceAimedAt()
    {
        Boot("level-editor");
        Tool("LeftArrow");
        // A road goes down at the origin first so the object has a surface to land on. The second
        // Tool call switches to object placement.
        Do("Space");
        Tool("RightArrow");
        Do("Space");

        // On the road's top, where the aim meets it, facing the camera.
        Assert.Equal("Crate(Clone)", Placed(1).name);
        Assert.Equal("(0.0, 0.5, -0.5)", At(Placed(1)));
        Assert.Equal(180, Placed(1).eulerAngles.y, 3);
    }

    [Fact]
    public void SelectedObjectIsMovedScaledAndTurnedConfirmedWithSpaceElsePutBack()
    {
        Boot("level-editor");
        Tool("RightArrow");
        Do("Space");
        Tool("UpArrow");
        // UpArrow on the wheel is taken here as Selection, and Space picks the crate aimed at. The
        // wait lets the selection box update.
        Do("Space", "wait 0.05");
        Transform crate = Placed(0);
        Assert.Same(crate.gameObject, LevelEditor.Instance.SelectedObject);
        // The box drawn round the selection is centred 1 up and is 2 on each side, matching the
        // crate.
        Assert.Contains("box at (0.0, 1.0, 0.0) size (2.0, 2.0, 2.0)", Look().Replace("-0.0", "0.0"));

        Do("hold E");
        // With an object selected, the wheel offers Placement, Scale, Rotate and Translate besides
        // the three tools from before.
        Assert.Contains("texts: Placement | Scale | Selection | Road | Object | Rotate | Translate |", Look());
        // DownArrow alone is taken as Translate. Holding RightArrow then moves the crate along x,
        // and Space keeps the move and returns to Selection.
        Do("hold DownArrow", "wait 0.6", "release DownArrow", "release E", "hold RightArrow", "wait 0.5", "release RightArrow", "Space");
        Assert.Contains("tool Selection;", Look());
        // Half a second of RightArrow moves the crate 4 to 6 units, about 10 units per second.
        Assert.InRange(crate.position.x, 4, 6);

        Tool("DownArrow", "RightArrow");
        Do("hold UpArrow", "wait 0.5");
        Assert.InRange(crate.localScale.x, 1.5f, 2);
        Do("release UpArrow");
        // Leaving Scale through the wheel instead of Space puts the scale back to one.
        Tool("UpArrow");
        Assert.Equal(Vector3.one, crate.localScale);

        Tool("DownArrow", "LeftArrow");
        Do("hold UpArrow", "wait 0.5", "release UpArrow", "Space");
        // Half a second of UpArrow in Rotate tilts the crate 10 to 20 degrees about x, and Space
        // keeps it.
        Assert.InRange(crate.eulerAngles.x, 10, 20);
        Assert.Contains("tool Selection;", Look());
    }

    [Fact]
    public void PlacementTakesUpTheSelectedObjectAndLeavingItPutsItBackForGood()
    {
        Boot("level-editor");
        Tool("RightArrow");
        Do("Space");
        Tool("UpArrow");
        Do("Space", "wait 0.05");
        GameObject crate = Placed(0).gameObject;
        // LeftArrow with UpArrow is taken here as Placement. It hides the selected crate and shows
        // it as the ghost.
        Tool("LeftArrow", "UpArrow");
        Assert.Contains("tool Placement Objects; ghost Crate", Look());
        Assert.False(crate.activeSelf);

        Tool("UpArrow");
        Tool("RightArrow");
        Do("Space");
        // Leaving object placement and placing again brings the hidden crate back, shown for good,
        // beside the newly placed one.
        Assert.True(crate != null && crate.activeSelf);
        Assert.Equal(2, Placed().Length);
    }

    [Fact]
    public void EditorCameraGainsSpeedAlongItsAxesAndTurnsWithTheArrows()
    {
        Boot("level-editor");
        Transform view = LevelEditor.Instance.EditorCamera.transform;
        Rigidbody body = view.GetComponent<Rigidbody>();
        float Along(Vector3 axis, params string[] keys)
        {
            // Each reading starts from rest, so it measures the speed gained in 0.2 s of holding
            // the keys.
            body.velocity = Vector3.zero;
            Do(keys.Select(k => "hold " + k).Append("wait 0.2").Concat(keys.Select(k => "release " + k)).ToArray());
            // Projecting onto the camera's own axis counts only motion along that axis.
            return Vector3.Dot(body.velocity, axis);
        }

        Assert.True(Along(view.forward, "W") > 5 && Along(-view.forward, "S") > 5);
        Assert.True(Along(view.right, "D") > 5 && Along(-view.right, "A") > 5);
        Assert.True(Along(view.up, "R") > 5 && Along(-view.up, "F") > 5);
        // Nothing moves in the stand-in; the arrows turn it.
        Assert.True(Along(view.forward, "RightArrow", "UpArrow") == 0);
        Assert.Equal(new Vector3(0, 20, -20), view.position);
        // RightArrow with UpArrow for 0.2 s turns the camera about 7 degrees in yaw and lowers its
        // pitch from 45 to about 38.
        Assert.InRange(view.eulerAngles.y, 6, 8);
        Assert.InRange(view.eulerAngles.x, 37, 39);
    }

    [Fact]
    public void TSavesTheLevelAndLLoadsItBackWithEachObjectsPlaceSizeTurnAndPrefab()
    {
        Boot("level-editor");
        Tool("LeftArrow");
        Do("N", "G", "Space");
        Tool("RightArrow");
        Do("N", "Space");
        // The tree gets its scale and turn by hand, so the save must keep values other than the
        // defaults.
        Placed(1).localScale = new Vector3(1, 2, 3);
        Placed(1).rotation = Quaternion.Euler(10, 20, 30);
        string Level()
        {
            // Each object prints as name, grid snapping, index in its prefab list, that list's
            // length, then position, scale and rotation quaternion.
            return string.Join(" | ", Placed().Select(o => string.Join(" ", o.name, o.SnapToGrid, o.PrefabListIndex, o.ParentPrefabList.Length,
                o.transform.position, o.transform.localScale, o.transform.rotation)));
        }
        string saved = Level();
        // Road Bump is index 1 of 3 road prefabs, turned 90 degrees about y: as a quaternion, (0,
        // sin 45, 0, cos 45) prints as (0.0, 0.7, 0.0, 0.7). The tree is index 2 of 4 object
        // prefabs.
        Assert.Equal("Road Bump(Clone) True 1 3 (0.0, 0.0, 0.0) (1.0, 1.0, 1.0) (0.0, 0.7, 0.0, 0.7) | Tree(Clone) False 2 4 (0.0, 1.5, -1.5) (1.0, 2.0, 3.0) (0.1, 0.1, 0.2, 1.0)", saved.Replace("-0.0", "0.0"));

        // T followed by Space writes Test.xml. The road is then moved, so loading has to put it
        // back.
        Do("T", "Space");
        Placed(0).position = Vector3.one;
        Assert.True(File.Exists("Test.xml"));
        Do("L");
        // Loading restores the moved road, so the printed level matches the saved one exactly.
        Assert.Equal(saved, Level());
    }

    [Fact]
    public void PPlaysTheLevelThenTheEditorComesBackWithIt()
    {
        Boot("level-editor");
        Tool("RightArrow");
        // M then Space places an object, and P plays the level. The 0.3 s wait lets the
        // custom-level scene load.
        Do("M", "Space", "P", "wait 0.3");
        // While the level plays, the editor scene is unloaded and its EditorObjects are gone.
        Assert.Contains("scenes: main, DontDestroyOnLoad, prefab-store, custom-level", Look());
        Assert.Contains("game: LevelPreview", Look());
        Assert.Empty(Placed());

        // These keys get past the preview and start the round. A short ride follows, and touching
        // Goal ends it.
        Do("Return", "Space", "Return", "Return", "hold D", "wait 0.2", "release D", "touch 0 Goal");
        Assert.Contains("game: Cutscene", Look());
        // After the cutscene, the editor scene returns holding the level it played: the single
        // Goal placed before.
        Do("wait 7");
        Assert.Contains("scenes: DontDestroyOnLoad, level-editor, prefab-store", Look());
        Assert.Equal("Goal(Clone)", Placed().Single().name);
    }

    [Fact]
    public void ALevelStartedOnItsOwnIsPlayedAtOnceThenGoesOnLoadedTheNormalWay()
    {
        Boot("race-1");
        // Booting straight into race-1 counts as edit-mode play, like any level scene loaded on
        // its own.
        Assert.True(Level.Current.PlayingInEditMode);

        Do("Space", "Return", "Return", "hold D", "wait 0.2", "release D", "touch 0 Goal");
        Assert.Contains("game: Cutscene", Look());
        Do("wait 7");
        // After the first finish the game loads race-1 again the normal way, starting from its
        // preview, and edit-mode play is off.
        Assert.Contains("game: LevelPreview", Look());
        Assert.Equal("race-1", LevelController.Instance.CurrentScene);
        Assert.False(Level.Current.PlayingInEditMode);
        Do("Return", "Space", "Return", "Return");
        Assert.Contains("round started", Look());
    }
}
