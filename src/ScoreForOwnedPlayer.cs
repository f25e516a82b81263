/*
 * On impact, gives one coin to the player owning this object rather than the hitter, and plays the
 * score sound.
 */
using UnityEngine;

public class ScoreForOwnedPlayer : ImpactReaction
{
    public int Value = 1;

    public override void HandleImpact(GameObject obj)
    {
        Player pc = Player.GetFrom(transform);
        if ( pc )
        {
            pc.Coins++;
            pc.PlayAudio(Singleton<Game>.Instance.ScoreCoinSound);
        }
    }
}
