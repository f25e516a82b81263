/*
 * Launches players upward. An impact outside the cooldown spawns Cloud under the level root. For a
 * player with a bike who is not already being pushed, it also starts Poof, which adds force along
 * this object's up axis to the bike's rigidbodies every frame for PoofDuration seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundBubbler : ImpactReaction {

	public GameObject Cloud;
	public float PoofDuration = 1;
	public float PoofForce = 100;
	public float cooldown = 1;

    float cooldownTimer = 0;

    List<Player> currentPoofing = new List<Player>();

	void Start () {

	}

    void Update () {
        if(cooldownTimer > 0)
        {
            cooldownTimer -= Time.deltaTime;
        }
    }

	void SpawnCloud()
	{
		GameObject cloud = Instantiate (this.Cloud);
		cloud.transform.position = this.transform.position;
		cloud.transform.eulerAngles = this.gameObject.transform.eulerAngles;
		cloud.transform.parent = Singleton<LevelController>.Instance.LevelRoot.transform;
	}

	public override void HandleImpact(GameObject obj, bool isTrigger)
	{
        // The cooldown is shared by all players: with cooldown 1, any impact within a second of
        // the last accepted one is ignored.
        if(cooldownTimer > 0)
        {
            return;
        }

		Player player = Player.GetFrom(obj.transform);
		if(player)
		{
            // The timer restarts even when the player has no bike, so a cloud still spawns and
            // further impacts are blocked for the cooldown.
            cooldownTimer = cooldown;
			SpawnCloud ();

            if(player.Bike != null)
            {
                if (!currentPoofing.Contains(player))
                {
                    StartCoroutine(Poof(player));
                }
            }
		}
	}
			
	IEnumerator Poof(Player player)
	{
		float startTime = Time.time;
		// The rigidbodies are gathered once when Poof starts, and only those are pushed for the
		// whole duration.
		Rigidbody[] rbs = player.Bike.GetComponentsInChildren<Rigidbody>();

        // Membership in currentPoofing stops a second Poof coroutine from starting for the same
        // player while one is running.
        currentPoofing.Add(player);
		while (Time.time < startTime + PoofDuration)
		{
			for (int i = 0; i < rbs.Length; i++)
			{
				rbs[i].AddForce(this.transform.up * PoofForce);
			}

			yield return null;
		}

        currentPoofing.Remove(player);
		yield return null;
	}
}
