/*
 * Tracks every Player found under this object and the subset currently playing, capped at four.
 * AddPlayer and RemovePlayer flip a player's Active flag, update the list, then call
 * UpdateViewport. UpdateViewport builds or destroys each player's camera, wires its UI canvas and
 * split-screen slot, and chooses whether the level's own camera renders. PlayersChanged fires
 * after each join or leave. HidePlayerViewports and ShowPlayerViewports toggle Active flags
 * without changing list membership, so cameras come and go while the roster stays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Players : Singleton<Players>
{
    public GameObject DeathTextPrefab;


    public GameObject PlayerCameraPrefab;
    public GameObject TutorialPedalPrefab;
    public GameObject BikeSelectorPrefab;

    [HideInNormalInspector]
    public Player[] PlayerList;

    [HideInNormalInspector]
    public List<Player> ActivePlayerList;

    public static event Action PlayersChanged;

    public bool SinglePlayer { get { return ActivePlayerList.Count == 1; } }
    public bool NoPlayers { get { return ActivePlayerList.Count == 0; } }
    public bool AIPlaying { get; private set; }

    [System.NonSerialized()]
    public string[] TotalBurns = new string[]
    {"Total Burn", "Wipeout!", "God damnit", "Bicycles!", "WTF", "Ugh", "Poor show", "Finally", "Oops",
     "Pow!", "Biff!", "Wham!", "Blasted", "8/10", "2/10", "10/10", ":(", "D:" , "Mild", "Weak", "Nice try", "MVP",
     "lol", "Poop", "Whyyy", "Keep trying!", "Chin up!", "Cheers!", "Brutal", "Good one!", "sicknasty", "rekt", "dead.com", "dumb", "super dead",
     "wow!", "haha", "#blessed", "good run!", "Savage!", "Aw man", "Dang", "Shoot", "Whoops", "Physics!", "classic bicycle", "k", "Oh good!", "same",
     "graphic", "NSFW", "scary", "chain yanked", "spooky", "on your left", "dislike", "vicious cycle", "flat tire?", "Recycle!", "Moop"
    };

    void Awake()
    {
        // GetComponentsInChildren skips inactive objects by default, so a Player on an inactive
        // child at Awake is not collected. UpdateViewport walks this array, not the active list.
        PlayerList = gameObject.GetComponentsInChildren<Player>();
    }

    public void AddPlayer(Player player)
    {
        // An already-active player or a fifth joiner is ignored, so the list never holds
        // duplicates or more than four entries.
        if ( player.Active || ActivePlayerList.Count == 4 ) return;

        // Active must be set before UpdateViewport, which only builds a camera for players whose
        // flag is on. OnActivate then runs with that camera in place.
        player.Active = true;

        ActivePlayerList.Add(player);
        UpdateViewport();

        player.OnActivate();

        if ( PlayersChanged != null ) PlayersChanged();
    }

    public void RemovePlayer(Player player)
    {
        if ( !player.Active ) return;

        // Clearing the flag first lets UpdateViewport's second pass destroy this player's camera
        // and hide its UI.
        player.Active = false;

        ActivePlayerList.Remove(player);
        player.GetComponent<SplitscreenPlayer>().Leave();
        UpdateViewport();

        player.OnDeactivate();

        if ( PlayersChanged != null ) PlayersChanged();
    }

    public void ResetPlayerCoins()
    {
        for ( int i = 0; i < ActivePlayerList.Count; i++ )
        {
            ActivePlayerList[i].Coins = 0;
        }
    }

    public void ResetAllPlayers()
    {
        for ( int i = 0; i < ActivePlayerList.Count; i++ )
        {
            // Die runs before Reset for each active player.
            ActivePlayerList[i].Die();
            ActivePlayerList[i].Reset();
        }
    }

    /// <summary>
    /// Takes index 0 each time because each successful RemovePlayer takes that entry out and shifts
    /// the rest down.
    /// </summary>
    public void RemoveAllPlayers()
    {
        while ( ActivePlayerList.Count > 0 ) RemovePlayer(ActivePlayerList[0]);
    }

    public void RespawnAllPlayers()
    {
        for ( int i = 0; i < ActivePlayerList.Count; i++ )
        {
            ActivePlayerList[i].Respawn();
        }
    }

    /// <summary>
    /// Turns the flags off without leaving the active list. UpdateViewport then destroys these
    /// cameras and hides the UIs, while SinglePlayer, NoPlayers and the level camera check still
    /// count these players.
    /// </summary>
    public void HidePlayerViewports()
    {
        for ( int i = 0; i < ActivePlayerList.Count; i++ )
        {
            ActivePlayerList[i].Active = false;
        }
        UpdateViewport();
    }

    /// <summary>
    /// Reverses HidePlayerViewports: with the flags back on, UpdateViewport builds fresh cameras
    /// and joins human players to the split screen again.
    /// </summary>
    public void ShowPlayerViewports()
    {
        for ( int i = 0; i < ActivePlayerList.Count; i++ )
        {
            ActivePlayerList[i].Active = true;
        }
        UpdateViewport();
    }

    /// <summary>
    /// Makes two passes over PlayerList. The first sets up every Active player.
    /// SplitscreenPlayer.UpdateViewports runs next, and the second pass tears down the cameras and
    /// UI of inactive players.
    /// </summary>
    public void UpdateViewport()
    {
        // Recomputed on every call: true only when at least one Active player is AI controlled.
        AIPlaying = false;

        for ( int i = 0; i < PlayerList.Length; i++ )
        {
            var player = PlayerList[i];
            if ( player.Active )
            {
                // Cameras are made lazily and reused while the player stays active.
                if ( player.Camera == null )
                {
                    player.Camera = Instantiate(PlayerCameraPrefab).GetComponent<Camera>();
                    player.BikeCamera = player.Camera.GetComponent<BikeCamera>();
                    player.BikeCamera.FollowPlayer = player;
                    player.Camera.transform.parent = Level.Current.transform;
                    // Adds the player's own layer to its camera's culling mask. For layer index 9
                    // this ORs in 1 << 9 = 512, so objects placed on that layer show only in
                    // cameras that carry the bit.
                    player.Camera.cullingMask |= 1 << LayerMask.NameToLayer(player.ExclusiveLayerName);

                    player.GetComponent<SplitscreenPlayer>().PlayerCamera = player.Camera;
                    // AI players get the camera handed to their SplitscreenPlayer but never join
                    // the split screen.
                    if ( !player.AIControlled )
                    {
                        player.GetComponent<SplitscreenPlayer>().Join();
                    }
                }

                player.UI.GetComponent<Canvas>().worldCamera = player.Camera.GetComponent<BikeCamera>().UICamera;
                // Puts the canvas plane 0.02 units in front of that UI camera.
                player.UI.GetComponent<Canvas>().planeDistance = 0.02f;

                //Headless mode, no UI, no rendering, speedy AI simulation :)
                if ( player.AIControlled )
                {
                    player.Camera.GetComponent<BikeCamera>().DisableRendering();
                    AIPlaying = true;
                }
                else
                {
                    player.Camera.GetComponent<BikeCamera>().EnableRendering();
                    player.UI.gameObject.SetActive(true);
                }

                SplitscreenPlayer splitscreenPlayer = player.GetComponent<SplitscreenPlayer>();
                // Anchors and pivots the indicator on the corner pointing toward the screen
                // centre. TopLeft uses (1, 0), the bottom-right corner; TopRight uses (0, 0),
                // BottomRight (0, 1) and BottomLeft (1, 1).
                if ( splitscreenPlayer.CurrentSide == SplitscreenPlayer.Side.TopLeft )
                {
                    player.UI.IndicatorUI.anchorMin = new Vector2(1.0f, 0.0f);
                    player.UI.IndicatorUI.anchorMax = player.UI.IndicatorUI.anchorMin;
                    player.UI.IndicatorUI.pivot = new Vector3(1.0f, 0.0f);
                    player.UI.IndicatorUI.anchoredPosition = Vector3.zero;
                }
                else if ( splitscreenPlayer.CurrentSide == SplitscreenPlayer.Side.TopRight )
                {
                    player.UI.IndicatorUI.anchorMin = new Vector2(0.0f, 0.0f);
                    player.UI.IndicatorUI.anchorMax = player.UI.IndicatorUI.anchorMin;
                    player.UI.IndicatorUI.pivot = new Vector3(0.0f, 0.0f);
                    player.UI.IndicatorUI.anchoredPosition = Vector3.zero;
                }
                else if ( splitscreenPlayer.CurrentSide == SplitscreenPlayer.Side.BottomRight )
                {
                    player.UI.IndicatorUI.anchorMin = new Vector2(0.0f, 1.0f);
                    player.UI.IndicatorUI.anchorMax = player.UI.IndicatorUI.anchorMin;
                    player.UI.IndicatorUI.pivot = new Vector3(0.0f, 1.0f);
                    player.UI.IndicatorUI.anchoredPosition = Vector3.zero;
                }
                else if ( splitscreenPlayer.CurrentSide == SplitscreenPlayer.Side.BottomLeft )
                {
                    player.UI.IndicatorUI.anchorMin = new Vector2(1.0f, 1.0f);
                    player.UI.IndicatorUI.anchorMax = player.UI.IndicatorUI.anchorMin;
                    player.UI.IndicatorUI.pivot = new Vector3(1.0f, 1.0f);
                    player.UI.IndicatorUI.anchoredPosition = Vector3.zero;
                }
            }
        }

        // Runs after the Join calls above and before inactive cameras are destroyed.
        SplitscreenPlayer.UpdateViewports();

        for ( int i = 0; i < PlayerList.Length; i++ )
        {
            var player = PlayerList[i];
            if ( !player.Active )
            {
                // Unity's bool conversion skips players that never had a camera or whose camera is
                // already destroyed.
                if ( player.Camera )
                {
                    Destroy(player.Camera.gameObject);
                }
                player.UI.gameObject.SetActive(false);
            }
        }


        //Enable the main camera for rendering for things like maps
        if ( Level.Current != null && !Level.Current.SpawnImmediately )
        {
            // Uses the list count, not the Active flags, so hidden players keep the level camera
            // off. Levels with SpawnImmediately are left alone.
            if ( ActivePlayerList.Count > 0 ) Level.Current.Camera.enabled = false;
            else Level.Current.Camera.enabled = true;
        }
    }
}
