using UnityEngine;

/// <summary>
/// Pushes the rigidbody upward while its sensor reports it is under the water surface.
/// </summary>
public class UnderwaterPhysics : MonoBehaviour 
{
	private WaterSensor waterSensor;
	private Rigidbody rb;
	
	public float BuoyancyForce = 1000.0F;
	
	void Start()
	{
		waterSensor = gameObject.GetComponent<WaterSensor>();
		// Unity's == sees the editor's stand-in for a missing component as null; ?? would not.
		if (waterSensor == null)
			waterSensor = gameObject.AddComponent<WaterSensor>();
		
		rb = GetComponent<Rigidbody>();
	}
	
	void Update()
	{
		if (waterSensor.Underwater)
		{
			// Scaled by deltaTime inside Update, so the push per frame depends on the frame
			// length.
			rb.AddForce(Vector3.up * BuoyancyForce * Time.deltaTime);
		}
	}
}
