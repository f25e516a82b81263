// Stand-in for the Rewired input plug-in: players read actions from player 0's keyboard (the key table) and a pad per player.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Each player keeps this frame's and last frame's action values. BeginFrame rebuilds them from
    /// the pad buttons set through SetButton and, for player 0 only, from the key table. Button and
    /// axis queries compare those two snapshots.
    /// </summary>
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }

    public static class ReInput
    {
        /// <summary>
        /// Always true here, unlike Rewired, which reports false until its input manager has
        /// initialized.
        /// </summary>
        public static bool isReady { get { return true; } }

        public static PlayerHelper players { get; } = new PlayerHelper();

        internal static void BeginFrame()
        {
            foreach (Player p in players.all.Values)
            {
                p.BeginFrame();
            }
        }

        internal static void Reset()
        {
            players.all.Clear();
        }

        public sealed class PlayerHelper
        {
            internal Dictionary<int, Player> all = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!all.TryGetValue(playerId, out Player p))
                {
                    all[playerId] = p = new Player(playerId);
                }
                return p;
            }
        }
    }

    public sealed class Player
    {
        /// <summary>Player 0's keyboard: each action's keys, with the axis value a key gives.</summary>
        static readonly Dictionary<string, KeyValuePair<KeyCode, float>[]> KeyTable = new Dictionary<string, KeyValuePair<KeyCode, float>[]>
        {
            { "Menu Up", Keys(KeyCode.UpArrow, 1) },
            { "Menu Down", Keys(KeyCode.DownArrow, 1) },
            { "Menu Left", Keys(KeyCode.LeftArrow, 1) },
            { "Menu Right", Keys(KeyCode.RightArrow, 1) },
            { "Menu Enter", Keys(KeyCode.Return, 1) },
            { "Menu Back", Keys(KeyCode.Escape, 1) },
            { "Menu Option", Keys(KeyCode.Tab, 1) },
            { "Menu Sub Up", Keys(KeyCode.PageUp, 1) },
            { "Menu Sub Down", Keys(KeyCode.PageDown, 1) },
            { "Menu Sub Left", Keys(KeyCode.Home, 1) },
            { "Menu Sub Right", Keys(KeyCode.End, 1) },
            { "Peddle Left", Keys(KeyCode.A, 1) },
            { "Peddle Right", Keys(KeyCode.D, 1) },
            { "Lean", Keys(KeyCode.LeftArrow, -1, KeyCode.RightArrow, 1) },
            { "Pitch", Keys(KeyCode.UpArrow, 1, KeyCode.DownArrow, -1) },
            { "Reverse", Keys(KeyCode.S, 1) },
            { "Bell", Keys(KeyCode.B, 1) },
            { "Suicide", Keys(KeyCode.K, 1) },
            { "Pause", Keys(KeyCode.P, 1) },
            { "PauseQuit", Keys(KeyCode.Q, 1) },
            { "Throw Left", Keys(KeyCode.Z, 1) },
            { "Throw Right", Keys(KeyCode.X, 1) },
            { "ToolMenu", Keys(KeyCode.E, 1) },
            { "CameraForward", Keys(KeyCode.W, 1, KeyCode.S, -1) },
            { "CameraStrafe", Keys(KeyCode.D, 1, KeyCode.A, -1) },
            { "CameraMoveUp", Keys(KeyCode.R, 1) },
            { "CameraMoveDown", Keys(KeyCode.F, 1) },
            { "CameraYaw", Keys(KeyCode.LeftArrow, -1, KeyCode.RightArrow, 1) },
            { "CameraPitch", Keys(KeyCode.UpArrow, 1, KeyCode.DownArrow, -1) },
            { "PlaceObject", Keys(KeyCode.Space, 1) },
            { "RotateObject90", Keys(KeyCode.G, 1) },
            { "NextObject", Keys(KeyCode.N, 1) },
            { "PreviousObject", Keys(KeyCode.M, 1) },
        };

        static KeyValuePair<KeyCode, float>[] Keys(KeyCode key, float value, KeyCode key2 = KeyCode.None, float value2 = 0)
        {
            return key2 == KeyCode.None
                ? new[] { new KeyValuePair<KeyCode, float>(key, value) }
                : new[] { new KeyValuePair<KeyCode, float>(key, value), new KeyValuePair<KeyCode, float>(key2, value2) };
        }

        readonly int id;
        readonly Dictionary<string, bool> padButtons = new Dictionary<string, bool>();
        Dictionary<string, float> now = new Dictionary<string, float>();
        Dictionary<string, float> before = new Dictionary<string, float>();
        bool anyPadDown;
        HashSet<string> padBefore = new HashSet<string>();

        internal Player(int id)
        {
            this.id = id;
        }

        public ControllerHelper controllers { get; } = new ControllerHelper();

        /// <summary>Stand-in only: holds or lets go of an action's button on this player's pad.</summary>
        public void SetButton(string action, bool held)
        {
            padButtons[action] = held;
        }

        internal void BeginFrame()
        {
            before = now;
            now = new Dictionary<string, float>();
            HashSet<string> padNow = new HashSet<string>();
            foreach (KeyValuePair<string, bool> b in padButtons)
            {
                if (b.Value)
                {
                    now[b.Key] = 1;
                    padNow.Add(b.Key);
                }
            }
            if (id == 0)
            {
                foreach (KeyValuePair<string, KeyValuePair<KeyCode, float>[]> action in KeyTable)
                {
                    foreach (KeyValuePair<KeyCode, float> key in action.Value)
                    {
                        if (Input.GetKey(key.Key))
                        {
                            now[action.Key] = Value(action.Key) + key.Value;
                        }
                    }
                }
            }
            anyPadDown = !padNow.IsSubsetOf(padBefore);
            padBefore = padNow;
        }

        float Value(string action)
        {
            return now.TryGetValue(action, out float v) ? v : 0;
        }

        static bool Held(Dictionary<string, float> state, string action)
        {
            return state.TryGetValue(action, out float v) && v != 0;
        }

        public bool GetButton(string actionName) { return Held(now, actionName); }
        public bool GetButtonDown(string actionName) { return Held(now, actionName) && !Held(before, actionName); }
        public bool GetButtonUp(string actionName) { return !Held(now, actionName) && Held(before, actionName); }
        public float GetAxis(string actionName) { return Mathf.Clamp(Value(actionName), -1, 1); }

        /// <summary>Any key of the keyboard (player 0) or any button of the pad went down this frame.</summary>
        public bool GetAnyButtonDown()
        {
            return anyPadDown || (id == 0 && Input.anyKeyDown);
        }

        public sealed class ControllerHelper
        {
            public MapHelper maps { get; } = new MapHelper();
        }

        public sealed class MapHelper
        {
            /// <summary>
            /// Both overloads do nothing, so actions keep reading input while their maps are meant
            /// to be off, unlike Rewired, where disabled maps give no input.
            /// </summary>
            public void SetMapsEnabled(bool state, string categoryName)
            {
            }

            public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName)
            {
            }
        }
    }
}
