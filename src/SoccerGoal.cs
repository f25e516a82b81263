/*
 * Marks one team's goal. Start hides the template objects and polls each end of frame until the
 * round starts. It then puts a copy of each template, at the template's pose, on the exclusive
 * layer of every player on this team. HandleImpact reports a ball arriving as a goal for the other
 * team.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoccerGoal : ImpactReaction
{
    public int Team = 0; //0 or 1
    public GameObject[] VisibleOnlyToTeam;
    List<Player> winningPlayers = new List<Player>();

    IEnumerator Start()
    {
        for ( int i = 0; i < VisibleOnlyToTeam.Length; i++ )
            VisibleOnlyToTeam[i].SetActive(false);

        while ( !Singleton<Game>.Instance || !Singleton<Game>.Instance.RoundStarted )
        {
            yield return new WaitForEndOfFrame();
        }

        for ( int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++ )
        {
            Player player = Singleton<Players>.Instance.ActivePlayerList[i];

            // Teams alternate by join order: players 0 and 2 form team 0, and players 1 and 3 form
            // team 1.
            int team = i % 2;
            if ( team == Team )
            {
                for ( int j = 0; j < VisibleOnlyToTeam.Length; j++ )
                {
                    GameObject go = Instantiate(VisibleOnlyToTeam[j]);
                    go.layer = LayerMask.NameToLayer(player.ExclusiveLayerName);
                    go.gameObject.SetActive(true);
                    go.transform.SetParent(Level.Current.transform);
                    go.transform.position = VisibleOnlyToTeam[j].transform.position;
                    go.transform.rotation = VisibleOnlyToTeam[j].transform.rotation;
                }
            }
        }
    }

    public override void HandleImpact(GameObject obj)
    {
        SoccerBall ball = obj.GetComponent<SoccerBall>();

        if ( ball )
        {
            winningPlayers.Clear();
            // Team 0 gives |0 - 1| = 1, and team 1 gives 0.
            int otherTeam = Mathf.Abs(Team - 1);
            (Level.Current as LevelSoccer).Goooaalll(otherTeam, gameObject);
        }
    }
}
