/*
 * Replays a recorded session as a ghost object. On RoundStart it picks a random recorded session
 * for the current scene and spawns the ghost prefab of that session's bike. Update then moves each
 * ghost between consecutive recorded states, and on RoundEnd the ghosts are destroyed and the list
 * cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayerRecorder;

public class GhostPlayback : MonoBehaviour
{
    /// <summary>
    /// ElapsedTime is the ghost's own playback clock, and CurrentStateIndex is the first of the two
    /// recorded states being blended.
    /// </summary>
    private class Ghost
    {
        public GameObject GameObject;
        public Session Session;
        public float ElapsedTime;
        public int CurrentStateIndex;
    }

    List<Ghost> ghosts = new List<Ghost>();

    void Start()
    {
        Game.RoundStart += OnRoundStarted;
        Game.RoundEnd += OnRoundEnded;
    }

    void Update()
    {
        for (int i = 0; i < ghosts.Count; i++)
        {
            Ghost ghost = ghosts[i];

            // A ghost whose object is gone is skipped rather than removed; OnRoundEnded clears the
            // list.
            if(ghost.GameObject == null)
            {
                continue;
            }

            ghost.ElapsedTime += Time.deltaTime;

            PlayerState frameA = ghost.Session.GetStateAtIndex(ghost.CurrentStateIndex);
            PlayerState frameB = ghost.Session.GetStateAtIndex(ghost.CurrentStateIndex + 1);


            // t is the clock's place between the two states' timestamps. Example: states at 1.0 s
            // and 1.5 s with 1.2 s elapsed give t = 0.4. Once t reaches 1, the index moves up by
            // one, at most one state per frame.
            float t = (ghost.ElapsedTime - frameA.TimeStamp) / (frameB.TimeStamp - frameA.TimeStamp);
            t = Mathf.Clamp01(t);

            ghost.GameObject.transform.position = Vector3.Lerp(frameA.Position, frameB.Position, t);
            ghost.GameObject.transform.rotation = Quaternion.Lerp(frameA.Rotation, frameB.Rotation, t);

            if (t >= 1)
            {
                ghost.CurrentStateIndex++;
            }
        }
    }

    private void OnRoundStarted()
    {
        if(Singleton<Players>.Instance != null)
        {
            // When a Players singleton exists, ghosts spawn only in single player with AIMode
            // Ghosts; without one, this check is skipped.
            if (!Singleton<Players>.Instance.SinglePlayer || Singleton<Game>.Instance.CurrentAIMode != Game.AIMode.Ghosts)
            {
                return;
            }    
        }

        if(Level.Current != null && Level.Current.PlayerRecordingEnabled)
        {
            Group group = PlayerRecordManager.Instance.GetGroup(Level.Current.gameObject.scene.name);
            if (group != null)
            {
                if (group.Sessions.Count > 0)
                {
                    Ghost ghost = new Ghost();
                    // The int Random.Range excludes its upper bound, so any of the group's
                    // sessions can be picked.
                    ghost.Session = group.Sessions[Random.Range(0, group.Sessions.Count)];
                    ghost.GameObject = SpawnGhost(ghost.Session.BikeIndex);
                    ghosts.Add(ghost);
                }
            }
        }
    }

    private void OnRoundEnded()
    {
        for(int i = 0; i < ghosts.Count; i++)
        {
            Destroy(ghosts[i].GameObject);
        }
        ghosts.Clear();
    }

    GameObject SpawnGhost(int bikeIndex)
    {
        GameObject ghostPrefab = Singleton<BikeShed>.Instance.Bikes[bikeIndex].GetComponent<BikeController>().GhostPrefab;

        return Instantiate(ghostPrefab);
    }
}
