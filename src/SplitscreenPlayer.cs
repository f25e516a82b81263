/*
 * Keeps a static list of joined players in join order. UpdateViewports walks that list, gives each
 * player a Side and a camera viewport from its index and the player count, and then raises
 * OnPlayersChanged. Join, Leave and OnDestroy change only the list, so the layout changes only
 * when UpdateViewports is next called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Gives each joined player a part of the screen, in join order: the whole screen for one, halves
/// for two, quarters for three or four.
/// </summary>
public class SplitscreenPlayer : MonoBehaviour
{
    public enum Side
    {
        Single,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public static event Action OnPlayersChanged;

    /// <summary>
    /// Static, so one list is shared by every instance; Join ignores duplicates.
    /// </summary>
    private static List<SplitscreenPlayer> joinedPlayers = new List<SplitscreenPlayer>();

    public Camera PlayerCamera { get; set; }
    public Side CurrentSide { get; private set; }

    public void Join()
    {
        if (!joinedPlayers.Contains(this))
        {
            joinedPlayers.Add(this);
        }
    }

    public void Leave()
    {
        joinedPlayers.Remove(this);
    }

    void OnDestroy()
    {
        Leave();
    }

    public static void UpdateViewports()
    {
        for (int i = 0; i < joinedPlayers.Count; i++)
        {
            SplitscreenPlayer player = joinedPlayers[i];
            Rect rect;

            if (joinedPlayers.Count == 1)
            {
                player.CurrentSide = Side.Single;
                rect = new Rect(0, 0, 1, 1);
            }
            else if (joinedPlayers.Count == 2)
            {
                player.CurrentSide = i == 0 ? Side.TopLeft : Side.TopRight;
                rect = new Rect(i * 0.5f, 0, 0.5f, 1);
            }
            else
            {
                player.CurrentSide = Side.TopLeft + i;
                // Viewport y 0 is the bottom, so indices 0 and 1 take the top row and 2 and 3 the
                // bottom. Side.TopLeft + i gives TopLeft, TopRight, BottomLeft and BottomRight in
                // order, and with three players the bottom-right quarter stays empty.
                rect = new Rect((i % 2) * 0.5f, i < 2 ? 0.5f : 0, 0.5f, 0.5f);
            }

            if (player.PlayerCamera != null)
            {
                player.PlayerCamera.rect = rect;
            }
        }

        if (OnPlayersChanged != null)
        {
            OnPlayersChanged();
        }
    }
}
