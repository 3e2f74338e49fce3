// The host's start: builds the scene and runs Unity's frame loop at about 60 frames a second until stopped.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Fylo.Example
{
    public static class Program
    {
        public static void Main()
        {
            bool running = true;
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; running = false; };
            new FyloScene();
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (running)
            {
                double now = clock.Elapsed.TotalSeconds;
                UnityHost.Frame((float)(now - last));
                last = now;
                Thread.Sleep(Math.Max(0, (int)((last + 1 / 60.0 - clock.Elapsed.TotalSeconds) * 1000)));
            }
            // Leaving play mode destroys the scene: MessageHandler stops its decoder thread and Server closes the port.
            UnityEngine.Object.Destroy(GameObject.Find("MessageHandler"));
            UnityHost.Frame(0);
        }
    }
}
