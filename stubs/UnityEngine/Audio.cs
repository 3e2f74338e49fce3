// Stand-in for Unity's audio (no sound device: state and timing only): clips hold samples, sources keep time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType
    {
        WAV,
        MPEG
    }

    public class AudioClip : Object
    {
        float[] data;

        AudioClip()
        {
        }

        public float length { get { return (float)samples / frequency; } }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            clip.name = name;
            clip.data = new float[lengthSamples * channels];
            return clip;
        }

        /// <summary>Copies interleaved samples from frame offsetSamples on, as many as fit.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (start < 0 || start > this.data.Length)
            {
                return false;
            }
            Array.Copy(this.data, start, data, 0, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        /// <summary>Copies interleaved samples in from frame offsetSamples on, as many as fit.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (start < 0 || start > this.data.Length)
            {
                return false;
            }
            Array.Copy(data, 0, this.data, start, Math.Min(data.Length, this.data.Length - start));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> all = new List<AudioSource>();
        AudioClip current;

        public AudioSource()
        {
            all.Add(this);
        }

        public AudioClip clip
        {
            get { return current; }
            set { current = value; Stop(); }
        }

        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = current != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        /// <summary>Called once a frame by the host: playing sources move on, and stop at the clip's end.</summary>
        internal static void AdvanceAll(float deltaTime)
        {
            all.RemoveAll(s => s.destroyed);
            foreach (var source in all.ToArray())
            {
                if (!source.isPlaying)
                {
                    continue;
                }
                source.time += deltaTime;
                if (source.current == null || source.time >= source.current.length)
                {
                    source.Stop();
                }
            }
        }
    }
}
