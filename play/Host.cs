/*
 * Drives the game from a text console: Run splits a command line and turns it into simulated key
 * or pad input, reported physics contacts, waiting, or a text snapshot of the screen. Every input
 * goes through Press or the collider Touch. Each sets a state and then steps the game with Frames,
 * so a command's effect has happened by the time it returns. Frames is the only place that
 * advances time; it calls AfterFrame after each frame and stops early once a quit is requested.
 * Look only reads the scenes, game, menus, texts and players.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The console's commands, as the engine and a player would do them: keys and pads pressed,
/// contacts reported, time passing, and what the screen shows.
/// </summary>
public static class Host
{
    /// <summary>Called after every frame; the program uses it to keep about 60 frames a second.</summary>
    public static Action AfterFrame;

    /// <summary>
    /// Steps the player loop count times. A zero or negative count runs nothing, and once
    /// Application.QuitRequested turns true the remaining frames are skipped.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Application.QuitRequested; i++)
        {
            PlayerLoop.RunFrame();
            AfterFrame?.Invoke();
        }
    }

    public static void Wait(float seconds)
    {
        // Rounds up to whole frames. The 0.001 taken off keeps float error from adding a frame
        // when seconds is an exact multiple: a quotient of 5.0000001 gives 5 frames rather than 6,
        // while 5.4 still gives 6.
        Frames(Mathf.CeilToInt(seconds / PlayerLoop.FrameTime - 0.001f));
    }

    /// <summary>Runs one command from its next frame on; returns what it prints.</summary>
    public static string Run(string line)
    {
        // Empty entries are removed, so extra spacing is harmless. Rest rejoins every word after
        // the first with single spaces, so multi-word names survive.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        string rest = string.Join(" ", words.Skip(1));
        // The first word picks the command. Any word that isn't a command is taken as a key name
        // and tapped, and the words after it are ignored.
        switch (words[0])
        {
            case "look":
                return Look();
            case "wait":
                float seconds;
                // Invariant culture makes "wait 1.5" mean one and a half seconds whatever the
                // machine's locale. A non-number prints the usage and runs no frames.
                if (!float.TryParse(rest, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out seconds))
                {
                    return "usage: wait SECONDS";
                }
                Wait(seconds);
                return "";
            case "pad":
                return Pad(words, 1, true, true);
            case "touch":
                // The target name is everything from the third word on, so only that last name may
                // hold spaces. The first name of the two-name form is a single word.
                if (words.Length < 3)
                {
                    return "usage: touch N NAME, touch NAME NAME";
                }
                string name = string.Join(" ", words.Skip(2));
                int player;
                // A numeric second word is a player index, so "touch 0 Coin" touches player 0's
                // bike to a Coin; any other word is the first collider name.
                if (int.TryParse(words[1], out player))
                {
                    return Touch(player, name);
                }
                return Touch(words[1], name);
            case "hold":
            case "release":
                bool held = words[0] == "hold";
                // Hold and release never tap, so the state set here stays until the opposite
                // command. "hold pad 1 Jump" reads the player number from the third word.
                if (words.Length > 1 && words[1] == "pad")
                {
                    return Pad(words, 2, held, false);
                }
                return Key(rest, held, false);
            default:
                return Key(words[0], true, true);
        }
    }

    static string Key(string name, bool held, bool tap)
    {
        KeyCode key;
        // Key names match KeyCode ignoring case, so "space" and "Space" both work. Anything else
        // is reported as unknown and no frame runs.
        if (!Enum.TryParse(name, true, out key))
        {
            return "unknown command or key: " + name;
        }
        return Press(h => Input.SetKey(key, h), held, tap);
    }

    static string Pad(string[] words, int at, bool held, bool tap)
    {
        int player;
        // Needs the player number at index at and at least one word after it. The action is every
        // later word, so "pad 0 Lean Left" sets action "Lean Left" for player 0.
        if (words.Length < at + 2 || !int.TryParse(words[at], out player))
        {
            return "usage: pad N ACTION";
        }
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(player);
        string action = string.Join(" ", words.Skip(at + 1));
        return Press(h => pad.SetButton(action, h), held, tap);
    }

    /// <summary>Holds or lets go from the next frame; a tap is held for one frame, then let go for one.</summary>
    static string Press(Action<bool> hold, bool held, bool tap)
    {
        // The state is set before the frame so the game sees it during that frame. Without a tap
        // it stays set afterwards, which is how hold works.
        hold(held);
        Frames(1);
        if (tap)
        {
            // A tap lets go and runs a second frame so the game also sees the release; a tap thus
            // costs two frames.
            hold(false);
            Frames(1);
        }
        return "";
    }

    /// <summary>The physics engine's part: player N's bike frame touches the nearest object so named.</summary>
    static string Touch(int player, string name)
    {
        // A missing Players instance and an index past the list both give null, and both are
        // reported as no bike rather than thrown.
        Player rider = Players.Instance != null ? Players.Instance.PlayerList.ElementAtOrDefault(player) : null;
        if (rider == null || rider.Bike == null)
        {
            return "player " + player + " has no bike";
        }
        // Only the bike frame's collider is offered, and colliders belonging to the same rider are
        // dropped, so a bike never touches itself.
        return Touch(new[] { rider.Bike.Frame.GetComponent<Collider>() }, Named(name).Where(c => Player.GetFrom(c.transform) != rider), name);
    }

    /// <summary>The physics engine's part: of the objects so named, the two nearest each other touch.</summary>
    static string Touch(string first, string second)
    {
        Collider[] these = Named(first);
        // The message names the first name if nothing has it, otherwise the second.
        return Touch(these, Named(second), these.Length > 0 ? second : first);
    }

    static Collider[] Named(string name)
    {
        // Instances made from a prefab carry a "(Clone)" suffix, so both spellings match; disabled
        // colliders are left out.
        return UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => (c.name == name || c.name == name + "(Clone)") && c.enabled).ToArray();
    }

    /// <summary>The nearest pair of these and those touch for one frame, then part for one.</summary>
    static string Touch(IEnumerable<Collider> these, IEnumerable<Collider> those, string missing)
    {
        // Pairs each of these with each of those except itself, and keeps the pair whose
        // transforms are closest. Distance is measured between positions, not collider surfaces.
        var pair = these.SelectMany(a => those.Where(b => b != a), (a, b) => new { a, b })
            .OrderBy(p => Vector3.Distance(p.a.transform.position, p.b.transform.position))
            .FirstOrDefault();
        if (pair == null)
        {
            return "nothing named " + missing;
        }
        Physics.ReportContact(pair.a, pair.b);
        Frames(1);
        // The frame may have destroyed one of the pair, such as a picked-up coin. A destroyed
        // Unity object compares equal to null, so no separation is reported for it.
        if (pair.a != null && pair.b != null)
        {
            Physics.ReportSeparation(pair.a, pair.b);
        }
        Frames(1);
        return "";
    }

    /// <summary>What a screen would show.</summary>
    public static string Look()
    {
        List<string> lines = new List<string>();
        List<string> scenes = new List<string>();
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            scenes.Add(SceneManager.GetSceneAt(i).name);
        }
        lines.Add("scenes: " + string.Join(", ", scenes));

        Game game = Game.Instance;
        if (game != null)
        {
            lines.Add(string.Format("game: {0}, {1}{2}{3}, time scale {4:0.##}", game.CurrentState, game.GameMode,
                game.RoundStarted ? ", round started" : "", game.IsPaused ? ", paused" : "", Time.timeScale));
        }
        if (Music.Instance != null && Music.Instance.CurrentAudioClip != null)
        {
            lines.Add("music: " + Music.Instance.CurrentAudioClip.name);
        }
        // Cameras named UICamera are left out; CameraName adds the viewport rect to split-screen
        // cameras.
        lines.Add("cameras: " + string.Join(", ", Camera.allCameras.Where(c => c.name != "UICamera").Select(CameraName)));

        MenuItemSelector menu = game != null ? game.CurrentMenuSelector as MenuItemSelector : null;
        if (menu != null && menu.isActiveAndEnabled)
        {
            // Index is used to pick from the item components under the selector, so it must count
            // in that same child order.
            lines.Add("selected: " + menu.GetComponentsInChildren<MenuItemBase>()[menu.Index].name);
        }
        LevelSelector levelSelect = game != null ? game.CurrentMenuSelector as LevelSelector : null;
        if (levelSelect != null)
        {
            // Indexes are shown from 1, so WorldIndex 0 and LevelIndex 2 print "world 1, level 3".
            lines.Add(string.Format("selected: world {0}, level {1}", levelSelect.WorldIndex + 1, levelSelect.LevelIndex + 1));
        }

        List<string> texts = UnityEngine.Object.FindObjectsOfType<Text>()
            .Where(t => t.enabled && !string.IsNullOrEmpty(t.text))
            .Select(t => t.text.Replace("\n", " / ")).ToList();
        lines.Add("texts: " + string.Join(" | ", texts));

        // Ghost prefabs are named after their bike plus " Ghost", so an instance such as "Racer
        // Ghost(Clone)" is listed as "ghost: Racer Ghost at" its position.
        foreach (Renderer ghost in UnityEngine.Object.FindObjectsOfType<Renderer>().Where(r => r.name.EndsWith("Ghost(Clone)")))
        {
            lines.Add("ghost: " + ghost.name.Replace("(Clone)", "") + " at " + ghost.transform.position);
        }
        if (Players.Instance != null)
        {
            foreach (Player p in Players.Instance.ActivePlayerList)
            {
                // A player with no bike but a bike selector is shown as still choosing.
                string bike = p.Bike != null ? p.Bike.Name : p.BikeSelector != null ? "choosing" : "none";
                lines.Add(string.Format("player {0} {1}: {2}, {3}, score {4}, coins {5}, bike {6}{7}", p.PlayerID, p.Name,
                    p.Ready ? "ready" : "not ready", p.Alive ? "alive" : "not alive", p.Score, p.Coins, bike, p.Bike != null ? Riding(p.Bike) : ""));
            }
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>What a bike holds of its riding: pedal force, lean and pitch input, reverse, its up, the back tire's speed.</summary>
    static string Riding(BikeController bike)
    {
        // The three-section formats print positives, negatives and zero apart. A value that rounds
        // to zero, such as -0.001, falls to the third section and prints 0, not -0. Up is listed
        // only when it differs from world up, and the tire speed reads BackTires[0], so the bike
        // needs a back tire.
        return string.Format(", pedal {0:0.##;-0.##;0}, lean {1:0.##;-0.##;0}, pitch {2:0.##;-0.##;0}{3}{4}, back tire {5:0.#}",
            bike.CurrentPeddleForce, bike.LeanAxis, bike.PitchAxis, bike.Reverse ? ", reverse" : "",
            bike.CurrentUp != Vector3.up ? ", up " + bike.CurrentUp : "", bike.BackTires[0].GetComponent<Rigidbody>().velocity.magnitude);
    }

    static string CameraName(Camera c)
    {
        Rect r = c.rect;
        string owner = c.transform.parent != null ? c.transform.parent.name + "/" : "";
        // A camera filling the whole screen shows only its name. A split-screen one adds x, y,
        // width and height, such as "Cam [0 0.5 0.5 0.5]" for the top-left quarter.
        return r.width == 1 && r.height == 1 ? owner + c.name : string.Format("{0}{1} [{2:0.##} {3:0.##} {4:0.##} {5:0.##}]", owner, c.name, r.x, r.y, r.width, r.height);
    }
}
