/*
 * Cloud that grows from scale 1 to 3 over five seconds, then destroys itself, giving its drug
 * effect to any player it touches.
 */
using UnityEngine;

public class MushroomCloud : ImpactReaction
{
	public DrugEffect DrugEffectPrefab;

	private const float startScale = 1;
	private const float endScale = 3;
	private const float lifeTime = 5;

	private float startTime;

	private void Start()
	{
		startTime = Time.time;
	}
	
	private void Update()
	{
		// At 2.5 s this is 0.5 and the scale is 2; Vector3.Lerp clamps values past 1.
		float lerp = (Time.time - startTime) / lifeTime;

		transform.localScale = Vector3.Lerp(Vector3.one * startScale, Vector3.one * endScale, lerp);

		// Remove the cloud once its lifetime is over
		if (Time.time > startTime + lifeTime)
		{
			Destroy(gameObject);
		}
	}

	public override void HandleImpact(GameObject obj)
	{
		var player = Player.GetFrom(obj.transform);

		if (player)
		{
			player.AddDrugEffect(DrugEffectPrefab);
		}
	}
}
