/*
 * Lays cut song clips onto a timeline whose width stands for the flight's total time, merges them
 * into one audio file with silence in the gaps, and plays or saves that file. SetSongItem creates
 * a SongCutItem for the current cut and raises isSongCutChange. Play or save then merges the clips
 * on a worker thread through CombineWav or CombineMp3, which set isCombineSongChange, and
 * LoadCombineAudioFile loads the result into AudioManager and resets the total time to the clip's
 * length. isSave stays true until a merge succeeds, so SaveCombineAudio copies the merged file to
 * the final path once per merge. Timeline x positions and seconds convert through the ratio of
 * timeline width to flight_total_time, so Init must set a positive time before clips can be
 * placed.
 */
using Newtonsoft.Json;
using NAudio.Lame;
using NAudio.Wave;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using com.zalbevia.educationdepartment.utils;
using UnityEngine.EventSystems;
using System.Threading.Tasks;
using com.zalbevia.educationdepartment.audiocut;
using System;

namespace com.zalbevia.educationdepartment.audiocut
{
    public class FlightTimelineMatchModule : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; SongCutItem calls CheckInvaild and sets isSongCutChange through it, so the
        /// last module to wake is the one the items report to.
        /// </summary>
        public static FlightTimelineMatchModule Instance;

        [SerializeField]
        private Image displaylineImg;
        /// <summary>
        /// Start, midpoint and end labels of the timeline, filled by setTimeText; it writes indexes
        /// 0 to 2, so at least three entries are needed.
        /// </summary>
        [SerializeField]
        private Text[] time_text;
        [SerializeField]
        private Text playTimeDisplay;
        [SerializeField]
        private GameObject songitem_prefab;
        [SerializeField]
        private GameObject waitImg;//读取时等待图标

        [SerializeField]
        private Text Guide_Text; //点击搜索歌曲进行编辑，希望有一段有想法就从这段开始吧

        /// <summary>
        /// playBtn is the play/pause toggle whose sprite isPlayBtn swaps; PlayBtn below is only
        /// enabled or disabled together with the clip list.
        /// </summary>
        [SerializeField]
        private Button playBtn;
        [SerializeField]
        private Button DeleteBtn;
        [SerializeField]
        private Button PlayBtn;
        [SerializeField]
        private Button SaveBtn;

        [HideInInspector]
        public bool isSongCutChange = false;
        /// <summary>
        /// False only between a successful merge and the next SaveCombineAudio copy.
        /// </summary>
        [HideInInspector]
        public bool isSave = false;

        private bool _isPlayBtn = true;

        /// <summary>
        /// True shows the play sprite and makes OnPlayPauseBtnClick play; false shows the stop
        /// sprite and makes it pause. Each set loads the sprite from Resources again.
        /// </summary>
        public bool isPlayBtn
        {
            get { return _isPlayBtn; }
            set {
                _isPlayBtn = value;
                if (_isPlayBtn)
                {
                    playBtn.image.sprite = Resources.Load<Sprite>("UI/new/play2");
                }
                else
                {
                    playBtn.image.sprite = Resources.Load<Sprite>("UI/new/stop2");
                }
            }
        }

        /// <summary>
        /// Clips on the timeline; the merge sorts this list in place by StartTime, and
        /// CheckSongItemOverLaps tests placements against it.
        /// </summary>
        List<SongCutItem> songCutItemList = new List<SongCutItem>();

        public Image timeline_image;

        //音频编辑界面 -完整音频播放器
        private bool isCombineSongChange = false;

        /// <summary>
        /// Seconds that the full timeline width stands for; Init sets it, and a loaded merge
        /// replaces it with the merged clip's length.
        /// </summary>
        private float flight_total_time;
        /// <summary>
        /// Playback start in seconds, set by pausing or dropping the display line and reset to 0 by
        /// clearing.
        /// </summary>
        private float flight_display_time;

        /// <summary>
        /// SetSongItem returns early while this holds, so no clip gets sized by dividing by a zero
        /// total.
        /// </summary>
        public bool isFlightTimeUnset { get { return flight_total_time <= 0; } }


        private void Awake()
        {
            // Nothing has been merged yet, so a save now copies nothing.
            isSave = true;
            Instance = this;
        }

        public void Init(float time)
        {
            flight_total_time = time;
            setTimeText(flight_total_time);
        }

        private void setTimeText(float time)
        {
            // Labels show whole seconds: a total of 185 s gives 00:00, 01:32 and 03:05.
            time_text[0].text = transTimeToMinSec(0);
            time_text[1].text = transTimeToMinSec(time / 2);
            time_text[2].text = transTimeToMinSec(time);
        }

        private string transTimeToMinSec(float time)
        {
            // The cast truncates fractions, so 125.9 s prints as 02:05; minutes above 99 print
            // with more than two digits.
            return string.Format("{0:D2}:{1:D2}", (int)time / 60, (int)time % 60);
        }

        public void OnPlayPauseBtnClick()
        {
            if (isPlayBtn)
            {
                OnPlayClick();
            }
            else
            {
                OnPauseClick();
            }
        }

        /**************音频合成器-播放器部分**************/
        //点击播放
        public async void OnPlayClick()
        {
            await OnPlayClickTask();
        }

        private async Task OnPlayClickTask()
        {
            // Picks the newest source: unmerged clip changes are merged first (the merge also
            // loads and plays), a merged but unloaded file is loaded and then played, otherwise
            // the loaded song plays from flight_display_time.
            if (isSongCutChange)
            {
                await CombineAudioFilePerform(false);
            }
            else if(isCombineSongChange)
            {
                // Returns before loading ends; the coroutine starts playback itself once the clip
                // is in.
                StartCoroutine(LoadCombineAudioFile(true));
            }
            else
            {
                AudioManager.Instance.PlayFlightSong(flight_display_time,true);
            }
        }

        //加载本地完整音频
        private IEnumerator LoadCombineAudioFile(bool isplay = false)
        {
            string fileName = PathManager.SavePath_CombineAudio;
            AudioType audioType = AudioType.MPEG;
            // A path containing .wav loads as WAV; any other path loads as MPEG.
            if (fileName.Contains(".wav"))
            {
                audioType = AudioType.WAV;
            }
            using UnityWebRequest webRequest = UnityWebRequestMultimedia.GetAudioClip("file://" + fileName, audioType);
            // The wait icon is hidden again on both the success and the error branch.
            waitImg.SetActive(true);
            yield return webRequest.SendWebRequest();
            // A request error leaves clip null, which takes the error branch and keeps the
            // previous clip and flags.
            AudioClip clip = string.IsNullOrEmpty(webRequest.error) ? DownloadHandlerAudioClip.GetContent(webRequest) : null;
            if (clip != null)
            {
                AudioManager.Instance.SetFlightSongClip(clip);
                // The merged file's real length replaces the flight time, and the three labels
                // follow it.
                flight_total_time = clip.length;
                setTimeText(flight_total_time);
                // Cleared here so the next play goes straight to PlayFlightSong without reloading.
                isCombineSongChange = false;
                waitImg.SetActive(false);
                if (isplay)
                {
                    AudioManager.Instance.PlayFlightSong(flight_display_time, true);
                }
            }
            else
            {
                Debug.Log("读取出错");
                waitImg.SetActive(false);
            }
        }

        public void OnPauseClick()
        {
            // Remembers where playback stopped so the next play resumes from there.
            flight_display_time = AudioManager.AudioSource.time;
            AudioManager.Instance.PauseFlightSong();
        }

        public async void OnSaveCombieClick()
        {
            if(isSongCutChange)
            {
                // Merging first also sets isSave to false, which lets SaveCombineAudio copy the
                // new file; a merge that failed saves nothing.
                if (!await CombineAudioFilePerform(true)) return;
            }
            // When nothing new was merged since the last save, SaveCombineAudio returns without
            // copying.
            SaveCombineAudio();//保存音频
        }


        public void OnClearBtnClick()//清空
        {
            // Destroys every clip object, then puts flags, buttons, playback position and the
            // display line back to the empty state.
            foreach(SongCutItem song in songCutItemList)
            {
                Destroy(song.gameObject);
            }
            // The list is emptied after the loop so the foreach never walks a changed list.
            songCutItemList.Clear();

            Guide_Text.gameObject.SetActive(true);
            isCombineSongChange = false;
            isSongCutChange = false;
            flight_display_time = 0;
            DeleteBtn.interactable = false;
            PlayBtn.interactable = false;
            SaveBtn.interactable = false;
            AudioManager.Instance.StopFlightSong();

            displaylineImg.gameObject.SetActive(false);
        }


        public void OnNextSceneClick()//点击左下角箭头图片
        {
            // Only moves on when MessageHandler.sendEnd is set; otherwise the click does nothing.
            if (MessageHandler.sendEnd)
            {
                PanelManager.Instance.SwitchPanel("FyloPlayer");
                FyloPlayer.Instance.ReLoadDancesteBase();
            }

        }


        public float GetDisplayerTime(float x)
        {
            // Maps an x offset on the timeline to seconds: x 300 on a 600-wide timeline with a 240
            // s total gives 120 s.
            return (x / timeline_image.rectTransform.rect.width) * flight_total_time;
        }

        public void setDisplayLine(float displayTime, float totalTime)
        {
            if (!displaylineImg.gameObject.activeSelf)
            {
                displaylineImg.gameObject.SetActive(true);
            }
            Vector2 vector2 = displaylineImg.rectTransform.anchoredPosition;
            // Inverse of GetDisplayerTime: 120 s of 240 on a 600-wide timeline puts the line at x
            // 300.
            vector2.x = timeline_image.rectTransform.rect.width * displayTime / totalTime;
            displaylineImg.rectTransform.anchoredPosition = vector2;
        }

        public void UpdateCutTime()
        {
        }

        /// <summary>
        /// While true, setPlayTimeDisplay leaves the label and line alone so playback updates don't
        /// move the line under the pointer.
        /// </summary>
        public bool isDraging = false;
        public void OnBeginDragDisplayLine(BaseEventData data)
        {
            isDraging = true;
        }

        public void OnDragDisplayLine(BaseEventData data)
        {
            var eventData = data as PointerEventData;
            Vector2 vector2 = PositionTransUtils.UIPointerToCavansPosition(eventData.position, GetComponent<RectTransform>(), Camera.current);
            RectTransform rt = displaylineImg.rectTransform;

            // The line only follows the pointer over the timeline, but the label below is
            // refreshed on every drag event.
            if (RectTransformUtility.RectangleContainsScreenPoint(timeline_image.rectTransform, eventData.position))
            {
                Vector3 localPosition = rt.localPosition;
                localPosition.x = vector2.x;
                rt.localPosition = localPosition;
            }

            float displayerTime = GetDisplayerTime(rt.anchoredPosition.x);
            playTimeDisplay.text = string.Format("{0:D2}:{1:D2}", (int)displayerTime / 60, (int)displayerTime % 60);
        }
        
        public void OnEndDragDisplayLine(BaseEventData data)
        {
            isDraging = false;
            RectTransform rt = displaylineImg.rectTransform;
            float displayerTime = GetDisplayerTime(rt.anchoredPosition.x);
            // Dropping the line stores the new start, so a later play resumes from the dropped
            // point.
            flight_display_time = displayerTime;
            AudioManager.Instance.PlayFlightSong(displayerTime, false);
        }
        internal void SetSongItem(RectTransform m_rt)
        {
            // Ignored until Init has set a positive flight time.
            if (isFlightTimeUnset) return;
            // The thumbnail is copied from the dragged RawImage into a Texture2D for the new item.
            var texture2D = UIUtils.TextureToTexture2D(m_rt.GetComponent<RawImage>().texture);

            // Clip length comes from AudioEditModule's current cut; GetSongItem also saves that
            // cut's audio file.
            SongCutItem item = GetSongItem(texture2D, AudioEditModule.Instance.GetCutSongTime());
            // Placing the item also computes its StartTime and EndTime.
            item.SetPosition(PositionTransUtils.GetPCPosition(m_rt));

            isSongCutChange = true;
            DeleteBtn.interactable = true;
            PlayBtn.interactable = true;
            SaveBtn.interactable = true;
            Guide_Text.gameObject.SetActive(false);
        }

        private SongCutItem GetSongItem(Texture2D texture2D , float cutSongTime)
        {
            // New items are parented under the child named songlist.
            GameObject go = Instantiate(songitem_prefab, this.transform.Find("songlist"));
            SongCutItem songCutItem = go.GetComponent<SongCutItem>();
            // The item keeps the cut id, which names its wav file, and the timeline it sizes and
            // times itself against.
            songCutItem.SetSongCutItem(AudioEditModule.Instance.audioCutId, cutSongTime, flight_total_time, timeline_image, texture2D);
            songCutItemList.Add(songCutItem);
            AudioEditModule.Instance.SaveSongCutAudioFile();
            return songCutItem;
        }

        public Vector2 GetSongItemSizeDelta(float cutSongTime)
        {
            var vector2 = timeline_image.rectTransform.sizeDelta;
            // Width is the clip's share of the timeline, e.g. 30 s of 240 on a 600-wide timeline
            // gives 75; the height stays the timeline's.
            vector2.x = timeline_image.rectTransform.rect.width * cutSongTime / flight_total_time;
            return vector2;
        }


        /// <summary>
        /// True means the placement is rejected: the item is wider than the timeline, or it
        /// overlaps another clip in a way a snap can't resolve. On an accepted snap, v.x is shifted
        /// to sit beside the neighbour.
        /// </summary>
        public bool CheckInvaild(RectTransform rectTransform,ref Vector3 v, SongCutItem songCutItem = null)
        {
            Rect rect = PositionTransUtils.WorldRect(timeline_image.rectTransform);
            if (PositionTransUtils.WorldRect(rectTransform).width > rect.width)
            {
               return true;
            }
            else
            {
                return CheckSongItemOverLaps(rectTransform, ref v, songCutItem);
            }
        }

        public bool CheckSongItemOverLaps(RectTransform rectTransform,ref Vector3 v, SongCutItem songCutItem = null)
        {
            // The dragged item is left out so it is never compared with itself.
            List<SongCutItem> songCutItems = new List<SongCutItem>();

            foreach (SongCutItem songCut in songCutItemList)
            {
                if(songCut != songCutItem)
                {
                    songCutItems.Add(songCut);
                }
            }

            Rect ar = PositionTransUtils.WorldRect(rectTransform);
            foreach (SongCutItem songCut in songCutItems)
            {
                float dis = 0;
                Rect br = PositionTransUtils.WorldRect(songCut.rectTransform);
                // The first overlapping clip found decides the result.
                if (Overlaps(ar, br, ref dis))
                {

                    // A zero shift can't end the overlap, so that case is rejected below.
                    if(dis != 0)
                    {
                        // Overlaps deeper than 10 world units are rejected; shallower ones snap,
                        // e.g. a clip starting 6 units inside its neighbour's right end moves 6 to
                        // the right.
                        if(Math.Abs(dis) > 10)
                        {
                            return true;
                        }

                        // The snapped rect is checked again against every other clip; landing on
                        // any of them rejects the move.
                        ar.x += dis;
                        //判断是否有重叠
                        foreach (SongCutItem songCut2 in songCutItems)
                        {
                            if (ar.Overlaps(PositionTransUtils.WorldRect(songCut2.rectTransform)))
                            {
                                return true;
                            }
                        }
                        // Only a snap that lands clear moves the caller's position, by the same
                        // amount.
                        v.x += dis;
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// dis is the x shift that ends the overlap: positive pushes ar past br's right edge when
        /// ar starts right of br, negative pushes ar left of br otherwise. E.g. ar at 40, width 20,
        /// and br at 50 gives 50 - 60 = -10.
        /// </summary>
        private bool Overlaps(Rect ar, Rect br,ref float dis)
        {
            if (ar.Overlaps(br))
            {
                if (ar.x > br.x)
                {
                    dis = br.x + br.width - ar.x;
                }
                else
                {
                    dis = br.x -(ar.x + ar.width);
                }
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Merging runs on a worker thread while the wait icon shows. It sorts songCutItemList in
        /// place by StartTime. False when the merge failed.
        /// </summary>
        private async Task<bool> CombineAudioFilePerform(bool isShow = false)
        {
            string filePath = PathManager.SavePath_CombineAudio;
            string tempDir = Path.GetDirectoryName(filePath);
            // Creates the output folder if needed before the worker thread writes into it.
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }
            waitImg.SetActive(true);
            // songCutItemList is read and sorted on the worker thread, so it is shared with that
            // thread until the await returns.
            bool combined = await Task.Run(() => {
                // AudioManager.IfUseMp3 chooses LAME MP3 output, otherwise WAV; both read the
                // clips' wav files as input.
                if (AudioManager.IfUseMp3)
                {
                    return CombineMp3(songCutItemList, filePath, flight_total_time);
                }
                else
                {
                    return CombineWav(songCutItemList, filePath, flight_total_time);
                }
            });
            waitImg.SetActive(false);
            // The combiner has logged why it failed; nothing is shown, marked or loaded.
            if (!combined) return false;

            if (isShow)
            {
                MessageWindow.Instance.ShowSaveSucessMessage();
            }
            // Marks the fresh merge as unsaved so SaveCombineAudio will copy it.
            isSave = false;
            // Loads and plays the merged file, also when the merge was started by save.
            StartCoroutine(LoadCombineAudioFile(true));
            return true;
        }

        /// <summary>
        /// Writes clips in StartTime order, with silence before each clip and up to totalTime. The
        /// output format is that of the list's first item, taken before sorting and converted to
        /// PCM; each clip's bytes go in as read.
        /// </summary>
        private bool CombineWav(List<SongCutItem> songlist, string outputfullName, float totalTime)//写出某个列表的歌曲到outputfullName
        {
            if (songlist == null || songlist.Count == 0)
            {
                Debug.Log("songlist为空");
                return false;
            }

            WaveStream pcmStream = null;
            try
            {
                // This first stream only sets the format; it is disposed and replaced as the loop
                // opens each clip.
                pcmStream = WaveFormatConversionStream.CreatePcmStream(new WaveFileReader(songlist[0].song_fliePath));

                int averageBytesPerSecond = pcmStream.WaveFormat.AverageBytesPerSecond;
                int blockAlign = pcmStream.WaveFormat.BlockAlign;
                using (WaveFileWriter waveFileWriter = new WaveFileWriter(outputfullName, pcmStream.WaveFormat))
                {
                    // Sort uses SongCutItem.CompareTo, ordering by StartTime.
                    songlist.Sort();
                    float nowTime = 0;
                    foreach (SongCutItem songCut in songlist)
                    {
                        //静音
                        if(nowTime < songCut.StartTime)
                        {
                            // Gaps are rounded to whole sample frames of zero bytes, e.g. 2.3 s at
                            // 176400 B/s writes 405720 bytes, so each clip starts where it was placed.
                            byte[] buffer = new byte[(int)Math.Round((songCut.StartTime - nowTime) * averageBytesPerSecond / blockAlign) * blockAlign];
                            waveFileWriter.Write(buffer, 0, buffer.Length);
                        }
                        // A clip that starts before the previous one ended gets no silence and
                        // follows straight after it.
                        nowTime = songCut.StartTime;

                        //歌曲
                        pcmStream.Dispose();
                        pcmStream = WaveFormatConversionStream.CreatePcmStream(new WaveFileReader(songCut.song_fliePath));
                        // The whole clip is read into memory at once.
                        byte[] songBytes = new byte[pcmStream.Length];
                        pcmStream.Position = 0;//对流当前位置赋值
                        pcmStream.Read(songBytes, 0, songBytes.Length);
                        waveFileWriter.Write(songBytes, 0, songBytes.Length);
                        // The next gap is measured from the stored EndTime, not from the byte
                        // count written.
                        nowTime = songCut.EndTime;
                        if(totalTime < nowTime)
                        {
                            Debug.LogError(string.Format("totalTime < nowtime:{0}|{1}", totalTime,nowTime));
                        }
                    }

                    // Trailing silence is added only when more than one second remains: ending at
                    // 239.4 of 240 s adds none.
                    if(totalTime - nowTime > 1)
                    {
                        byte[] buffer = new byte[(int)Math.Round((totalTime - nowTime) * averageBytesPerSecond / blockAlign) * blockAlign];
                        waveFileWriter.Write(buffer, 0, buffer.Length);
                        nowTime = totalTime;
                    }

                    // These flags are set from the worker thread.
                    isCombineSongChange = true;
                    isSongCutChange = false;
                    Debug.Log(string.Format("保存音乐成功：{0} ", outputfullName));
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            finally
            {
                // Disposes whichever clip stream was opened last, also after an exception.
                pcmStream?.Dispose();
            }
        }

        /// <summary>
        /// Same layout as CombineWav, encoded by LAME at ABR 128; the first item's wave format, as
        /// read, is the encoder's input format.
        /// </summary>
        private bool CombineMp3(List<SongCutItem> songlist, string outputfullName,float totalTime)//写出某个列表的歌曲到outputfullName
        {
            if (songlist == null || songlist.Count == 0)
            {
                Debug.Log("songlist为空");
                return false;
            }

            WaveFileReader firstReader = null;
            try
            {
                // Read only for its format; each clip is opened again inside the loop.
                firstReader = new WaveFileReader(songlist[0].song_fliePath);
                int averageBytesPerSecond = firstReader.WaveFormat.AverageBytesPerSecond;
                int blockAlign = firstReader.WaveFormat.BlockAlign;
                using (var writer = new LameMP3FileWriter(outputfullName, firstReader.WaveFormat, LAMEPreset.ABR_128))
                {
                    songlist.Sort();
                    float nowTime = 0;
                    foreach (SongCutItem songCut in songlist)
                    {

                        //静音
                        if (nowTime < songCut.StartTime)
                        {
                            byte[] buffer = new byte[(int)Math.Round((songCut.StartTime - nowTime) * averageBytesPerSecond / blockAlign) * blockAlign];
                            writer.Write(buffer, 0, buffer.Length);
                        }
                        nowTime = songCut.StartTime;

                        //歌曲
                        using var pcmStream = WaveFormatConversionStream.CreatePcmStream(new WaveFileReader(songCut.song_fliePath));
                        // The using declaration disposes each clip's stream at the end of its loop
                        // pass.
                        byte[] songBytes = new byte[pcmStream.Length];
                        pcmStream.Position = 0;//对流当前位置赋值
                        pcmStream.Read(songBytes, 0, songBytes.Length);
                        writer.Write(songBytes, 0, songBytes.Length);
                        nowTime = songCut.EndTime;
                        if (totalTime < nowTime)
                        {
                            Debug.LogError(string.Format("totalTime < nowtime:{0}|{1}", totalTime, nowTime));
                        }
                    }

                    if (totalTime - nowTime > 1)
                    {
                        byte[] buffer = new byte[(int)Math.Round((totalTime - nowTime) * averageBytesPerSecond / blockAlign) * blockAlign];
                        writer.Write(buffer, 0, buffer.Length);
                        nowTime = totalTime;
                    }
                }
                // Set after the writer is disposed, so the file is complete by then.
                isCombineSongChange = true;
                isSongCutChange = false;
                Debug.Log(string.Format("生成音乐成功：{0} ", outputfullName));
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            finally
            {
                firstReader?.Dispose();
            }
        }

        private void SaveCombineAudio()
        {
            // Returns when nothing was merged since the last save; otherwise the final file is
            // overwritten.
            if (isSave) return;
            string srcFile = PathManager.SavePath_CombineAudio;
            string newFile = PathManager.SavePath_FinalAudio;

            File.Copy(srcFile, newFile, true);
            isSave = true;

            MessageWindow.Instance.ShowSaveSucessMessage();
        }

        public void UpdatePlayTime()
        {
            // Refreshes the label and line about once a second: frame deltas add up until they
            // reach 1, then the next call updates and restarts the count.
            if (lastDetlaTime < 1)
            {
                lastDetlaTime += Time.deltaTime;
            }
            else
            {
                setPlayTimeDisplay(AudioManager.AudioSource.time, flight_total_time);
                lastDetlaTime = 0;
            }
        }

        float lastDetlaTime = 0;

        private void setPlayTimeDisplay(float dispTime, float totalTime)
        {
            // Skipped while the line is dragged, so the drag position isn't overwritten.
            if (isDraging) { return; }
            playTimeDisplay.text = string.Format("{0:D2}:{1:D2}", (int)dispTime / 60, (int)dispTime % 60);
            //输入时间 求与宽度

            setDisplayLine(dispTime,totalTime);
        }
    }
}
