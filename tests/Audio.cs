/*
 * Builds the audio tests' inputs: a 16 kHz mono 16-bit WAV written under Scene.Dir, a file's
 * length in seconds read back through NAudio, and a pointer event at a screen point.
 */
using System;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fylo.Tests
{
    public static class Audio
    {
        /// <summary>A mono 16 kHz WAV, a loud tone for the first loudSeconds and silent after.</summary>
        public static string Wav(string name, float seconds, float loudSeconds)
        {
            string path = Scene.Dir + "/" + name;
            using (var writer = new WaveFileWriter(path, new WaveFormat(16000, 16, 1)))
            {
                // A step of 0.3 rad a sample makes a tone of about 764 Hz; Wav(name, 10, 5) writes
                // 160000 samples, of which the first 80000 are loud.
                for (int i = 0; i < seconds * 16000; i++) writer.WriteSample(i < loudSeconds * 16000 ? (float)Math.Sin(i * 0.3) * 0.8f : 0f);
            }
            return path;
        }

        public static double Seconds(string path)
        {
            using (var reader = new AudioFileReader(path)) return reader.TotalTime.TotalSeconds;
        }

        public static PointerEventData At(float x, float y) { return new PointerEventData { position = new Vector2(x, y) }; }
    }
}
