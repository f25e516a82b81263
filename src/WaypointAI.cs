/*
 * Walks a waypoint path. It starts at a given node, or at the nearest waypoint in the scene, and
 * waits at each node for its WaitTime once within WaypointMinDistance. Going forwards it follows
 * NextWaypoint, taking NextWaypointAlt half the time when one exists. At the end it turns round
 * and follows PreviousWaypoint back, turning again at the head. Subclasses supply motion by
 * overriding MoveTowards, which is called each frame while not waiting.
 */
using UnityEngine;

public class WaypointAI : MonoBehaviour
{
	public bool IsWaiting { get { return isWaiting; } }
	
	public bool FindClosestOnStart = true;
	public Waypoint StartWaypoint;
	public float WaypointMinDistance = 1.5f;
	
	protected Waypoint currentWaypoint;
	protected Waypoint lastWaypoint;
	protected bool forwards = true;
	
	public Transform TransformOverride;
	
	private float waitStartTime;
	private bool isWaiting;

	protected virtual void Start()
	{
		if (TransformOverride == null)
		{
			TransformOverride = transform;
		}
	}
	
	protected virtual void Update()
	{
		// Runs only while no start node is known; if the scene has no waypoints it stays null and
		// Update returns early.
		if (FindClosestOnStart && StartWaypoint == null)
		{
			Waypoint[] waypoints = FindObjectsOfType<Waypoint>();
			
			Waypoint closest = null;
			float closestDistance = float.PositiveInfinity;
			
			for (int i = 0; i < waypoints.Length; ++i)
			{
				float waypointDistance = Vector3.Distance(waypoints[i].transform.position, TransformOverride.position);
				
				if (waypointDistance < closestDistance)
				{
					closestDistance = waypointDistance;
					closest = waypoints[i];
				}
			}
			
			StartWaypoint = closest;
		}
		if (currentWaypoint == null)
		{
			currentWaypoint = StartWaypoint;
			lastWaypoint = currentWaypoint;
		}
		
		if (currentWaypoint == null)
		{
			return;
		}
		
		float distance = Vector3.Distance(TransformOverride.position, currentWaypoint.transform.position);
		
		if (distance <= WaypointMinDistance || isWaiting)
		{
			if (!isWaiting)
			{
				waitStartTime = Time.time;
				isWaiting = true;
			}
			
			if (Time.time >= waitStartTime + currentWaypoint.WaitTime)
			{
				isWaiting = false;
				
				lastWaypoint = currentWaypoint;
				
				// Get next point
				if (forwards)
				{
					if (currentWaypoint.NextWaypoint != null)
					{
						Waypoint nextPoint = currentWaypoint.NextWaypoint;
						
						if (currentWaypoint.NextWaypointAlt != null)
						{
							if (UnityEngine.Random.value < 0.5f)
								nextPoint = currentWaypoint.NextWaypointAlt;
						}
						
						currentWaypoint = nextPoint;
					}
					else
					{
						// At a dead end only the direction flips; currentWaypoint stays put, so
						// the AI waits out WaitTime there again before heading back.
						forwards = false;
					}
				}
				else
				{
					if (currentWaypoint.PreviousWaypoint != null)
					{
						currentWaypoint = currentWaypoint.PreviousWaypoint;
					}
					else
					{
						forwards = true;
					}
				}
			}
		}
		
		if (!isWaiting)
		{
			MoveTowards(currentWaypoint);
		}
	}
	
	public virtual void MoveTowards(Waypoint point)
	{
	}
}
