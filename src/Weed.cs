/*
 * Pulses a drug effect: _AMP on the fullscreen shader swings between about -0.2 and 0.2, taking 20
 * seconds per half-cycle.
 */
using UnityEngine;


public class Weed : DrugEffect
{
	public Texture NoiseMapPulse;
	
	
	private float cycleTimer;
	private bool up;
	
	protected override void Start()
	{
		base.Start();
		
		fullscreenShader.Material.SetTexture("_NoiseMap", NoiseMapPulse);
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (!up)
		{
			cycleTimer -= (Time.deltaTime * 0.2f);
			
			if (cycleTimer < -2.0F)
			{
				up = true;
			}
		}
		else
		{
			cycleTimer += (Time.deltaTime * 0.2f);
			
			if (cycleTimer > 2.0F)
			{
				up = false;
			}
		}
		
		fullscreenShader.Material.SetFloat("_AMP", cycleTimer * 0.1f);
	}
}
