using UnityEngine;

/// <summary>
/// Base for events tied to music playback time: warning, start, per-frame update, and stop.
/// </summary>
public class MusicEvent : MonoBehaviour
{
	/// <summary>
	/// How long before the event a warning should appear
	/// </summary>
	public float WarningTime = 10;

	/// <summary>
	/// Song time in seconds where this should start
	/// </summary>
	public float StartTime;

	/// <summary>
	/// Song time in seconds where this should end (or continue until track loops)
	/// </summary>
	public float EndTime;

	/// <summary>
	/// Optional prefab to instantiate a few seconds before the event
	/// </summary>
	public GameObject WarningPrefab;

	/// <summary>
	/// Somewhat of a hack, we create the gameobject, then use this as a lock us it as a 'one time trigger'
	/// </summary>
	private bool triggered;

	private bool warned;

	private GameObject warningObj;

	protected virtual void EventStart()
	{
	}

	protected virtual void EventUpdate()
	{
	}

	protected virtual void EventStop()
	{
	}

	protected virtual void Update()
	{
		// Nothing happens before the round starts, even if playback time has already passed
		// StartTime.
		if (Music.Instance == null || !Game.Instance.RoundStarted)
			return;

		if (Music.Instance.PlaybackTime >= StartTime - WarningTime && Music.Instance.PlaybackTime <= EndTime && !warned)
		{
			if (WarningPrefab != null)
				warningObj = Instantiate(WarningPrefab);
			warned = true;
		}

		if (Music.Instance.PlaybackTime >= StartTime && Music.Instance.PlaybackTime <= EndTime && !triggered)
		{
			triggered = true;

			Destroy(warningObj);

			EventStart();
		}

		if (triggered)
		{
			EventUpdate();
		}

		// Stops once playback leaves the window, including when the looping track wraps to before
		// StartTime, which re-arms the warning and start.
		if (Music.Instance.PlaybackTime < StartTime || Music.Instance.PlaybackTime > EndTime)
		{
			if (triggered)
			{
				// In case we want this to happen more than once
				triggered = false;
				warned = false;

				EventStop();
			}
		}
	}
}
