/*
 * Nodes of a waypoint path, each linking to a next node and an optional alternative, with a wait
 * time and speed factor. On Start a node sets its next node's back link, so a chain can be walked
 * in reverse. Only the primary link is set this way, so a node reached solely as an alternative
 * gets no back link from it.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public Waypoint PreviousWaypoint { get; set; }
	public Waypoint NextWaypoint;
	public Waypoint NextWaypointAlt;
	public float WaitTime = 0.0F;
	public float SpeedModifier = 1.0F;

	void Start()
	{
		if (NextWaypoint != null)
		{
			NextWaypoint.PreviousWaypoint = this;
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere(transform.position, 0.5f);
		
		if (NextWaypoint)
		{
			Gizmos.color = Color.gray;
			Gizmos.DrawLine(transform.position, NextWaypoint.transform.position);
			
			// Draw wind trail
			Vector3 direction = NextWaypoint.transform.position - transform.position;
			Gizmos.color = Color.cyan;
			// Three shrinking spheres at 10%, 20% and 30% along the link show its direction.
			Gizmos.DrawSphere(transform.position + (direction * 0.1f), 0.4f);
			Gizmos.DrawSphere(transform.position + (direction * 0.2f), 0.3f);
			Gizmos.DrawSphere(transform.position + (direction * 0.3f), 0.2f);
		}
		
		if (NextWaypointAlt)
		{
			Gizmos.color = Color.gray;
			Gizmos.DrawLine(transform.position, NextWaypointAlt.transform.position);
			
			// Draw wind trail
			Vector3 direction = NextWaypointAlt.transform.position - transform.position;
			Gizmos.color = Color.cyan;
			Gizmos.DrawSphere(transform.position + (direction * 0.1f), 0.4f);
			Gizmos.DrawSphere(transform.position + (direction * 0.2f), 0.3f);
			Gizmos.DrawSphere(transform.position + (direction * 0.3f), 0.2f);
		}
	}
}
