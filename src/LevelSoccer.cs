using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A soccer level: players are dealt into two teams by join order, and a goal gives the round to
/// the team that scored it.
/// </summary>
public class LevelSoccer : Level
{
    /// <summary>
    /// Ends the round with the players of the given team as winners; team is the active player
    /// index % 2, as SoccerGoal deals them.
    /// </summary>
    public void Goooaalll(int team, GameObject goal)
    {
        List<Player> activePlayers = Singleton<Players>.Instance.ActivePlayerList;
        List<Player> winners = new List<Player>();
        for (int i = 0; i < activePlayers.Count; i++)
        {
            if (i % 2 == team)
            {
                winners.Add(activePlayers[i]);
            }
        }

        Singleton<Game>.Instance.GoalReached(winners);
    }
}
