/*
 * Builds the objects that last the whole game and marks each root to survive scene loads. These
 * are the Game with its sounds and prefabs, a LevelController holding one World per Worlds entry,
 * and four Players with their UI. Then come Music with one track per TrackName, the shared UI
 * canvas, a BikeShed of bike prefabs, and the record, musical and ghost managers. Build is the
 * single entry point and runs the builders in that order. Each bike is built the same way and then
 * handed to its own action from Bikes.
 */
using System;
using System.Collections.Generic;
using PlayerRecorder;
using UnityEngine;
using UnityEngine.UI;
using static Parts;

/// <summary>
/// The "main" scene: the game's lasting objects, kept over every scene change (DontDestroyOnLoad).
/// </summary>
public static class MainScene
{
    /// <summary>The worlds: name, level scenes in play order, match end scene.</summary>
    public static readonly string[][] Worlds =
    {
        new[] { "Meadow", "meadow-end", "race-1", "race-2", "mushrooms" },
        new[] { "Coast", "coast-end", "water", "paper-boy", "infinite" },
        new[] { "City", "city-end", "coins", "joust", "lose-at-end" },
        new[] { "Remix", "remix-end", "soccer", "remix-race", "remix-coins" },
    };

    /// <summary>
    /// Indexed by player number 0 to 3; BuildPlayers reads exactly four entries.
    /// </summary>
    static readonly string[] PlayerNames = { "Bat", "Cat", "Rat", "Yak" };

    /// <summary>
    /// Matched to PlayerNames by index. Each colour becomes the player's first colour and tints its
    /// indicator and border.
    /// </summary>
    static readonly Color[] PlayerColors = { new Color(1, 0.3f, 0.3f), new Color(0.3f, 0.5f, 1), new Color(0.3f, 0.9f, 0.3f), new Color(1, 0.8f, 0.2f) };

    /// <summary>Bikes of the shed, in order: name, description and what the bike adds to itself.</summary>
    public static readonly List<KeyValuePair<string, Action<BikeController>>> Bikes = new List<KeyValuePair<string, Action<BikeController>>>
    {
        new KeyValuePair<string, Action<BikeController>>("Cruiser", null),
        new KeyValuePair<string, Action<BikeController>>("Racer", RacerParts),
        new KeyValuePair<string, Action<BikeController>>("Paper Bike", PaperThrower),
    };

    /// <summary>The racer's bumper scores its rider a coin when hit; its frame carries a GravityItem.</summary>
    static void RacerParts(BikeController bike)
    {
        // The bumper hangs on the bike's Front piece, which sits at the end the bike rides
        // towards.
        Add<BoxCollider>("Bumper", bike.Front.transform).gameObject.AddComponent<ScoreForOwnedPlayer>();
        bike.Frame.AddComponent<GravityItem>();
    }

    /// <summary>The paper boy's newspaper thrower, facing the way the bike rides.</summary>
    static void PaperThrower(BikeController bike)
    {
        GameObject thrower = Obj("NewspaperThrower", bike.Frame.transform, new Vector3(0, 0.5f, 0));
        // Turned half round about y so its forward points along -z, the way the bike rides.
        // ThrowFrom, one unit forward locally, therefore lies toward the bike's front.
        thrower.transform.localRotation = Quaternion.Euler(0, 180, 0);
        thrower.AddComponent<Rigidbody>();
        thrower.AddComponent<AudioSource>();
        NewspaperThrower paper = thrower.AddComponent<NewspaperThrower>();
        paper.ThrowFrom = Obj("ThrowFrom", thrower.transform, new Vector3(0, 0.5f, 1)).transform;
        paper.Gun = Block("Gun", thrower.transform, Vector3.zero, Vector3.one * 0.3f).transform;
        paper.ShootSound = Clip("throw");
        paper.ChargeUpBar = Rect("ChargeUpBar", thrower.transform).gameObject.AddComponent<FillBar>();
        paper.ChargeUpBar.Fill = Picture("Fill", paper.ChargeUpBar.transform, Color.white);
        paper.NewspaperPrefab = Prefab("Newspaper", p =>
        {
            Newspaper newspaper = p.AddComponent<Newspaper>();
            p.AddComponent<Rigidbody>();
            newspaper.AirCollider = p.AddComponent<BoxCollider>();
            newspaper.GroundCollider = p.AddComponent<SphereCollider>();
            // The sphere collider starts off, so the box is the paper's only collider when it is
            // thrown.
            newspaper.GroundCollider.enabled = false;
        }).GetComponent<Newspaper>();
    }

    public static void Build()
    {
        // Each builder returns an unparented root for Keep; DontDestroyOnLoad only applies to root
        // objects.
        Keep(BuildGame().gameObject);

        LevelController levelController = Add<LevelController>("LevelController");
        foreach (string[] w in Worlds)
        {
            World world = Add<World>(w[0], levelController.transform);
            world.Name = w[0];
            world.MatchEndScene = w[1];
            // Drops the name and end scene, so Meadow's LevelNames are race-1, race-2 and
            // mushrooms.
            world.LevelNames = new List<string>(w).GetRange(2, w.Length - 2);
        }
        Keep(levelController.gameObject);

        Keep(BuildPlayers().gameObject);
        Keep(BuildMusic().gameObject);
        Keep(BuildUI().gameObject);

        BikeShed shed = Add<BikeShed>("BikeShed");
        // Shed bikes keep the order of Bikes, so index 1 is the Racer.
        shed.Bikes = Bikes.ConvertAll(b => Bike(b.Key, b.Value)).ToArray();
        shed.BobbleHeads = new[] { BobbleHead("Bear Head"), BobbleHead("Duck Head") };
        Keep(shed.gameObject);

        Keep(Add<PlayerRecordManager>("PlayerRecordManager").gameObject);
        Keep(Add<MusicalManager>("MusicalManager").gameObject);
        Keep(Add<GhostPlayback>("GhostPlayback").gameObject);
    }

    static void Keep(GameObject root)
    {
        UnityEngine.Object.DontDestroyOnLoad(root);
    }

    static Game BuildGame()
    {
        Game game = Add<Game>("Game");
        game.gameObject.AddComponent<AudioSource>();
        game.ScoreWinSound = Clip("score-win");
        game.ScoreCoinSound = Clip("score-coin");
        game.LevelIntro = Clip("level-intro", 2);
        game.VictoryIntro = Clip("victory-intro", 2);
        game.VictoryLoop = Clip("victory-loop", 8);
        game.MenuSelectSound = Clip("menu-select");
        game.ScreenShakePrefab = Prefab("ScreenShake", p => p.AddComponent<ScreenShake>().Shader = Shader.Find("ScreenShake"));
        game.LevelSelectPrefab = Prefab("LevelSelect", p =>
        {
            LevelSelector selector = p.AddComponent<LevelSelector>();
            selector.LevelNameText = Label("LevelName", p.transform, "");
            selector.BestTimeText = Label("BestTime", p.transform, "");
            selector.CoinsText = Label("Coins", p.transform, "");
        });

        // So that a level played on its own can be joined; saved options override the AI mode.
        game.CurrentState = Game.State.Game;
        game.CurrentAIMode = Game.AIMode.Ghosts;
        return game;
    }

    static Players BuildPlayers()
    {
        Players players = Add<Players>("Players");
        players.ActivePlayerList = new List<Player>();
        players.DeathTextPrefab = Prefab("DeathText", p => p.AddComponent<Text>());
        players.PlayerCameraPrefab = Prefab("PlayerCamera", p =>
        {
            // Each player's camera adds its own layer to this; the other players' layers stay unseen.
            p.AddComponent<Camera>().cullingMask = ~(15 << LayerMask.NameToLayer("Player1"));
            // The UI camera is a child of the player camera; Look skips cameras with this name.
            p.AddComponent<BikeCamera>().UICamera = Add<Camera>("UICamera", p.transform);
        });
        players.TutorialPedalPrefab = Prefab("PedalTutorial", p =>
        {
            PeddleTutorial tutorial = p.AddComponent<PeddleTutorial>();
            tutorial.LeftHint = Label("LeftHint", p.transform, "LB").gameObject;
            tutorial.RightHint = Label("RightHint", p.transform, "RB").gameObject;
            tutorial.LeftKeyboardHint = Label("LeftKeyboardHint", p.transform, "A").gameObject;
            tutorial.RightKeyboardHint = Label("RightKeyboardHint", p.transform, "D").gameObject;
        });
        players.BikeSelectorPrefab = Prefab("BikeSelector", p =>
        {
            BikeSelector selector = p.AddComponent<BikeSelector>();
            Set(selector, "NameUI", Label("BikeName", p.transform, ""));
            Set(selector, "DescriptionUI", Label("BikeDescription", p.transform, ""));
        });

        // One coin prefab is shared by all four players.
        GameObject coin = Prefab("Coin", p =>
        {
            p.AddComponent<Coin>();
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<Rigidbody>();
        });

        for (int i = 0; i < 4; i++)
        {
            Player player = Add<Player>("Player" + (i + 1), players.transform);
            // PlayerID is the loop index, so Player1 has ID 0. The "Player" + (i + 1) name is also
            // the layer name the camera mask counts from.
            player.PlayerID = i;
            player.Name = PlayerNames[i];
            player.Colors = new List<Color> { PlayerColors[i], Color.white };
            player.ExclusiveLayerName = "Player" + (i + 1);
            player.CoinPrefab = coin;
            player.gameObject.AddComponent<AudioSource>();
            player.gameObject.AddComponent<SplitscreenPlayer>();
            BuildPlayerUI(player.transform, player.Name, PlayerColors[i]);
        }
        return players;
    }

    static void BuildPlayerUI(Transform player, string name, Color color)
    {
        RectTransform root = Rect("UI", player, false);
        root.gameObject.AddComponent<Canvas>();
        PlayerUI ui = root.gameObject.AddComponent<PlayerUI>();
        ui.NameUI = Label("Name", root, name);
        ui.ScoreUI = Label("Score", root, "0");
        ui.TimeUI = Label("Time", Rect("TimePanel", root, false), "");
        ui.ReadyCountdownUI = Label("Countdown", root, "", false);
        ui.IndicatorUI = Picture("Indicator", root, color).rectTransform;
        // The indicator starts hidden.
        ui.IndicatorUI.GetComponent<Image>().enabled = false;
        ui.ReadyUI = Label("Ready", root, "Ready!", false).rectTransform;
        ui.QuitUI = Label("Quit", root, "Hold to leave", false).rectTransform;
        ui.FadeUI = Picture("Fade", root, Color.clear, false).rectTransform;
        ui.FadeWhiteUI = Picture("FadeWhite", root, new Color(1, 1, 1, 0), false).rectTransform;
        ui.BorderUI = Picture("Border", root, color).rectTransform;
        ui.BellUI = Label("Bell", root, "Ding ding!", false).rectTransform;
        // Only the name label and the border take the player's colour.
        ui.PlayerColorGraphics = new Graphic[] { ui.NameUI, ui.BorderUI.GetComponent<Image>() };

        ui.RoundEndUI = Rect("RoundEnd", root, false);
        RoundEndUI roundEnd = ui.RoundEndUI.gameObject.AddComponent<RoundEndUI>();
        roundEnd.WinOrLoseText = Label("WinOrLose", ui.RoundEndUI, "");
        roundEnd.BestTimeText = Label("BestTime", ui.RoundEndUI, "");

        // Makes the selector UI and stores it on PlayerUI in one step; its gamepad and keyboard
        // panels are built beneath it.
        BikeSelectorUI selector = ui.BikeSelectorUI = Rect("BikeSelectorUI", root, false).gameObject.AddComponent<BikeSelectorUI>();
        selector.LeftArrow = Label("LeftArrow", selector.transform, "<").rectTransform;
        selector.LeftArrow.gameObject.AddComponent<Animation>();
        selector.RightArrow = Label("RightArrow", selector.transform, ">").rectTransform;
        selector.RightArrow.gameObject.AddComponent<Animation>();
        selector.ControlsChangedAnimator = selector.gameObject.AddComponent<Animator>();
        selector.ControlSchemeText = Label("ControlScheme", selector.transform, "");
        selector.ControlsGamepad = Rect("ControlsGamepad", selector.transform).gameObject;
        selector.ControlsKeyboard = Rect("ControlsKeyboard", selector.transform).gameObject;
        Label("Keys", selector.ControlsKeyboard.transform, "A/D pedal, arrows lean, S reverse, B bell");
        CycleObjects schemes = Rect("Schemes", selector.ControlsGamepad.transform).gameObject.AddComponent<CycleObjects>();
        // One label per control scheme name, in Player.ControlSchemeNames order, for CycleObjects
        // to step through.
        schemes.Objects = Array.ConvertAll(Player.ControlSchemeNames, n => Label(n, schemes.transform, "Pedal with " + n).gameObject);
    }

    static Music BuildMusic()
    {
        Music music = Add<Music>("Music");
        music.gameObject.AddComponent<AudioSource>();
        music.gameObject.AddComponent<AudioLowPassFilter>();
        // Enum.GetValues returns the values sorted, so there is one track per TrackName, in value
        // order.
        foreach (Music.TrackName name in Enum.GetValues(typeof(Music.TrackName)))
        {
            // BPM rises by 10 per enum value from 90, so a TrackName of value 2 gets 110. The
            // scale curve starts at 1.2 and settles at 1 from halfway on.
            music.Tracks.Add(new Music.Track
            {
                Name = name.ToString(),
                Audio = Clip(name.ToString(), 120),
                BPM = 90 + 10 * (int)name,
                MusicScaleCurve = new AnimationCurve(new Keyframe(0, 1.2f), new Keyframe(0.5f, 1), new Keyframe(1, 1)),
            });
        }
        return music;
    }

    static UIManager BuildUI()
    {
        UIManager ui = Add<UIManager>("UI");
        ui.gameObject.AddComponent<Canvas>();
        ui.JoinPrompt = Label("JoinPrompt", ui.transform, "Press any button to join", false).gameObject;
        ui.PauseScreenImage = Picture("PauseScreen", ui.transform, new Color(0, 0, 0, 0.2f / 1.2f), false);
        Label("Paused", ui.PauseScreenImage.transform, "Paused");
        Image quitFade = Picture("QuitFade", ui.transform, Color.clear, false);
        Label("QuitText", quitFade.transform, "Hold to quit");
        ui.QuitFade = quitFade.gameObject;
        ui.LevelPanel = Rect("LevelPanel", ui.transform, false).gameObject;
        ui.LevelNameText = Label("LevelName", ui.LevelPanel.transform, "");
        return ui;
    }

    /// <summary>A bike as BikeController needs it; its front is towards -z, where it rides.</summary>
    static GameObject Bike(string name, Action<BikeController> extra)
    {
        // Everything is built inside the prefab callback, so every bike has the same layout and
        // only extra differs.
        return Prefab(name, p =>
        {
            BikeController bike = p.AddComponent<BikeController>();
            p.AddComponent<BikeBreaks>();
            bike.Name = name;
            bike.Description = "A " + name.ToLower() + " that gets you where you need to go";
            bike.bell1 = Clip("bell1");
            bike.bell2 = Clip("bell2");

            // The frame is 1.6 long and spans z -0.8 to 0.8. Its ends line up with the Front piece
            // and the tires at z -0.8 and 0.8.
            bike.Frame = Block("Frame", p.transform, new Vector3(0, 1, 0), new Vector3(0.3f, 0.6f, 1.6f));
            bike.Frame.AddComponent<Rigidbody>();
            bike.Frame.AddComponent<AudioSource>().clip = Clip("rolling");
            bike.Frame.AddComponent<Splitscreen3DAudio>();
            bike.SeatAttachPoint = Obj("Seat", bike.Frame.transform, new Vector3(0, 0.5f, 0.3f)).transform;
            bike.WeaponAttachPoint = Obj("Weapon", bike.Frame.transform, new Vector3(0, 0.3f, -0.8f));
            bike.LeftPedal = Block("LeftPedal", bike.Frame.transform, new Vector3(-0.2f, -0.4f, 0), new Vector3(0.1f, 0.05f, 0.2f));
            bike.RightPedal = Block("RightPedal", bike.Frame.transform, new Vector3(0.2f, -0.4f, 0), new Vector3(0.1f, 0.05f, 0.2f));

            bike.Front = Block("Front", p.transform, new Vector3(0, 1.2f, -0.8f), new Vector3(0.6f, 0.1f, 0.1f));
            bike.Front.AddComponent<Rigidbody>();
            // The Front piece steers on a hinge joined to the frame's body, limited to 30 either
            // way.
            bike.SteeringHinge = bike.Front.AddComponent<HingeJoint>();
            bike.SteeringHinge.connectedBody = bike.Frame.GetComponent<Rigidbody>();
            bike.SteeringHinge.limits = new JointLimits { min = -30, max = 30 };

            // The back tire is at +z and the front at -z because the bike rides towards -z.
            // TireCollisionChecks keeps that back-then-front order, and Look reads BackTires[0].
            GameObject back = Tire("BackTire", p.transform, 0.8f);
            GameObject front = Tire("FrontTire", p.transform, -0.8f);
            bike.BackTires.Add(back);
            bike.FrontTires.Add(front);
            bike.TireCollisionChecks = new[] { back.GetComponent<CollisionChecker>(), front.GetComponent<CollisionChecker>() };

            // Named after the bike plus " Ghost", the suffix Look searches for on ghost instances.
            bike.GhostPrefab = Prefab(name + " Ghost", g => g.AddComponent<MeshRenderer>().sharedMaterial = Mat("Ghost"));
            // Extras run last so they can attach to Frame and Front, which exist by then.
            // Cruiser's null extra adds nothing.
            extra?.Invoke(bike);
        });
    }

    static GameObject Tire(string name, Transform bike, float z)
    {
        GameObject tire = Obj(name, bike, new Vector3(0, 0.5f, z));
        tire.AddComponent<MeshFilter>().sharedMesh = Mesh(new Vector3(0.1f, 1, 1));
        tire.AddComponent<MeshRenderer>().sharedMaterial = Mat("Rubber");
        tire.AddComponent<NoBikeColor>();
        tire.AddComponent<SphereCollider>();
        tire.AddComponent<Rigidbody>();
        // Each tire gets its own rigidbody and the CollisionChecker that TireCollisionChecks
        // reads.
        tire.AddComponent<CollisionChecker>();
        return tire;
    }

    static BobbleHead BobbleHead(string name)
    {
        return Prefab(name, p =>
        {
            Block("Head", p.transform, Vector3.up * 0.3f, Vector3.one * 0.4f).AddComponent<Rigidbody>();
            // The head is a child block with its own rigidbody; the FixedJoint added to the root
            // is handed to BobbleHead as RootJoint.
            p.AddComponent<BobbleHead>().RootJoint = p.AddComponent<FixedJoint>();
        }).GetComponent<BobbleHead>();
    }
}
