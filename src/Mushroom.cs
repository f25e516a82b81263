using UnityEngine;

/// <summary>
/// Bouncing mushroom in world 1 that reacts to players
/// </summary>
public class Mushroom : ImpactReaction
{
	public GameObject TreasurePrefab;

	/// <summary>
	/// Mushroom cloud prefab - this will be instantiated when a player gets close
	/// </summary>
	public GameObject MushroomCloud;

	/// <summary>
	/// Optional sfx to play when player gets near the mushroom
	/// </summary>
	public AudioClip AlertSound;

	/// <summary>
	/// Optional sfx to play when mushroom is killed
	/// </summary>
	public AudioClip DeathSound;

	/// <summary>
	/// True if mushroom is running
	/// </summary>
	private bool running;

	/// <summary>
	/// Mushroom will start running when elapsed time hits this value
	/// </summary>
	private float runStart;

	/// <summary>
	/// True if about to run
	/// </summary>
	private bool aboutToRun;

	/// <summary>
	/// True if the cloud prefab has been instantiated
	/// </summary>
	private bool cloudSpawned;

	/// <summary>
	/// True if the mushroom is dead
	/// </summary>
	private bool dead;

	/// <summary>
	/// Seconds the mushroom keeps running before it can be startled again.
	/// </summary>
	private float runTime = 15;

	/// <summary>
	/// Static event for when a mushroom is spawned - e.g. if one is generated in the level itself
	/// </summary>
	public static event System.Action ShroomSpawned;

	/// <summary>
	/// Static event for when a player shrooms the mushroom
	/// </summary>
	public static event System.Action ShroomKilled;

	private void Start()
	{
		if (ShroomSpawned != null)
		{
			ShroomSpawned();
		}
	}

	private void Update()
	{
		if (dead)
			return;

		// Running only begins once the two-second delay set on alert has passed.
		if (aboutToRun && Time.time >= runStart)
		{
			running = true;
		}

		// No longer running
		if (running && Time.time > runStart + runTime)
		{
			running = false;
			aboutToRun = false;

			cloudSpawned = false;
		}

		// Stay upright while running
		var rb = GetComponent<Rigidbody>();

		if (running)
		{
			// Keeps only the yaw so the lerp pulls the body back upright while it flees.
			var targetRotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);

			rb.rotation = Quaternion.Lerp(rb.rotation, targetRotation, Time.deltaTime * 4);
		}
	}

	/// <summary>
	/// Instantiate a mushroom cloud
	/// </summary>
    void SpawnCloud()
	{
		var cloud = Instantiate(MushroomCloud);
		cloud.transform.position = transform.position;
		cloud.transform.parent = LevelController.Instance.LevelRoot.transform;
	}

	/// <summary>
	/// An object has hit the mushroom
	/// </summary>
	/// <param name="obj">Object that hit the mushroom</param>
	/// <param name="isTrigger">True if the given collider was a trigger</param>
	public override void HandleImpact(GameObject obj, bool isTrigger)
	{
		// A dying mushroom ignores further hits, so a player can score it only once.
		if (dead)
			return;

		var player = Player.GetFrom(obj.transform);

		if (player != null)
		{
			// If the trigger was hit
			if (isTrigger)
			{
				// Trigger contact means a player is nearby but has not struck the body collider.
				float dist = Vector3.Distance(this.transform.position, obj.transform.position);

				// Alerts only when not running and past runStart, so repeated trigger contacts
				// during the two-second wind-up do nothing.
				if (!running && Time.time > runStart)
				{
					var rb = GetComponent<Rigidbody>();
					// Impulse of 3 away from the player, applied above the center so the mushroom
					// tips as it hops.
					rb.AddForceAtPosition((this.transform.position - obj.transform.position).normalized * 3, transform.position + transform.up, ForceMode.Impulse);
					transform.Rotate(0, Random.Range(0f, 360f), 0, Space.Self);

					// The mushroom starts running two seconds after the alert.
					runStart = Time.time + 2;

					aboutToRun = true;

					if (this.AlertSound != null)
					{
						GetComponent<AudioSource>().PlayOneShot(AlertSound);
					}
				}

				// A cloud appears only when the player is within 4 units, at most once per run
				// cycle.
				if (dist < 4 && !cloudSpawned)
				{
					SpawnCloud();
					cloudSpawned = true;
				}
			}
			// Normal collider was hit
			else
			{
				var rb = GetComponent<Rigidbody>();

				// Knock the mushroom away from the player
				var knockBackDir = (this.transform.position - obj.transform.position).normalized;
				// Fixed upward component before scaling; a flat hit yields an impulse of about 5
				// sideways and 6 up.
				knockBackDir.y = 1.2f;
				knockBackDir *= 5;

				rb.AddForce(knockBackDir, ForceMode.Impulse);

				// Die
				this.StartCoroutine(Death());

				// Counted before the level message and event so their handlers see the new total.
				player.Shrooms++;

				LevelController.Instance.CurrentLevel.SendMessage("OnShroomGet", player, SendMessageOptions.DontRequireReceiver);

				if (ShroomKilled != null)
				{
					ShroomKilled();
				}
			}
		}
	}

	/// <summary>
	/// Plays the death animation and destroys the mushroom.
	/// </summary>
	/// <returns></returns>
	System.Collections.IEnumerator Death()
	{
		dead = true;

		running = false;

		if (DeathSound != null)
		{
			GetComponent<AudioSource>().PlayOneShot(DeathSound);
		}

		// Short pause so the death sound starts before the animation.
		yield return new WaitForSeconds(0.1f);

		GetComponent<Animation>().Play("World1_MushroomDeath");

		yield return new WaitForSeconds(1);
		Destroy(gameObject);
	}
}
