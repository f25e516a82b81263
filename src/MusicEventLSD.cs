using UnityEngine;
using System.Collections.Generic;

public class MusicEventLSD : MusicEvent
{
	/// <summary>
	/// Prefab of object to spawn randomly above the stage
	/// </summary>
	public GameObject SkyObjectPrefab;

	/// <summary>
	/// Drug effect to add to the player when hit by the sky
	/// </summary>
	public DrugEffect DrugEffectPrefab;

	/// <summary>
	/// Maximum numnber of sky objects we can support at once
	/// </summary>
	public int SkyObjectCount = 60;

	/// <summary>
	/// How far from the level this event should start
	/// </summary>
	public float Radius = 150;

	/// <summary>
	/// Height the objects will start to spawn at
	/// </summary>
	public float StartHeight;

	/// <summary>
	/// Height the objects with stop
	/// </summary>
	public float EndHeight = 150;

	/// <summary>
	/// Speed of objects traveling towards the stage
	/// </summary>
	public float Speed = 10;

	/// <summary>
	/// The center
	/// </summary>
	private Vector3 goal;

	/// <summary>
	/// List of objects up in the sky
	/// </summary>
	private List<GameObject> skyObjects = new List<GameObject>();
	
	protected override void EventStart()
	{
		// Sky objects fly toward a point EndHeight above the world origin.
		goal = Vector3.up * EndHeight;

		// Give every active player the drug effect for the length of the event
		foreach (var player in Players.Instance.ActivePlayerList)
		{
			var drug = player.AddDrugEffect(DrugEffectPrefab);

			if (drug != null)
			{
				// Drug lasts exactly the event window, for example 60 seconds when StartTime is 30
				// and EndTime is 90.
				drug.Duration = (this.EndTime - this.StartTime);
			}
		}

		// The pool is built only once and reused each time the event repeats.
		if (skyObjects.Count == 0)
		{
			for (int i = 0; i < SkyObjectCount; ++i)
			{
				var obj = Instantiate(SkyObjectPrefab);

				// Normalizing puts each spawn on the circle of Radius rather than inside it.
				var pos = UnityEngine.Random.insideUnitCircle.normalized * Radius;

				var newPos = new Vector3(pos.x, this.StartHeight, pos.y);

				obj.transform.SetParent(Level.Current.transform);
				obj.transform.position = newPos;
				obj.transform.up = (goal - newPos).normalized;
				obj.transform.localScale *= UnityEngine.Random.Range(0.7f, 1.3f);

				// Objects start hidden and are released one by one in EventUpdate.
				obj.SetActive(false);

				skyObjects.Add(obj);
			}
		}
	}

	protected override void EventUpdate()
	{
		for (int i = 0; i < skyObjects.Count; ++i)
		{
			var pos = UnityEngine.Random.insideUnitCircle.normalized * Radius;
			var currentPos = skyObjects[i].transform.position;

			currentPos += skyObjects[i].transform.up * Time.deltaTime * Speed;

			// Each hidden object has a 0.1% chance per frame to appear, so releases are staggered.
			if (!skyObjects[i].activeSelf && UnityEngine.Random.value < 0.001f)
			{
				skyObjects[i].SetActive(true);
				currentPos = new Vector3(pos.x, this.StartHeight, pos.y);
			}

			// An object within 1 unit of the goal restarts at ground height on a new point of the
			// circle.
			if (Vector3.Distance(goal, currentPos) < 1)
			{
				currentPos = new Vector3(pos.x, 0, pos.y);
			}

			skyObjects[i].transform.position = currentPos;
			skyObjects[i].transform.up = (goal - currentPos).normalized;
		}
	}

	protected override void EventStop()
	{
		for (int i = 0; i < skyObjects.Count; ++i)
		{
			skyObjects[i].SetActive(false);
		}
	}
}
