/*
 * Moves an object vertically to follow the water surface under it, using a WaterSensor that
 * samples every frame. The new height blends between the start height and the surface minus
 * Offset, weighted by Influence. A Rigidbody's position is set directly when one is present;
 * otherwise the transform is moved.
 */
using UnityEngine;

public class WaterBuoy : MonoBehaviour
{	
	[Tooltip("0 - Water height has no effect on position, 1 - water height has full effect")]
	public float Influence = 1.0F;
	public float Offset;
	
	private WaterSensor waterSensor;
	private Vector3 startPos;
	
	void Start()
	{
		waterSensor = gameObject.GetComponent<WaterSensor>();
		// Unity's == sees the editor's stand-in for a missing component as null; ?? would not.
		if (waterSensor == null)
			waterSensor = gameObject.AddComponent<WaterSensor>();
		waterSensor.UpdateTime = 0.0F;
		
		startPos = transform.position;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawRay(transform.position + Vector3.up * Offset, Vector3.right * 5);
		Gizmos.DrawRay(transform.position + Vector3.up * Offset, Vector3.forward * 5);
	}

	// Update is called once per frame
	void Update()
	{
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb != null)
		{
			Vector3 position = rb.position;
			
			// With start y 2, water height 1, Offset 0.5 and Influence 0.5: 2 + (0.5 - 2) * 0.5 =
			// 1.25.
			position.y = startPos.y + ((waterSensor.WaterHeight - Offset - startPos.y) * Influence);
			rb.position = position;
			
			return;
		}
		
		// Appearance and behavior
		Vector3 targetPosition = transform.position;
		
		targetPosition.y = startPos.y + ((waterSensor.WaterHeight - Offset - startPos.y) * Influence);
		transform.position = targetPosition;
	}
}
