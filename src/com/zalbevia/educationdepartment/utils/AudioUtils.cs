using System;
using NAudio.Wave;
using UnityEngine;

namespace com.zalbevia.educationdepartment.utils
{
    public static class AudioUtils
    {
        /// <summary>
        /// Draws the clip's loudness into a width x height texture: each column is as tall as the
        /// loudest of samplesPerColumn samples read evenly across its share of the clip; silence
        /// leaves the column empty.
        /// </summary>
        public static Texture2D BakeAudioWaveform(AudioClip clip, int samplesPerColumn, int width, int height)
        {
            Texture2D texture = new Texture2D(width, height);
            float[] data = new float[clip.samples * clip.channels];
            clip.GetData(data, 0);
            for (int x = 0; x < width; x++)
            {
                long from = (long)data.Length * x / width;
                long to = (long)data.Length * (x + 1) / width;
                long step = Math.Max(1, (to - from) / samplesPerColumn);
                float peak = 0;
                for (long i = from; i < to; i += step)
                {
                    peak = Math.Max(peak, Math.Abs(data[i]));
                }
                float half = Math.Min(peak, 1f) * height / 2;
                for (int y = 0; y < height; y++)
                {
                    texture.SetPixel(x, y, Math.Abs(y + 0.5f - height / 2f) < half ? Color.white : Color.clear);
                }
            }
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Writes the clip as 16-bit PCM WAV.
        /// </summary>
        public static void SaveWav(string path, AudioClip clip)
        {
            float[] data = new float[clip.samples * clip.channels];
            clip.GetData(data, 0);
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(clip.frequency, 16, clip.channels)))
            {
                writer.WriteSamples(data, 0, data.Length);
            }
        }
    }
}
