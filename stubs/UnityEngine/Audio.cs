// Stand-in for Unity's engine: AudioSource, AudioClip, AudioMixer and AudioMixerGroup. No sound is
// made; they hold their state.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float m_Length;

        public float length => m_Length;

        // Stand-in extra: a silent clip with this name and length in seconds.
        public static AudioClip Create(string name, float length = 1f)
        {
            return new AudioClip { name = name, m_Length = length };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioMixerGroup outputAudioMixerGroup;
        public bool mute;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] bool paused;
        [NonSerialized] float startTime;
        [NonSerialized] float pausedAt;

        // Set by Play; cleared by Stop, by Pause, or once a non-looping clip has run its length
        // (in unscaled time, as audio ignores Time.timeScale). Without a clip it stays set until Stop.
        public bool isPlaying
        {
            get
            {
                if (!playing || paused)
                {
                    return false;
                }
                if (clip == null || loop || pitch == 0f)
                {
                    return true;
                }
                float elapsed = (Time.unscaledTime - startTime) * Math.Abs(pitch);
                return elapsed >= 0f && elapsed < clip.length;
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                paused = true;
                pausedAt = Time.unscaledTime;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startTime += Time.unscaledTime - pausedAt;
            }
        }

        // One-shots overlap the source's own clip and leave isPlaying alone.
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public AudioMixer(string name)
        {
            this.name = name;
        }

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        // False for a parameter never set, as Unity answers for one that is not exposed.
        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name)
        {
            return values.Remove(name);
        }
    }

    public class AudioMixerGroup : Object
    {
        readonly AudioMixer mixer;

        public AudioMixerGroup(AudioMixer audioMixer, string name)
        {
            mixer = audioMixer;
            this.name = name;
        }

        public AudioMixer audioMixer => mixer;
    }
}
