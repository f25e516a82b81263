using UnityEngine;

/// <summary>
/// Plays the music tracks and keeps track of the beat timing
/// </summary>
public class Music : Singleton<Music>
{
	/// <summary>
	/// Order must match the Tracks list, since the enum value is used as the list index.
	/// </summary>
	public enum TrackName
	{
		Menu,
		World1A,
		World1B,
		World2A,
		World2B,
		World3A,
		World3B,
		RemixSoccer,
		RageKage,
		Bicyclism,
	}

	/// <summary>
	/// Track data
	/// </summary>
	[System.Serializable]
	public class Track
	{
		public string Name;

		public AudioClip Audio;

		/// <summary>
		/// Beats per minute
		/// </summary>
		public int BPM = 120;

		/// <summary>
		/// Optional curve used to scale geometry types to match the beat
		/// </summary>
		public AnimationCurve MusicScaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
	}

	/// <summary>
	/// If true, music will not play in editor
	/// </summary>
	public bool MuteMusicInEditor;

	/// <summary>
	/// Available audio tracks
	/// </summary>
	public System.Collections.Generic.List<Track> Tracks = new System.Collections.Generic.List<Track>();

	/// <summary>
	/// Audio source for playing the music
	/// </summary>
	private AudioSource audioSource;

	/// <summary>
	/// Temp queue that is stored until a track is finished
	/// </summary>
	private System.Collections.Generic.List<AudioClip> queue = new System.Collections.Generic.List<AudioClip>();

	/// <summary>
	/// Low pass filter on the music source
	/// </summary>
	public AudioLowPassFilter LowPass { get; set; }

	/// <summary>
	/// Currently playing track
	/// </summary>
	public AudioClip CurrentAudioClip { get { return audioSource.clip; } }

	/// <summary>
	/// Currently playing track
	/// </summary>
	public Track CurrentTrack { get; private set; }

	/// <summary>
	/// Current playback time, stays the same at the end of the track
	/// </summary>
	public float PlaybackTime { get { return audioSource.time; } }

	private bool trackStarted;
	private float trackStartTime;

	public float TimeSinceTrackStart { get { return Time.time - trackStartTime; } }

	private float minutesPerBeat;

	public float MinutesPerBeat { get { return minutesPerBeat; } }

	private float secondsPerBeat;

	public float SecondsPerBeat { get { return secondsPerBeat; } }

	private void Awake()
	{
		// Outside the editor the mute flag is forced off, whatever the inspector value.
#if !UNITY_EDITOR
		MuteMusicInEditor = false;
#endif

		audioSource = GetComponent<AudioSource>();

		// Music volume is independent of the AudioListener volume.
		audioSource.ignoreListenerVolume = true;

		LowPass = GetComponent<AudioLowPassFilter>();
	}

	private void Update()
	{
		// Wait until a second in before marking the track as 'started'
		if (audioSource.time > 1)
		{
			trackStarted = true;
		}

		// When a track is finished, play the first one on the queue if there is one
		if (trackStarted && audioSource.time < 1 && queue.Count > 0)
		{
			PlayTrackInternal(queue[0]);
			queue.RemoveAt(0);

			Debug.Log("Poppped queue");
		}
	}

	/// <summary>
	/// Internal method to play a particular track
	/// </summary>
	/// <param name="track"></param>
	private void PlayTrackInternal(AudioClip track)
	{
		// Replaying the clip already loaded is ignored, so the track does not restart.
		if (!MuteMusicInEditor && track != null && audioSource.clip != track)
		{
			audioSource.clip = track;
			audioSource.loop = true;
			audioSource.Play();

			trackStarted = false;
			trackStartTime = Time.time;
		}
	}

	/// <summary>
	/// Plays an audio clip. Clears the current queue.
	/// </summary>
	/// <param name="track"></param>
	public void PlayTrack(AudioClip track)
	{
		ClearQueue();

		PlayTrackInternal(track);
	}

	/// <summary>
	/// Plays a track from Track enum. Clears the current queue.
	/// </summary>
	/// <param name="track"></param>
	public void PlayTrack(TrackName trackNumber)
	{
		// Beat timing is set only by this overload; PlayTrack(AudioClip) leaves CurrentTrack and
		// beat lengths unchanged.
		ClearQueue();

		CurrentTrack = Tracks[(int)trackNumber];
		// At 120 BPM, minutesPerBeat is 1/120 and secondsPerBeat 0.5. A BPM of 0 gives infinity.
		minutesPerBeat = 1f / (CurrentTrack.BPM);
		secondsPerBeat = minutesPerBeat * 60;

		PlayTrackInternal(CurrentTrack.Audio);
	}

	/// <summary>
	/// Clear current queue
	/// </summary>
	public void ClearQueue()
	{
		queue.Clear();
	}

	public void AddToQueue(AudioClip track)
	{
		// Same filter as playback: the clip already loaded and null are never queued.
		if (!MuteMusicInEditor && track != null && audioSource.clip != track)
		{
			queue.Add(track);
		}
	}

	public void Stop()
	{
		audioSource.Stop();
	}
}
