/*
 * When time runs out, the round ends with an empty winner list.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelLoseAtEnd : LevelTimed
{
    protected override void TimesUp()
    {
        Singleton<Game>.Instance.GoalReached(new List<Player>());
    }
}
