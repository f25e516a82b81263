using UnityEngine;

/// <summary>
/// A coin: the first player's bike that touches it takes it.
/// </summary>
public class Coin : ImpactReaction
{
    private bool taken;

    public override void HandleImpact(GameObject obj)
    {
        Player player = Player.GetFrom(obj.transform);
        if (player && !taken)
        {
            taken = true;
            player.Coins++;
            player.PlayAudio(Singleton<Game>.Instance.ScoreCoinSound);

            Destroy(gameObject);
        }
    }
}
