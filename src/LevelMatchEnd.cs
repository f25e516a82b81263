/*
 * End-of-match scene that ranks active players by score and places them on podium spawns with
 * their final scores. It then waits for the winner to press Bell twice: the first press unfreezes
 * everyone, and the second returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Rewired;

public class LevelMatchEnd : Level
{
    public SpawnPoint[] PlacementSpawns;
    public UnityEngine.UI.Text[] ScoreText;

    public Waypoint[] CameraWaypoints;
    public GameObject[] DestroyIfNoPlayer;

    public Waypoint FirstWaypoint;

    protected override void Start()
    {
        base.Start();

        if (Singleton<Game>.Instance == null)
        {
            return;
        }

        List<Player> orderedPlayers = new List<Player>(Singleton<Players>.Instance.ActivePlayerList);

        // Sorts in descending order: b.Score - a.Score is negative when a has more points, so a
        // comes first.
        orderedPlayers.Sort(new Comparison<Player>((a, b) => { return b.Score - a.Score; }));

        Debug.Log(orderedPlayers.Count);

        for (int i = 0; i < orderedPlayers.Count; i++)
        {
            Player player = orderedPlayers[i];
            player.Respawn(PlacementSpawns[i]);
            ScoreText[i].text = string.Format("Final Score {0}", player.Score);

            Singleton<Game>.Instance.CurrentState = Game.State.Game;
        }

        // Waypoints and decorations beyond the player count are destroyed, and the last remaining
        // waypoint loops back to FirstWaypoint. Example: with 3 players, index 3 and above are
        // removed and CameraWaypoints[2] links to FirstWaypoint.
        for (int i = 0; i < CameraWaypoints.Length; i++)
        {
            if(i >= orderedPlayers.Count)
            {
                Destroy(CameraWaypoints[i].gameObject);
                Destroy(DestroyIfNoPlayer[i]);
            }
        }

        int index = orderedPlayers.Count - 1;
        CameraWaypoints[index].NextWaypoint = FirstWaypoint;
    }

    public override void LevelUpdate()
    {
        // Players are frozen once, on the first update, so they hold their podium spots.
        if (frozen == false && Singleton<Game>.Instance != null)
        {
            for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
            {
                Singleton<Players>.Instance.ActivePlayerList[i].Freeze();
            }
            frozen = true;
        }

        // This check runs before MoveToSecondPhase is called, so the first Bell press only starts
        // the second phase and a later press ends the match.
        if (movedToSecondPhase && Singleton<Game>.Instance && Singleton<Game>.Instance.WinningPlayer && Singleton<Game>.Instance.WinningPlayer.PlayerInput.GetButtonDown("Bell"))
        {
            gloatingComplete = true;
        }

        if (Singleton<Game>.Instance && Singleton<Game>.Instance.WinningPlayer && Singleton<Game>.Instance.WinningPlayer.PlayerInput.GetButtonDown("Bell"))
        { 
            MoveToSecondPhase();
        }

        // Ends the round, clears every player and goes back to the main menu.
        if (gloatingComplete)
        {
            Singleton<Game>.Instance.RoundStarted = false;
            Singleton<Players>.Instance.ResetAllPlayers();
            Singleton<Players>.Instance.RemoveAllPlayers();
            Singleton<Game>.Instance.StartMainMenu();
        }
    }

    public override string GetLevelTypeName()
    {
        return "you shouldn't be looking at this";
    }

    private void MoveToSecondPhase()
    {
        movedToSecondPhase = true;
        // Turns off the level's Camera when the second phase starts.
        Camera.enabled = false;

        for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
        {
            Singleton<Players>.Instance.ActivePlayerList[i].Unfreeze();
        }
    }

    private bool gloatingComplete;
    private bool movedToSecondPhase;

    bool frozen = false;
}
