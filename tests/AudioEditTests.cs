/*
 * Drives the scene's audio edit panel end to end through its buttons, drag triggers and module
 * methods, then checks labels, textures, playback and written files. Load opens the panel, starts
 * a load, waits for the song name and opens the cut tools. Cut builds on Load with a 10 s test
 * song and drags both lines, and SaveCut saves and reads back the saved file's length. Every
 * object is reached by hierarchy path under Module through Scene.Find. The x coordinates assume a
 * wave 800 units wide starting at x 560.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using com.zalbevia.educationdepartment.audiocut;
using NAudio.Lame;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Fylo.Tests
{
    public class AudioEditTests
    {
        const string Module = "PanelManager/AudioEditPanel/AudioEditModule";
        static AudioEditModule Editor { get { return AudioEditModule.Instance; } }
        static AudioCutToolModule Tool { get { return Scene.Find<AudioCutToolModule>(Module + "/AudioCutToolModule"); } }
        static Text Label(string path) { return Scene.Find<Text>(Module + "/" + path); }
        /// <summary>
        /// True while the module's Loading object is active; the tests wait for it to go before
        /// checking what a load or save left behind.
        /// </summary>
        static bool Loading { get { return Scene.Find<Transform>(Module + "/Loading").gameObject.activeSelf; } }

        /// <summary>Opens the audio panel and loads a 10 s song, loud for its first 5 s; the lines at 0 and 10 s.</summary>
        internal static void Load(string path, Action loading = null)
        {
            Scene.Find<Button>("PanelManager/FyloPlayerPanel/AudioEditButton").onClick.Invoke();
            // Clearing the name first lets the wait below tell the new song's name from the one
            // already shown.
            Label("SongName").text = "";
            Editor.loadToContext(path);
            // Runs right after loadToContext returns and before any wait, so it sees the state
            // while the load is still under way.
            loading?.Invoke();
            Assert.True(Scene.Until(() => Label("SongName").text != ""));
            Scene.Find<Button>(Module + "/AudioButtons/EditButton").onClick.Invoke();
        }

        /// <summary>Cuts 2 s to 5 s: the wave spans x 560..1360, 80 units a second.</summary>
        internal static void Cut()
        {
            Load(Audio.Wav("song.wav", 10, 5));
            // (720 - 560) / 80 = 2 s and (960 - 560) / 80 = 5 s.
            Drag("StartLine", 720);
            Drag("EndLine", 960);
            Scene.Frames(1);
        }

        /// <summary>Saves the cut and gives the saved file's length in seconds.</summary>
        static double SaveCut()
        {
            int id = Editor.audioCutId;
            Editor.SaveSongCutAudioFile();
            // The id goes up by one once the save is done, and the file is named by the id from
            // before that increase.
            Assert.True(Scene.Until(() => Editor.audioCutId == id + 1));
            return Audio.Seconds(Scene.Dir + "/audio/audio-cut/" + id + ".wav");
        }

        static void Drag(string line, float x)
        {
            var trigger = Scene.Find<EventTrigger>(Module + "/AudioCutToolModule/" + line);
            // No OnBeginDrag is sent: the line is moved by OnDrag and released by OnEndDrag at the
            // same point.
            trigger.OnDrag(Audio.At(x, 800));
            trigger.OnEndDrag(Audio.At(x, 800));
        }

        [Fact]
        public void LoadBakesTheWaveformAndShowsTheCutTools()
        {
            Load("file://" + Audio.Wav("song.wav", 10, 5));
            Assert.Equal("song.wav", Label("SongName").text);
            Assert.Equal("00:10", Label("TotalTime").text);
            var wave = (Texture2D)Scene.Find<RawImage>(Module + "/Wave").texture;
            Assert.Equal(800, wave.width);
            Assert.Equal(200, wave.height);
            // Column 200 of 800 is 2.5 s of 10, in the loud half, so it is drawn white; column 600
            // is 7.5 s, silent, so clear; row 100 is the middle of the 200-pixel height.
            Assert.Equal(Color.white, wave.GetPixel(200, 100));
            Assert.Equal(Color.clear, wave.GetPixel(600, 100));
            Assert.True(Tool.gameObject.activeSelf && Scene.Find<Transform>(Module + "/AudioButtons").gameObject.activeSelf);
            Assert.Equal(0, Tool.getStartTime(10));
            Assert.Equal(10, Tool.getEndTime(10));

            // An empty path changes nothing, which is checked at once without a wait.
            Editor.loadToContext("");
            Assert.Equal("song.wav", Label("SongName").text);

            // A file that is missing, or not audio, keeps the loaded song.
            File.WriteAllText(Scene.Dir + "/text.wav", "not audio");
            foreach (var path in new[] { Scene.Dir + "/missing.wav", Scene.Dir + "/text.wav" })
            {
                Editor.loadToContext(path);
                Assert.True(Scene.Until(() => !Loading));
                Assert.Equal("00:10", Label("TotalTime").text);
                Assert.Equal(800, Scene.Find<RawImage>(Module + "/Wave").texture.width);
            }
        }

        /// <summary>
        /// Native libc calls that swap the test process's standard input for a file.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        static extern int dup2(int oldfd, int newfd);
        [DllImport("libc", SetLastError = true)]
        static extern int open(string path, int flags);

        [Fact]
        public void OpenButtonLoadsTheChosenFileAndCancelLoadsNothing()
        {
            Load(Audio.Wav("song.wav", 10, 5));
            string answers = Scene.Dir + "/answers.txt";
            // Lines for whatever reads standard input: the chosen file's path first, then empty
            // lines.
            File.WriteAllText(answers, Audio.Wav("chosen.wav", 4, 4) + "\n\n");
            // Flags 0 opens the file read-only; dup2 onto descriptor 0 makes it standard input for
            // the rest of the process and returns 0 on success.
            Assert.Equal(0, dup2(open(answers, 0), 0));
            var openButton = Scene.Find<Button>(Module + "/SelectFileButton");

            openButton.onClick.Invoke();
            Assert.True(Scene.Until(() => Label("SongName").text == "chosen.wav"));
            Assert.Equal("00:04", Label("TotalTime").text);
            // This click meets the empty line after the path, and the song must stay chosen.wav.
            openButton.onClick.Invoke();
            Scene.Frames(5);
            Assert.Equal("chosen.wav", Label("SongName").text);
        }

        [Fact]
        public void HttpLoadSavesALocalCopyWhoseCutSaves()
        {
            byte[] song = File.ReadAllBytes(Audio.Wav("song.wav", 10, 5));
            var listener = new HttpListener();
            // A fixed local port; HttpListener.Start throws if something else holds it.
            int port = 17020;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            bool served = false;
            // Serves exactly one request after a 500 ms pause, setting served just before the
            // bytes go out.
            Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                await Task.Delay(500);
                served = true;
                await context.Response.OutputStream.WriteAsync(song);
                context.Response.Close();
            });
            // The frames go on while the song downloads.
            Load("http://127.0.0.1:" + port + "/remote.wav", () => Assert.False(served));
            listener.Stop();
            Assert.Equal("remote.wav", Label("SongName").text);
            Assert.True(File.Exists(Application.dataPath + "/remote.wav"));

            // The lines were never moved, so the cut spans the whole song: 10 s, checked to one
            // decimal place.
            Assert.Equal(10, SaveCut(), 1);
        }

        [Fact]
        public void Mp3LoadsAndShowsItsWaveform()
        {
            string path = Scene.Dir + "/song.mp3";
            using (var writer = new LameMP3FileWriter(path, new WaveFormat(44100, 16, 1), LAMEPreset.ABR_128))
            {
                var samples = new WaveFileReader(Audio.Wav("tone.wav", 3, 3)).ToSampleProvider();
                // The 16 kHz tone is resampled to 44.1 kHz and turned back into 16-bit PCM bytes
                // to match the writer's format.
                var pcm = new NAudio.Wave.SampleProviders.SampleToWaveProvider16(new NAudio.Wave.SampleProviders.WdlResamplingSampleProvider(samples, 44100));
                // 44100 samples × 2 bytes × 3 s = 264600 bytes, room for the whole tone in one
                // read.
                var buffer = new byte[44100 * 2 * 3];
                writer.Write(buffer, 0, pcm.Read(buffer, 0, buffer.Length));
            }
            Load(path);
            Assert.Equal("00:03", Label("TotalTime").text);
            // Column 400 is the middle of the 800-wide wave, where the all-loud tone is drawn.
            Assert.Equal(Color.white, ((Texture2D)Scene.Find<RawImage>(Module + "/Wave").texture).GetPixel(400, 100));
        }

        [Fact]
        public void CutLinesMoveWithinEachOtherAndBuildThePreview()
        {
            Cut();
            Assert.Equal(2, Tool.getStartTime(10), 3);
            Assert.Equal("00:02", Scene.Find<Text>(Module + "/AudioCutToolModule/StartLine/Time").text);
            Assert.Equal(5, Tool.getEndTime(10), 3);
            var preview = Scene.Find<RawImage>(Module + "/Wave/CutWave");
            Assert.True(preview.gameObject.activeSelf);
            // The 3 s between the lines at 80 units a second: 3 × 80 = 240.
            Assert.Equal(240, preview.texture.width);

            // x 1000 is 5.5 s, past the end line, and x 700 is 1.75 s, before the start line; both
            // drags are refused and the times stay 2 and 5.
            Drag("StartLine", 1000);
            Drag("EndLine", 700);
            Assert.Equal(2, Tool.getStartTime(10), 3);
            Assert.Equal(5, Tool.getEndTime(10), 3);

            // Set while hidden, a line shows at its new time.
            Tool.HideLines();
            Scene.Find<StartLineCuterOperation>(Module + "/AudioCutToolModule/StartLine").setStartLineTime(3, 10);
            Scene.Find<EndLineCuterOperation>(Module + "/AudioCutToolModule/EndLine").setEndLineTime(4, 10);
            Tool.startLineImg.gameObject.SetActive(true);
            Tool.endLineImg.gameObject.SetActive(true);
            Assert.Equal(3, Tool.getStartTime(10), 3);
            Assert.Equal(4, Tool.getEndTime(10), 3);
        }

        [Fact]
        public void AnEmptyRangeHidesThePreview()
        {
            Cut();
            // The end now equals the start, a zero-length range; the drag to x 100 lies left of
            // the wave, which starts at 560.
            Tool.setEndLineTime(2, 10);
            Drag("EndLine", 100);
            Assert.False(Scene.Find<RawImage>(Module + "/Wave/CutWave").gameObject.activeSelf);
        }

        [Fact]
        public void PlayRunsTheCutAndStopsAtItsEnd()
        {
            Cut();
            var play = Scene.Find<Button>(Module + "/AudioButtons/PlayButton");
            play.onClick.Invoke();
            Assert.Equal("stop", play.image.sprite.name);
            // Playback begins at the cut's start, 2 s.
            Assert.Equal(2, AudioManager.AudioSource.time);
            Scene.Frames(70);
            Assert.Equal("00:03", Label("PlayTime").text);

            play.onClick.Invoke();
            Assert.Equal("play", play.image.sprite.name);
            float paused = AudioManager.AudioSource.time;
            Scene.Frames(30);
            Assert.Equal(paused, AudioManager.AudioSource.time);

            play.onClick.Invoke();
            // Enough frames to pass the cut's 5 s end, where playback stops by itself and the
            // button goes back to play.
            Scene.Frames(240);
            Assert.False(AudioManager.AudioSource.isPlaying);
            Assert.Equal("00:05", Label("PlayTime").text);
            Assert.Equal("play", play.image.sprite.name);
        }

        [Fact]
        public void SaveWritesJustTheCut()
        {
            Cut();
            // The 2 s to 5 s cut gives a 3 s file, checked to two decimal places.
            Assert.Equal(3, SaveCut(), 2);

            // Once the song is gone a save fails: it is logged, the loading image goes and the id stays.
            File.Delete(Scene.Dir + "/song.wav");
            int id = Editor.audioCutId;
            Editor.SaveSongCutAudioFile();
            Assert.True(Scene.Until(() => !Loading));
            // The expected text is .NET's FileNotFoundException message for the deleted song.
            Assert.True(Scene.Logged("Could not find file '" + Scene.Dir + "/song.wav'"));
            Assert.Equal(id, Editor.audioCutId);
        }

        [Fact]
        public void AWiderModuleRebakesTheWaveformAndKeepsTheLineTimes()
        {
            Cut();
            foreach (var path in new[] { "", "/Wave", "/AudioCutToolModule" }) Scene.Find<RectTransform>(Module + path).sizeDelta = new Vector2(1000, 200);
            Scene.Frames(1);
            Assert.Equal(1000, Scene.Find<RawImage>(Module + "/Wave").texture.width);
            // At 1000 units for 10 s, 100 units a second, the 2 s start line sits at x 200.
            Assert.Equal(200, Tool.startLineImg.rectTransform.anchoredPosition.x, 3);
            Assert.Equal(2, Tool.getStartTime(10), 3);
            Assert.Equal(5, Tool.getEndTime(10), 3);
            // Restores the 800 width that Cut's x coordinates are worked out for.
            foreach (var path in new[] { "", "/Wave", "/AudioCutToolModule" }) Scene.Find<RectTransform>(Module + path).sizeDelta = new Vector2(800, 200);
            Scene.Frames(1);
        }
    }
}
