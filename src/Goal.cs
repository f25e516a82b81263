/*
 * Sends a player that touches it to Game.GoalReached and destroys GoalText, if set.
 */
using UnityEngine;

public class Goal : ImpactReaction
{
	public GameObject GoalText;

	public override void HandleImpact(GameObject obj)
	{
		Player player = Player.GetFrom(obj.transform);
		if(player)
		{
            Singleton<Game>.Instance.GoalReached (player);

			if (GoalText) 
			{
				Destroy (GoalText);
			}
		}
	}
}
