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
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        // Set by Play; cleared by Stop, or once the clip has run its length
        // (in unscaled time, as audio ignores Time.timeScale). Without a clip it stays set until Stop.
        public bool isPlaying
        {
            get
            {
                if (!playing)
                {
                    return false;
                }
                if (clip == null)
                {
                    return true;
                }
                float elapsed = Time.unscaledTime - startTime;
                return elapsed >= 0f && elapsed < clip.length;
            }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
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
