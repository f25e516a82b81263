using UnityEngine;

/// <summary>
/// Script for the player's, erm, newspaper object
/// </summary>
public class Newspaper : MonoBehaviour
{
	/// <summary>
	/// Collider for when the newspaper is in the air
	/// </summary>
	public Collider AirCollider;

	/// <summary>
	/// Collider for when the newspaper has been thrown
	/// </summary>
	public Collider GroundCollider;

	/// <summary>
	/// True when the paper has hit a player, so it can't hit any more
	/// </summary>
	private bool hitPlayer;

	public Player ThrownFromPlayer { get; set; }

	private void OnCollisionEnter(Collision hitInfo)
	{
		// Disable the trigger collider
		AirCollider.enabled = false;
		GroundCollider.enabled = true;

		// We also want to give the player some free coins :(
		if (GetCoinsForHittingPlayer)
		{
			var player = Player.GetFrom(hitInfo.transform);

			// Reward the thrower when the paper hits another player
			if (player != null && player != this.ThrownFromPlayer && !hitPlayer)
			{
				player.Die();
				hitPlayer = true;

				// Assumes ThrownFromPlayer was set when the paper was thrown.
				ThrownFromPlayer.Coins++;
				ThrownFromPlayer.PlayAudio(Game.Instance.ScoreCoinSound);
			}
		}
	}

	/// <summary>
	/// Flag if the newspaper should bump into an opposing player and give the throwing player coes
	/// </summary>
	public bool GetCoinsForHittingPlayer = true;
}
