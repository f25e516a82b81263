using UnityEngine;
using System.Collections;

/// <summary>
/// Makes this game object move around with the beat
/// </summary>
public class Musical : MonoBehaviour
{
	/// <summary>
	/// If true, will convert a non-convex mesh collider into a convex one
	/// This is so we can pulsate non-kinematic mesh colliders
	/// </summary>
	public bool OptimizeColliders = true;

	/// <summary>
	/// Scale captured before any pulsing, the base all beat scaling multiplies.
	/// </summary>
	private Vector3 startScale;

	private float nextBeatTime;

	private float beatStartTime;

	// Transform that gets scaled; the split renderer child when colliders are optimized
	private Transform transformOverride;

	private void Start()
	{
		transformOverride = transform;
		startScale = transformOverride.localScale;

		var collider = GetComponent<MeshCollider>();
		var renderer = GetComponent<Renderer>();
		var mesh = GetComponent<MeshFilter>();

		// Split the mesh collider and the renderer into separate children so only the renderer is animated
		if (collider != null && renderer != null && OptimizeColliders)
		{
			// The collider stays at unit scale in its own child, so physics shapes are not
			// rescaled every frame.
			var colliderGo = new GameObject("collider");
			colliderGo.transform.SetParent(transform);

			var col = colliderGo.AddComponent<MeshCollider>();
			col.sharedMesh = collider.sharedMesh;
			col.convex = collider.convex;
			col.enabled = collider.enabled;

			var renderGo = new GameObject("renderer");
			renderGo.transform.SetParent(transform);

			var rend = renderGo.AddComponent<MeshRenderer>();
			var meshFilter = renderGo.AddComponent<MeshFilter>();
			// Assumes a MeshFilter exists whenever a MeshCollider and Renderer do.
			meshFilter.sharedMesh = mesh.sharedMesh;

			rend.sharedMaterials = renderer.sharedMaterials;
			rend.shadowCastingMode = renderer.shadowCastingMode;
			rend.receiveShadows = renderer.receiveShadows;

			colliderGo.transform.SetParent(transform);
			colliderGo.transform.localPosition = Vector3.zero;
			colliderGo.transform.localRotation = Quaternion.identity;
			colliderGo.transform.localScale = Vector3.one;
			colliderGo.layer = this.gameObject.layer;

			renderGo.transform.SetParent(transform);
			renderGo.transform.localPosition = Vector3.zero;
			renderGo.transform.localRotation = Quaternion.identity;
			renderGo.transform.localScale = Vector3.one;
			renderGo.layer = this.gameObject.layer;

			transformOverride = renderGo.transform;
			startScale = transformOverride.localScale;

			// Originals are removed so only the child copies remain; the root transform is never
			// scaled in this mode.
			Destroy(collider);
			Destroy(renderer);
			Destroy(mesh);
		}
	}

	/// <summary>
	/// Hook into the MusicalManager
	/// </summary>
	private void OnEnable()
	{
		if (MusicalManager.Instance != null)
		{
			MusicalManager.Instance.Add(this);
		}
		else
		{
			// The manager may not exist yet when this object enables, so registration is retried.
			StartCoroutine(FindManager());
		}
	}

	private void OnDisable()
	{
		if (MusicalManager.Instance != null)
		{
			MusicalManager.Instance.Remove(this);
		}
	}

	/// <summary>
	/// Slow hacky thing to wait for the MusicalManger 
	/// </summary>
	/// <returns></returns>
	private System.Collections.IEnumerator FindManager()
	{
		while (MusicalManager.Instance == null)
		{
			yield return new WaitForSeconds(0.1f);
		}

		MusicalManager.Instance.Add(this);

		yield break;
	}

	/// <summary>
	/// Called by MusicalManger to animate the geometry
	/// </summary>
    public void Animate()
	{
		var music = Music.Instance;

		if (transformOverride == null || music == null || music.CurrentTrack == null)
			return;

		// Beat phase is per object, measured from the first Animate call, not from the track
		// start, so objects can drift out of step with the audio.
		if (Time.time > nextBeatTime)
		{
			beatStartTime = Time.time;

			nextBeatTime = beatStartTime + music.SecondsPerBeat;
		}

		float t = Time.time - beatStartTime;
		// Normalized 0 to 1 position within the current beat, fed to the track's scale curve.
		float totalLerp = Mathf.Clamp01(t / music.SecondsPerBeat);

		float currentScale = music.CurrentTrack.MusicScaleCurve.Evaluate(totalLerp);

		transformOverride.localScale = startScale * currentScale;
	}
}
