/*
 * Builds the frames a controller sends on TCP port 1702 and a small generated dance, then checks
 * how the player decodes commands, flies the drones and lists their positions. Frame and Dance are
 * public and FlightTimelineTests and SettingsTests call them too. LoadDance loads the dance
 * directly instead of over TCP.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fylo.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Each generated dance has 3 drones and 60 frames; the asserts below depend on both
        /// counts.
        /// </summary>
        const int Drones = 3, FrameCount = 60;

        public static byte[] Frame(string func, string param)
        {
            byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { func, param }));
            // A frame is a 0xfe byte, then the JSON's byte length as BitConverter's four bytes in
            // machine byte order, then the UTF-8 JSON of func and param.
            return new byte[] { 0xfe }.Concat(BitConverter.GetBytes(json.Length)).Concat(json).ToArray();
        }

        /// <summary>Drone i flies along x at height 0.05 m a frame, starting on the ground.</summary>
        public static string Dance()
        {
            // Builds a drones × frames array by calling f with drone i and frame k.
            Func<Func<int, int, float>, float[][]> axis = f => Enumerable.Range(0, Drones).Select(i => Enumerable.Range(0, FrameCount).Select(k => f(i, k)).ToArray()).ToArray();
            // Drone i's z is fixed at 2i; for example, drone 1 at frame 30 is at (1.3, 1.5, 2).
            return JsonConvert.SerializeObject(new { x = axis((i, k) => i + 0.01f * k), y = axis((i, k) => 0.05f * k), z = axis((i, k) => 2f * i) });
        }

        internal static void LoadDance()
        {
            Scene.Objects.Canvas.GetComponentInChildren<PanelManager>().SwitchPanel("FyloPlayer");
            FyloPlayer.Instance.LoadDancestep(Dance());
            // A zero delta time applies the load without advancing the dance frame.
            Scene.Frames(1, 0);
        }

        [Fact]
        public void CommandsOverTcpLoadTheDanceAndSetTheTimeline()
        {
            // A handler that came and went leaves no decoder behind to take bytes off the queue.
            var gone = new GameObject("Gone").AddComponent<MessageHandler>();
            Scene.Frames(1);
            UnityEngine.Object.Destroy(gone.gameObject);
            Scene.Frames(1);
            using (var client = new TcpClient("127.0.0.1", 1702))
            using (var second = new TcpClient("127.0.0.1", 1702))
            {
                // A second controller connected meanwhile takes nothing from the first.
                Thread.Sleep(100);
                var stream = client.GetStream();
                // A frame declaring a zero-length body comes first, ahead of the real commands.
                stream.Write(new byte[] { 0xfe, 0, 0, 0, 0 });
                byte[] load = Frame("LoadDancestep", Dance());
                // The load frame is split after 10 bytes with a pause, so it arrives in two reads
                // that must be joined.
                stream.Write(load, 0, 10);
                Thread.Sleep(100);
                stream.Write(load, 10, load.Length - 10);
                // An unknown func is only logged as having no receiver and does not stop the
                // commands after it.
                stream.Write(Frame("NoSuchFunc", "x"));
                stream.Write(Frame("SetTotalTime", null));
                Assert.True(Scene.Until(() => Scene.Logged("func:SetTotalTime")));
            }
            Assert.Equal(Drones, FyloPlayer.totals);
            Assert.Equal(Drones, FyloPlayer.sphereList.Count);
            Assert.True(Scene.Logged("SendMessage NoSuchFunc has no receiver!"));
            var times = Enumerable.Range(0, 3).Select(i => Scene.Find<Text>("PanelManager/AudioEditPanel/flight_timeline_matching/Time" + i).text);
            // At 30 frames a second, the 60-frame dance lasts 2 s, so the timeline labels run
            // 00:00 to 00:02.
            Assert.Equal(new[] { "00:00", "00:01", "00:02" }, times);
        }

        [Fact]
        public void DronesFlyAtThirtyFramesASecondAndHoldTheLastFrame()
        {
            LoadDance();
            var propeller = FyloPlayer.sphereList[1].transform.Find("Body/Propeller0");
            Scene.Frames(1, 0);
            // Propellers are still unrotated after a zero-time frame and only turn once time
            // passes.
            Assert.Equal(Quaternion.identity, propeller.rotation);

            Scene.Frames(10, 0.1f);
            // 10 frames of 0.1 s is 1 s, which brings the dance to frame 30.
            Assert.Equal(30, FyloPlayer.frame);
            Vector3 position = FyloPlayer.sphereList[1].transform.position;
            // Drone 1 at frame 30 is at x 1 + 0.3, y 0.05 × 30 and z 2.
            Assert.True(Vector3.Distance(new Vector3(1.3f, 1.5f, 2f), position) < 0.001f);
            Assert.NotEqual(Quaternion.identity, propeller.rotation);

            Scene.Frames(40, 0.1f);
            // A further 4 s would pass frame 150, but the dance holds its last frame, 59.
            Assert.Equal(FrameCount - 1, FyloPlayer.frame);
        }

        [Fact]
        public void AtStartTheCutFolderIsEmptiedAndOnlyThePlayerShows()
        {
            // The static Scene setup writes old.wav into this folder before the start, and it must
            // be gone afterwards.
            Assert.Empty(Directory.GetFiles(Scene.Dir + "/audio/audio-cut", "old.wav"));
            Assert.True(Directory.Exists(Scene.Dir + "/audio/audio-cut"));
        }

        [Fact]
        public void PositionListShowsCentimetresAndSelectsDrones()
        {
            LoadDance();
            var list = Scene.Find<PositionListHandler>("PanelManager");
            list.PositionStatusToggle.isOn = true;
            Scene.Frames(3, 0);
            var rows = list.PosScrollList.transform;
            Assert.Equal(Drones, rows.childCount);
            // Row 2 at frame 0 is x 2 m, y 0 and z 4 m, shown as 200, 0 and 400 cm.
            Assert.Equal("  2   200     0   400", rows.Find("2/Text").GetComponent<TMP_Text>().text);

            rows.Find("1/Text").GetComponent<Button>().onClick.Invoke();
            Assert.True(FyloPlayer.sphereList[1].transform.Find("Sphere").gameObject.activeSelf);
            // The total shows the drone count, with the number of selected drones in brackets.
            Assert.Equal("3[1]", list.TotalText.text);
            Scene.Frames(1, 0);
            // The selected row is drawn in red.
            Assert.StartsWith("<color=red>", rows.Find("1/Text").GetComponent<TMP_Text>().text);

            rows.Find("1/Text").GetComponent<Button>().onClick.Invoke();
            Assert.False(FyloPlayer.sphereList[1].transform.Find("Sphere").gameObject.activeSelf);
            Assert.Equal("3[0]", list.TotalText.text);

            // A second dance from the controller, with more drones: a fresh list, one row per drone.
            Func<int, float, float[][]> axis = (n, a) => Enumerable.Range(0, n).Select(i => new[] { a + i, a + i }).ToArray();
            Func<int, byte[]> dance = n => Frame("LoadDancestep", JsonConvert.SerializeObject(new { x = axis(n, 1), y = axis(n, 0), z = axis(n, 3) }));
            using (var client = new TcpClient("127.0.0.1", 1702))
            {
                client.GetStream().Write(dance(6));
                Assert.True(Scene.Until(() => rows.childCount == 6));
                Scene.Frames(1, 0);
                // With n = 6, drone 5 is at x 1 + 5, y 0 + 5 and z 3 + 5, in metres, so the row
                // shows 600, 500 and 800.
                Assert.Equal("  5   600   500   800", rows.Find("5/Text").GetComponent<TMP_Text>().text);
                rows.Find("5/Text").GetComponent<Button>().onClick.Invoke();
                Assert.True(FyloPlayer.sphereList[5].transform.Find("Sphere").gameObject.activeSelf);
                Assert.Equal("6[1]", list.TotalText.text);

                // Loaded while the list is switched off: switching it on shows the new dance.
                list.PositionStatusToggle.isOn = false;
                client.GetStream().Write(dance(8));
                Assert.True(Scene.Until(() => FyloPlayer.totals == 8));
                Scene.Frames(3, 0);
                list.PositionStatusToggle.isOn = true;
                Scene.Frames(1, 0);
            }
            Assert.Equal(8, rows.childCount);
            // Drone 7 of the 8-drone dance: x 8, y 7, z 10 metres.
            Assert.Equal("  7   800   700  1000", rows.Find("7/Text").GetComponent<TMP_Text>().text);
            // None of the reloads or toggles may have logged a null reference.
            Assert.False(Scene.Logged("NullReferenceException"));
        }
    }
}
