/*
 * Fades a fullscreen underwater effect in or out over a quarter second as the camera crosses the
 * water surface, as read by a WaterSensor set to sample every frame. Just before this camera
 * renders, scene fog is switched on as exponential water fog while underwater. It is switched off
 * again after rendering, so fog does not stay enabled for anything drawn afterwards.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;

public class UnderwaterCamera : FullscreenShader
{
	public Color WaterFog;
	public float WaterDensity = 0.1f;
	
	private bool underwater;
	private float startTime;
	
	private WaterSensor waterSensor;
	
	protected override void Start()
	{
		base.Start();
		
		waterSensor = gameObject.GetComponent<WaterSensor>();
		if (waterSensor == null)
		{
			waterSensor = gameObject.AddComponent<WaterSensor>();
		}
		
		waterSensor.UpdateTime = 0.0F;
	}
	
	void Update()
	{
		if (waterSensor.Height < 0.0F)
		{
			if (!underwater)
			{
				startTime = Time.time;
			}
			
			underwater = true;
		}
		else
		{
			if (underwater)
			{
				startTime = Time.time;
			}
			
			underwater = false;
		}
		
		// startTime resets at each crossing, so 0.1 s after going under, tween is 0.4 and Strength
		// is 0.4; on surfacing, Strength falls from 1 back to 0 over the same 0.25 s.
		float tween = Mathf.Clamp01((Time.time - startTime) / 0.25F);
		if (underwater)
		{
			Strength = tween;
		}
		else
		{
			Strength = (1.0F - tween);
		}
		
		if (Strength < 0.01F)
		{
			Material.DisableKeyword("UNDERWATER");
		}
		else
		{
			Material.EnableKeyword("UNDERWATER");
		}
	}
	
	void OnPreRender()
	{
		GetComponent<GlobalFog>().enabled = underwater;
		
		// Enable the default Unity fog if we're underwater
		RenderSettings.fog = underwater;
		RenderSettings.fogColor = WaterFog;
		RenderSettings.fogDensity = WaterDensity;
		RenderSettings.fogMode = FogMode.Exponential;
		RenderSettings.fogStartDistance = 5.0f;
		RenderSettings.fogEndDistance = 10.0f;
	}
	
	protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
	{		
		base.OnRenderImage(source, destination);
	}
	
	void OnPostRender()
	{
		RenderSettings.fog = false;
	}
}
