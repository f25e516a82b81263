/*
 * Pulses two UI Shadow offsets by |sin| of unscaled time so the shadow bounces away from (2, -3).
 * Start sets Active to false, so the bouncing runs only after something sets it back to true.
 */
using UnityEngine;
using UnityEngine.UI;

public class BouncyShadows : MonoBehaviour {

	Shadow[] shadows;
	public float Speed = 1.0f;
	public float Amount = 1.0f;
	public Color ShadowA;
	public Color ShadowB;
	public bool Active = true;

	[ContextMenu("Setup Shadows")]
	void SetupShadows()
	{
		// Shadow colours are forced opaque. Two shadows are added only when none exist, so any
		// existing shadows keep their own offsets and colours.
		ShadowA.a = ShadowB.a = 1.0f;
		shadows = GetComponents<UnityEngine.UI.Shadow>();
		
		if (shadows == null || shadows.Length == 0)
		{
			gameObject.AddComponent<UnityEngine.UI.Shadow>();
			gameObject.AddComponent<UnityEngine.UI.Shadow>();
			
			shadows = GetComponents<UnityEngine.UI.Shadow>();

			shadows[0].effectDistance = new Vector2(2.0f, -3.0f);
			shadows[1].effectDistance = new Vector2(2.0f, -3.0f);

			shadows[0].effectColor = ShadowA;
			shadows[1].effectColor = ShadowB;
		}
	}

	void Start () {

		Active = false;

		SetupShadows();
	}

	// Update is called once per frame
	void Update ()
	{
		if (!Active)
			return;

		for (int i = 0; i < shadows.Length; i++)
		{
			// With Amount 1, the sine peak moves the offset to (3, -4). Unscaled time keeps it
			// moving while the game is paused.
			Vector2 shadowValue = new Vector2(2.0f + Mathf.Abs(Mathf.Sin(Time.unscaledTime * Speed)) * Amount, -3.0f - Mathf.Abs(Mathf.Sin(Time.unscaledTime * Speed)) * Amount);
			shadows[i].effectDistance = shadowValue;
		}
	}
}
