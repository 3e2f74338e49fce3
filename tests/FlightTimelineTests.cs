/*
 * Drives the flight-timeline panel of the shared scene through its UI, checking the placed
 * SongCutItem times, button states, dialogs, merged audio files and playback. Most tests begin
 * with Ready, which clears the timeline, sets the flight time and makes a fresh 3 s cut. Place
 * then drags that cut's preview onto the timeline by calling the EventTrigger drag handlers
 * directly with points from Audio.At. The numbers follow 160 x units a second from x 160, with the
 * 480-wide cut centred where it is dropped. The scene and its singletons persist between tests, so
 * each test starts from Ready's reset.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using com.zalbevia.educationdepartment.audiocut;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Fylo.Tests
{
    public class FlightTimelineTests
    {
        const string Panel = "PanelManager/AudioEditPanel/flight_timeline_matching";
        static FlightTimelineMatchModule Timeline { get { return FlightTimelineMatchModule.Instance; } }
        static RectTransform Preview { get { return Scene.Find<RectTransform>("PanelManager/AudioEditPanel/AudioEditModule/Wave/CutWave"); } }
        /// <summary>
        /// Rebuilt on every read, so it reflects items added or removed since the last call.
        /// </summary>
        static SongCutItem[] Items { get { return Scene.Find<Transform>(Panel + "/songlist").GetComponentsInChildren<SongCutItem>(); } }
        static Button Button(string name) { return Scene.Find<Button>(Panel + "/" + name); }

        /// <summary>A 3 s cut ready to place on a clear 10 s timeline: 160 units a second from x 160.</summary>
        static void Ready(float flightTime = 10)
        {
            // Waits until the Wait overlay is hidden; Until gives up after about ten seconds and
            // the assert then fails.
            Assert.True(Scene.Until(() => !Scene.Find<Transform>(Panel + "/Wait").gameObject.activeSelf));
            // Ready always leaves merges in WAV; tests that want MP3 switch it back on afterwards.
            AudioManager.IfUseMp3 = false;
            // Clears items left on the timeline by earlier tests in the shared scene.
            Button("DeleteButton").onClick.Invoke();
            Timeline.Init(flightTime);
            AudioEditTests.Cut();
        }

        /// <summary>Drags the cut preview onto the timeline at x and drops it; true when an item was placed.</summary>
        static bool Place(float x)
        {
            // The item count and cut id are taken before the drag so the drop can be judged
            // against them.
            int count = Items.Length, id = AudioEditModule.Instance.audioCutId;
            var trigger = Preview.GetComponent<EventTrigger>();
            // The drag starts at the preview's own position, as a pointer picking it up would.
            trigger.OnBeginDrag(Audio.At(Preview.position.x, Preview.position.y));
            trigger.OnDrag(Audio.At(Preview.position.x, Preview.position.y));
            trigger.OnDrag(Audio.At(x, 300));
            trigger.OnEndDrag(Audio.At(x, 300));
            Scene.Frames(1);
            // One frame after the drop, an unchanged count means the timeline refused the cut.
            if (Items.Length == count) return false;
            // A placed cut is only done once audioCutId has risen by exactly one from its value
            // before the drag.
            Assert.True(Scene.Until(() => AudioEditModule.Instance.audioCutId == id + 1));
            return true;
        }

        static DialogManager[] Dialogs()
        {
            return Scene.Find<Transform>("MessageWindow").GetComponentsInChildren<DialogManager>();
        }

        static DialogManager LastDialog()
        {
            // The newest dialog is the last child under MessageWindow.
            return Dialogs().Last();
        }

        /// <summary>True while this process holds the file open.</summary>
        static bool Open(string path)
        {
            // Scans this process's Linux file-descriptor links and compares each target with the
            // file's full path.
            foreach (var fd in Directory.GetFiles("/proc/self/fd"))
            {
                try { if (new FileInfo(fd).LinkTarget == Path.GetFullPath(path)) return true; }
                catch (IOException) { }
            }
            return false;
        }

        static void Play()
        {
            Button("PlayButton").onClick.Invoke();
            // A click alone only starts playback, so this waits for the AudioSource to report
            // playing.
            Assert.True(Scene.Until(() => AudioManager.AudioSource.isPlaying));
        }

        [Fact]
        public void ACutIsPlacedOnlyOnceTheFlightTimeIsSet()
        {
            Ready(0);
            // With a zero flight time the drop is refused and no item appears.
            Assert.False(Place(400));
            Timeline.Init(10);
            Vector2 size = Preview.sizeDelta;
            var trigger = Preview.GetComponent<EventTrigger>();
            trigger.OnBeginDrag(Audio.At(Preview.position.x, Preview.position.y));
            trigger.OnDrag(Audio.At(Preview.position.x, Preview.position.y));
            trigger.OnDrag(Audio.At(400, 300));
            // While dragged, the preview widens to a 3 s cut at 160 units a second: 3 × 160 = 480.
            Assert.Equal(new Vector2(480, 100), Preview.sizeDelta);
            trigger.OnEndDrag(Audio.At(400, 300));
            Scene.Frames(1);
            // After the drop, the preview returns to the size it had before the drag.
            Assert.Equal(size, Preview.sizeDelta);
            var item = Items.Single();
            // Dropped centred on x 400, the cut's left edge is 400 − 240 = 160, the timeline's
            // start, so it begins at 0 s and ends at 3 s.
            Assert.Equal(0, item.StartTime, 3);
            Assert.Equal(3, item.EndTime, 3);
            // The cut file is written in the background, so its existence is polled.
            Assert.True(Scene.Until(() => File.Exists(item.song_fliePath)));
            Assert.True(Button("DeleteButton").interactable && Button("PlayButton").interactable && Button("SaveButton").interactable);
            Assert.False(Scene.Find<Transform>(Panel + "/Guide").gameObject.activeSelf);
        }

        [Fact]
        public void ASmallOverlapIsNudgedClearAndALargeOneRefused()
        {
            Ready();
            Assert.True(Place(400));
            // Centred on 875, the cut would start at (875 − 400) / 160 ≈ 2.97 s, overlapping the
            // first item by 0.03 s; the assert below shows it moved to 3 s.
            Assert.True(Place(875));
            Assert.Equal(3, Items.Max(i => i.StartTime), 3);
            // At 700 the start would be 1.875 s, an overlap of 1.125 s with the first item, which
            // is refused with a dialog.
            Assert.False(Place(700));
            var dialog = LastDialog();
            Assert.True(dialog.gameObject.activeSelf);
            Assert.Equal(LanguageManager.Instance.GetText("InvalidTitle"), dialog.TitleText.text);
            Assert.NotEqual("", dialog.TitleText.text);
        }

        [Fact]
        public void ACutWiderThanTheTimelineIsRefused()
        {
            Ready(2);
            // A 3 s cut cannot fit on a 2 s timeline wherever it is dropped.
            Assert.False(Place(960));
        }

        [Fact]
        public void APlacedItemMovesWithinTheTimelineAndKeepsClearOfOthers()
        {
            Ready();
            // Items start at 0 s (0–3 s) and at (1200 − 400) / 160 = 5 s (5–8 s).
            Place(400);
            Place(1200);
            var item = Items.First(i => i.StartTime == 0);
            var trigger = item.GetComponent<EventTrigger>();
            trigger.OnBeginDrag(Audio.At(400, 300));
            // Dragging 300 units left would put the start at −1.875 s; it stays clamped at 0.
            trigger.OnDrag(Audio.At(100, 300));
            trigger.OnEndDrag(Audio.At(100, 300));
            Assert.Equal(0, item.StartTime, 3);

            trigger.OnBeginDrag(Audio.At(400, 300));
            // Moving 700 units right would span 4.375–7.375 s, across the other item, so the item
            // does not move.
            trigger.OnDrag(Audio.At(1100, 300));
            trigger.OnEndDrag(Audio.At(1100, 300));
            Assert.Equal(0, item.StartTime, 3);

            var other = Items.First(i => i != item).GetComponent<EventTrigger>();
            other.OnBeginDrag(Audio.At(1200, 300));
            // Moving the second item 700 units right would end it at 12.375 s; it is held so that
            // it ends exactly at 10 s.
            other.OnDrag(Audio.At(1900, 300));
            other.OnEndDrag(Audio.At(1900, 300));
            Assert.Equal(10, Items.Max(i => i.EndTime), 3);
        }

        [Fact]
        public void PlayMergesTheCutsWithSilenceBetweenAndSeeks()
        {
            Ready();
            Place(400);
            // Items span 0–3 s and (1280 − 400) / 160 = 5.5 s to 8.5 s.
            Place(1280);
            Play();
            // Merging must leave none of the cut files held open by this process.
            Assert.DoesNotContain(Items, i => Open(i.song_fliePath));
            string merged = Scene.Dir + "/audio/audio-cut/combine-file.wav";
            // 16000 samples a second for the full 10 s timeline.
            float[] samples = new float[16000 * 10];
            using (var reader = new WaveFileReader(merged)) Assert.Equal(samples.Length, reader.ToSampleProvider().Read(samples, 0, samples.Length));
            // Each offset is in samples at 16000 a second: 1–3 s holds the first cut, 3–5.5 s
            // (48000 to 88000) is pure silence, and 5.5–6 s holds the second cut.
            Assert.Contains(samples.Skip(16000).Take(32000), s => s != 0);
            Assert.True(samples.Skip(16000 * 3).Take(40000).All(s => s == 0));
            Assert.Contains(samples.Skip(88000).Take(8000), s => s != 0);
            Assert.Equal("00:10", Scene.Find<Text>(Panel + "/Time2").text);

            var line = Scene.Find<RectTransform>(Panel + "/DisplayLine");
            Scene.Frames(130);
            // About 2.2 s of 1/60 s frames must have carried the play line to the right.
            Assert.True(line.anchoredPosition.x > 300);
            Button("PlayButton").onClick.Invoke();
            Assert.False(AudioManager.AudioSource.isPlaying);
            float paused = AudioManager.AudioSource.time;
            Play();
            // Resuming picks up from the paused time, within a tenth of a second.
            Assert.InRange(AudioManager.AudioSource.time, paused, paused + 0.1f);
            Button("PlayButton").onClick.Invoke();

            var trigger = line.GetComponent<EventTrigger>();
            // Dropping the line at x 960 seeks to (960 − 160) / 160 = 5 s.
            trigger.OnBeginDrag(Audio.At(960, 300));
            trigger.OnDrag(Audio.At(960, 300));
            trigger.OnEndDrag(Audio.At(960, 300));
            Assert.Equal(5, AudioManager.AudioSource.time, 2);
            Play();
            Assert.InRange(AudioManager.AudioSource.time, 5, 5.1f);
        }

        [Fact]
        public void WithMp3TheMergeIsEncodedAndPlays()
        {
            Ready();
            AudioManager.IfUseMp3 = true;
            Place(400);
            Play();
            Assert.DoesNotContain(Items, i => Open(i.song_fliePath));
            Assert.True(File.Exists(Scene.Dir + "/audio/audio-cut/combine-file.mp3"));
            // The MP3 merge covers the full 10 s flight time, not just the 3 s cut.
            Assert.Equal(10, AudioManager.AudioSource.clip.length, 0);
        }

        [Fact]
        public void SaveCopiesTheMergeAndShowsItsMessage()
        {
            Ready();
            Place(400);
            Button("SaveButton").onClick.Invoke();
            // The saved copy's name is only matched by its leading "20" and its .wav extension.
            Assert.True(Scene.Until(() => Directory.GetFiles(Scene.Dir + "/audio", "20*.wav").Length > 0));
            var dialog = LastDialog();
            Assert.Equal(LanguageManager.Instance.GetText("SaveSuccessContent"), dialog.ContentText.text);
            Scene.Frames(1);
            dialog.YesButton.onClick.Invoke();
            Assert.False(dialog.gameObject.activeSelf);
            // Closing with Yes hides the dialog and records YES as its result.
            Assert.Equal(DialogManager.YES, dialog.Result());
            var other = LastDialog();
            other.CancelButton.onClick.Invoke();
            Assert.Equal(DialogManager.CANCEL, other.Result());
        }

        [Fact]
        public void AMergeThatCannotReadACutSavesNothingAndShowsNoSuccess()
        {
            // The same failure is checked for both the WAV and the MP3 merge.
            foreach (bool mp3 in new[] { false, true })
            {
                Ready();
                AudioManager.IfUseMp3 = mp3;
                Place(400);
                Place(1200);
                // Removing the second cut's file makes the merge fail when it reads it.
                File.Delete(Items[1].song_fliePath);
                int dialogs = Dialogs().Length;
                Button("SaveButton").onClick.Invoke();
                Assert.True(Scene.Until(() => !Scene.Find<Transform>(Panel + "/Wait").gameObject.activeSelf));
                Scene.Frames(2);
                Assert.True(Scene.Logged("Could not find file '" + Path.GetFullPath(Items[1].song_fliePath) + "'"));
                // An unchanged dialog count means no success message was shown.
                Assert.Equal(dialogs, Dialogs().Length);
            }
        }

        [Fact]
        public void ClearRemovesTheItemsAndStopsTheSong()
        {
            Ready();
            Place(400);
            Play();
            Button("DeleteButton").onClick.Invoke();
            Scene.Frames(1);
            Assert.Empty(Items);
            Assert.False(Button("SaveButton").interactable);
            Assert.False(AudioManager.AudioSource.isPlaying);
            // With the timeline empty, the guide is shown again and saving is disabled.
            Assert.True(Scene.Find<Transform>(Panel + "/Guide").gameObject.activeSelf);
        }

        [Fact]
        public void TheNextSceneArrowRestartsTheDanceInThePlayer()
        {
            Scene.Objects.Canvas.GetComponentInChildren<PanelManager>().SwitchPanel("FyloPlayer");
            Scene.Frames(3);
            using (var client = new TcpClient("127.0.0.1", 1702))
            {
                // The dance arrives over TCP as a LoadDancestep frame built by PlayerTests.Frame.
                client.GetStream().Write(PlayerTests.Frame("LoadDancestep", PlayerTests.Dance()));
                // Waits for the player's load flag to drop and then come back with sendEnd set, so
                // the load has finished.
                Assert.True(Scene.Until(() => !FyloPlayer.load) && Scene.Until(() => MessageHandler.sendEnd && FyloPlayer.load));
            }
            Scene.Frames(20);
            Scene.Find<Button>("PanelManager/FyloPlayerPanel/AudioEditButton").onClick.Invoke();
            Button("NextSceneButton").onClick.Invoke();
            // A zero delta time lets the switch take effect without playback advancing.
            Scene.Frames(1, 0);
            Assert.True(FyloPlayer.Instance.gameObject.activeSelf);
            Assert.False(Scene.Find<Transform>("PanelManager/AudioEditPanel").gameObject.activeSelf);
            Assert.Equal(0, FyloPlayer.frame);
        }
    }
}
