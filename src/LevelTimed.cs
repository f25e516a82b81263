using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A level played against the clock: once the round has started, RoundTime counts down in game
/// time and TimesUp is called once when it runs out.
/// </summary>
public class LevelTimed : Level
{
    public float RoundTime = 60;

    private float timeLeft;
    private bool timeUp;

    protected override void Start()
    {
        base.Start();

        timeLeft = RoundTime;
    }

    public override void LevelUpdate()
    {
        base.LevelUpdate();

        if (timeUp || !Singleton<Game>.Instance.RoundStarted)
        {
            return;
        }

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            timeUp = true;
            TimesUp();
        }
    }

    /// <summary>
    /// The active players holding the most coins win; on a tie they all do.
    /// </summary>
    protected virtual void TimesUp()
    {
        List<Player> activePlayers = Singleton<Players>.Instance.ActivePlayerList;

        int mostCoins = 0;
        for (int i = 0; i < activePlayers.Count; i++)
        {
            mostCoins = Mathf.Max(mostCoins, activePlayers[i].Coins);
        }

        List<Player> winners = new List<Player>();
        for (int i = 0; i < activePlayers.Count; i++)
        {
            if (activePlayers[i].Coins == mostCoins)
            {
                winners.Add(activePlayers[i]);
            }
        }

        Singleton<Game>.Instance.GoalReached(winners);
    }
}
