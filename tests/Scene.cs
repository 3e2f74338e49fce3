using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Fylo.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fylo.Tests
{
    /// <summary>The example's scene, built once for all tests (the scripts share static singletons and port 1702).</summary>
    public static class Scene
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "fylo-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly List<string> Log = new List<string>();
        public static readonly FyloScene Objects;
        /// <summary>The system-setup button's label right after the start, in the saved language.</summary>
        public static readonly string StartLabel;
        public static readonly bool SetupShownAtStart;

        static Scene()
        {
            Directory.CreateDirectory(Dir + "/data");
            Directory.CreateDirectory(Dir + "/audio/audio-cut");
            File.WriteAllText(Dir + "/audio/audio-cut/old.wav", "left from the last run");
            // Settings saved by an earlier start: these come back, the missing ones are written.
            File.WriteAllText(Dir + "/data/config.ini", "[Options]\nLanguageSelect = 1\nStage = False\n[Params]\nCollisionDist = 75\n");
            Application.dataPath = Dir + "/data";
            Application.logMessageReceived += (text, stack, type) => { lock (Log) Log.Add(text); };
            Objects = new FyloScene();
            UnityHost.Frame(1 / 60f);
            StartLabel = Find<UnityEngine.UI.Text>("MenuPanel/SystemSetupButton/Text").text;
            SetupShownAtStart = Find<Transform>("SystemSetupPanel").gameObject.activeSelf;
        }

        public static T Find<T>(string path) { return Objects.Find<T>(path); }

        public static void Frames(int count, float deltaTime = 1 / 60f)
        {
            for (int i = 0; i < count; i++) UnityHost.Frame(deltaTime);
        }

        /// <summary>Runs frames, with real time for worker threads, until done holds; false after ten seconds.</summary>
        public static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 1000; i++)
            {
                UnityHost.Frame(1 / 60f);
                if (done()) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        public static bool Logged(string text)
        {
            lock (Log) return Log.Exists(l => l.Contains(text));
        }
    }
}
