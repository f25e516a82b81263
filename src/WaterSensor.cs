using UnityEngine;

/// <summary>
/// Samples every Water in the scene at a fixed interval and reports the height above water plus
/// crossings of the surface.
/// </summary>
public class WaterSensor : MonoBehaviour
{
	public delegate void WaterEvent(bool underwater);
	public event WaterEvent OnWaterChange;
	
	public float UpdateTime = 0.25f;
	
	public bool Underwater { get { return underwater; } }
	public float Height { get { return currentHeightAboveWater; } }
	public float WaterHeight { get { return currentWaterHeight; } }
	
	// So the first Update samples at once, whatever the time.
	private float lastUpdateTime = float.NegativeInfinity;
	
	private Water[] waterCache;
	
	private bool underwater;
	private float currentHeightAboveWater;
	private float currentWaterHeight;
	
	public void RebuildCache()
	{
		waterCache = GameObject.FindObjectsOfType<Water>();
	}
	
	void Start()
	{
		RebuildCache();
		
		// Samples at once so values are valid before the first interval has passed.
		Update();
	}
	
	void Update()
	{
		// Only cast periodically
		if (Time.time - lastUpdateTime >= UpdateTime)
		{
			lastUpdateTime = Time.time;
			
			// Water cache is not filled
			if (waterCache.Length > 0 && waterCache[0] == null)
			{
				RebuildCache();
			}
			
			// Begin sensing: the highest surface counts, and a crossing is told once, after the last
			// water.
			for (int i = 0; i < waterCache.Length; ++i)
			{
				float height = waterCache[i].GetHeight(transform.position);
				if (i > 0)
					height = Mathf.Max(height, currentWaterHeight);
				
				bool newUnderwater = (transform.position.y < height);
				
				currentWaterHeight      = height;
				currentHeightAboveWater = transform.position.y - height;
				
				if (newUnderwater != underwater && i == waterCache.Length - 1)
				{
					if (OnWaterChange != null)
					{
						OnWaterChange(newUnderwater);
					}
					
					underwater = newUnderwater;
				}
			}
			
			// No water present
			if (waterCache.Length == 0)
			{
				underwater = false;
				
				currentHeightAboveWater = float.PositiveInfinity;
				currentWaterHeight      = float.NegativeInfinity;
			}
		}
	}
}
