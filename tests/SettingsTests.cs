/*
 * Checks the setup panel, language switching and a few scene helpers against the shared scene.
 * Scene's static setup wrote a config.ini, and these tests read it back through Ini after each
 * change.
 */
using System.IO;
using System.Net.Sockets;
using MelviLix.WebGL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fylo.Tests
{
    public class SettingsTests
    {
        static SystemSetupHandler Setup { get { return Scene.Find<SystemSetupHandler>("SystemSetupPanel"); } }
        /// <summary>
        /// Read fresh on each access, so each assert sees the file as it is right after a change.
        /// </summary>
        static string Ini { get { return File.ReadAllText(Scene.Dir + "/data/config.ini"); } }
        static string Label { get { return Scene.Find<Text>("MenuPanel/SystemSetupButton/Text").text; } }

        [Fact]
        public void SavedSettingsComeBackAndChangesAreSavedAtOnce()
        {
            // Stage off and collision distance 75 come from the ini that Scene wrote before the
            // start.
            Assert.False(Setup.StageToggle.isOn);
            Assert.True(Setup.Plane.activeSelf && !Setup.Stage.activeSelf);
            Assert.Equal("75", Setup.CollisionDistInputField.text);
            // FrameStatus was missing from that ini, and a default has been written for it.
            Assert.Contains("FrameStatus = False", Ini);

            Setup.GridToggle.isOn = true;
            Assert.Contains("Grid = True", Ini);
            Setup.BrightnessSlider.value = 0.5f;
            Assert.Contains("Brightness = 0.5", Ini);
            Setup.PosRangeToggle.isOn = true;
            Assert.True(Setup.RangeCube.activeSelf);
            Setup.StageToggle.isOn = true;
            Assert.True(Setup.Stage.activeSelf && !Setup.Plane.activeSelf);
            Assert.Contains("Stage = True", Ini);

            Setup.CollisionDistInputField.text = "60";
            Setup.CollisionDistInputField.onEndEdit.Invoke("60");
            Assert.Contains("CollisionDist = 60", Ini);
            // Text that is not a number is rejected, and the saved distance stays at 60.
            Setup.CollisionDistInputField.text = "far";
            Setup.CollisionDistInputField.onEndEdit.Invoke("far");
            Assert.Contains("CollisionDist = 60", Ini);
        }

        [Fact]
        public void TheMenuButtonShowsAndHidesTheSetupPanel()
        {
            Assert.False(Scene.SetupShownAtStart);
            Setup.gameObject.SetActive(false);
            var button = Scene.Find<Button>("MenuPanel/SystemSetupButton");
            button.onClick.Invoke();
            Assert.True(Setup.gameObject.activeSelf);
            button.onClick.Invoke();
            Assert.False(Setup.gameObject.activeSelf);
        }

        [Fact]
        public void LanguagesChangeEveryLabel()
        {
            // StartLabel is the label read right after the start, under LanguageSelect 1 from the
            // ini.
            Assert.Equal("系统设置", Scene.StartLabel);
            Scene.Find<Button>("PanelManager/FyloPlayerPanel/AudioEditButton").onClick.Invoke();
            Scene.Frames(1);
            using (var client = new TcpClient("127.0.0.1", 1702))
            {
                // The language can also be switched by a LanguageState command over TCP.
                client.GetStream().Write(PlayerTests.Frame("LanguageState", "Eng"));
                Assert.True(Scene.Until(() => Label == "System setup"));
            }
            // Setting the dropdown to 1 and then to 2 ends with option 2's labels and saves
            // LanguageSelect = 2.
            Setup.LanguageSelectDropdown.value = 1;
            Setup.LanguageSelectDropdown.value = 2;
            Assert.Equal("系統設置", Label);
            Assert.Equal("打開歌曲進行編輯，把剪切片段拖到時間軸上。", Scene.Find<Text>("PanelManager/AudioEditPanel/flight_timeline_matching/Guide").text);
            Assert.Contains("LanguageSelect = 2", Ini);

            LanguageManager.Instance.SetText(Scene.Find<Text>("MenuPanel/SystemSetupButton/Text"), "NoSuchKey");
            // An unknown text key gives an empty label.
            Assert.Equal("", Label);
            // The scene is left with the TChn language for later tests.
            LanguageManager.Instance.LanguageState("TChn");
        }

        [Fact]
        public void CarsDriveByInPairsAndAreRemovedFarAway()
        {
            var cars = GameObject.Find("Cars").transform;
            Assert.True(Scene.Until(() => cars.childCount >= 2));
            var first = cars.GetChild(0).gameObject;
            // 20 frames of 2.6 s carry about 52 s of driving.
            Scene.Frames(20, 2.6f);
            // Unity's overloaded bool conversion is false once the first car has been destroyed.
            Assert.False(first);
            // Cars are added and removed in pairs, so the count stays even.
            Assert.Equal(0, cars.childCount % 2);
        }

        [Fact]
        public void DebugTextShowsWithNonBreakingSpaces()
        {
            DebugManager.ShowText("drone 3 lost");
            // Every space is replaced with a non-breaking space.
            Assert.Equal("drone\u00A03\u00A0lost", Scene.Find<Text>("DebugText").text);
            var debug = DebugManager.Instance;
            DebugManager.Instance = null;
            // With no DebugManager instance, ShowText does nothing and the earlier text stays.
            DebugManager.ShowText("ignored");
            DebugManager.Instance = debug;
            Assert.Equal("drone\u00A03\u00A0lost", Scene.Find<Text>("DebugText").text);
        }

        [Fact]
        public void TheDanReaderReadsAFileAndReportsAMissingOne()
        {
            File.WriteAllText(Scene.Dir + "/show.dan", "dance");
            foreach (var (name, expected) in new[] { ("show.dan", "dance"), ("missing.dan", null) })
            {
                var reader = new WebGLDanFileReader("file://" + Scene.Dir + "/" + name);
                bool called = false;
                DebugManager.Instance.StartCoroutine(reader.ReadCoroutine(() => called = true));
                Assert.True(Scene.Until(() => called));
                // A missing file leaves ReadResult null and logs a failure message.
                Assert.Equal(expected, reader.ReadResult);
            }
            Assert.True(Scene.Logged("读取文件失败"));
        }
    }
}
