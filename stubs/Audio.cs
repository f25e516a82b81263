// Stand-in for Unity's audio: clips with a length, sources whose play time advances and loops; no sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool ignoreListenerVolume;
        [NonSerialized] float timeField;
        [NonSerialized] bool playing;

        /// <summary>Stand-in only: every clip given to PlayOneShot, in order.</summary>
        [NonSerialized] public List<AudioClip> OneShots = new List<AudioClip>();

        public float time
        {
            get { return timeField; }
            set { timeField = value; }
        }

        public void Play()
        {
            playing = clip != null;
            timeField = 0;
        }

        public void Stop()
        {
            playing = false;
            timeField = 0;
        }

        /// <summary>
        /// The clip is only recorded and volumeScale is ignored in this stub, while Unity plays the
        /// clip at a volume scaled by it.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1)
        {
            OneShots.Add(oneShot);
        }

        /// <summary>Moves every playing source on by real time, wrapping looped clips.</summary>
        internal static void Advance(float seconds)
        {
            foreach (AudioSource source in Engine.Live<AudioSource>())
            {
                if (source.playing && source.enabled)
                {
                    source.timeField += seconds;
                    float length = source.clip.length;
                    if (source.timeField >= length)
                    {
                        if (source.loop && length > 0)
                        {
                            source.timeField %= length;
                        }
                        else
                        {
                            source.Stop();
                        }
                    }
                }
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public class AudioLowPassFilter : Behaviour
    {
    }
}
