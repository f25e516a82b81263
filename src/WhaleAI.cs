/*
 * Steers a waypoint follower with physics. MoveTowards eases a direction toward the current
 * waypoint, and FixedUpdate pushes the Rigidbody along it with MoveForce plus a small upward
 * force.
 */
using UnityEngine;

public class WhaleAI : WaypointAI
{	
	public Rigidbody BodyOverride;
	
	public Rigidbody Tail;
	
	public float MoveForce = 100;
	
	const float TailWagTime = 1.0F;
	float lastWagTime;
	
	private Vector3 dir;

	protected override void Start()
	{
		base.Start();
		
		if (BodyOverride == null)
		{
			BodyOverride = GetComponent<Rigidbody>();
		}
	}
	
	void FixedUpdate()
	{
		BodyOverride.AddForce(dir * MoveForce);
		BodyOverride.AddForce(Vector3.up); // Try to stay above water
	}

	public override void MoveTowards(Waypoint point)
	{
		dir = Vector3.Lerp(dir, (point.transform.position - TransformOverride.position).normalized, Time.deltaTime);
	}
}
