/*
 * Lists the level modes with a player-facing blurb for each. Descriptions is indexed by a
 * LevelType's int value, so its entries must stay in the enum's order.
 */
using UnityEngine;

public static class LevelInfo
{
    public enum LevelType
    {
        Race,
        RageKage,
        BattleBikes,
        PaperBoy,
        Soccer,
        BugBash,
        RoidDefense,
        Joust,
    }

    public static string[] Descriptions =
    {
        "Make it to the goal!\n Preferably before anyone else.",
        "Have the most coins by the end!\n Smash other bikes for their coins.",
        "Shoot bikes get money.",
        "'Deliver' newspapers as best you can!",
        "It's soccer.",
        "Catch that bug! Bash that bug! Just get the bug.",
        "Catch as many shrooms as you can before the time is up!\n",
        "Defeat the other bikes as honorably as possible.",
    };
}
