/*
 * Loads an audio file from a local path or an http(s) URL, draws its waveform, plays the part
 * between a start and an end time through AudioManager, and writes that part out as a WAV file. A
 * URL is first downloaded and saved as a local WAV by HTTPCopyToLocal, which then calls
 * loadToContext again with the local path. loadAudioToContext decodes the file, and
 * OnLoadedCutSongClip hands the clip to AudioManager, bakes the waveform texture and resets the
 * cut range to the whole clip. The cut range lives in cutStartTime and cutEndTime; UpdateCutTime
 * reads it back from AudioCutToolModule after a marker drag, and CreateCutWaveImg then copies the
 * matching waveform columns into a preview. Saving does not use the AudioClip: NAudio re-reads the
 * file named by current_audio_file_name on a worker thread.
 */
using com.zalbevia.educationdepartment.utils;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;

namespace com.zalbevia.educationdepartment.audiocut
{
    /// <summary>
    /// Awake publishes the component through the static Instance, so the other audiocut components
    /// reach it through that field.
    /// </summary>
    public class AudioEditModule : MonoBehaviour
    {
        /// <summary>
        /// 剪切工具对外接口
        /// </summary>
        public static AudioEditModule Instance;

            
        /// <summary>
        /// 当前设置音频文件
        /// </summary>
        [SerializeField]
        AudioClip current_clip;


        /// <summary>
        /// 音频图片
        /// </summary>
        [SerializeField]
        RawImage waveImage;

        /// <summary>
        /// 截取音频图片
        /// </summary>
        [SerializeField]
        RawImage cutWaveImage;

        /// <summary>
        /// 上次模块窗口位置大小
        /// </summary>
        [SerializeField]
        Rect lastModuleRect;

        /// <summary>
        /// 音频文件播放时间显示
        /// </summary>
        [SerializeField]
        Text playTimeDisplay;

        /// <summary>
        /// 音频文件总时间显示
        /// </summary>
        [SerializeField]
        Text totalTimeDisplay;

        /// <summary>
        /// 剪切工具模块
        /// </summary>
        [SerializeField]
        AudioCutToolModule audioCutToolModule;

        /// <summary>
        /// 音频控制工具模块
        /// </summary>
        [SerializeField]
        GameObject audioButtonModule;
        /// <summary>
        /// 加载
        /// </summary>
        [SerializeField]
        GameObject loadingImg;

        /// <summary>
        /// 导入音频按钮
        /// </summary>
        [SerializeField]
        Button selectFileBtn;

        /// <summary>
        /// 播放按钮
        /// </summary>
        [SerializeField]
        Button playBtn;

        /// <summary>
        /// 当前加载的音频完整路径
        /// </summary>
        [SerializeField]
        string current_audio_file_name;

        /// <summary>
        /// 音频名称
        /// </summary>
        [SerializeField]
        Text Text_SongName;



        /// <summary>
        /// True while the button shows the play sprite, so the next click starts playback. The
        /// setter reloads the sprite from Resources on every assignment.
        /// </summary>
        bool _isPlayBtn = true;
        public bool isPlayBtn {
            get { return _isPlayBtn; }
            set {
                _isPlayBtn = value;
                if (_isPlayBtn)
                {
                    playBtn.image.sprite = Resources.Load<Sprite>("UI/new/play");
                }
                else
                {
                    playBtn.image.sprite = Resources.Load<Sprite>("UI/new/stop");
                }
            }
        }

        /// <summary>
        /// Length in seconds of the loaded clip, set in OnLoadedCutSongClip. It is the total passed
        /// to every time-to-pixel conversion in AudioCutToolModule.
        /// </summary>
        [HideInInspector]
        public float totalTime;

        /// <summary>
        /// Becomes the output file name and is raised only after a successful save, so saves
        /// starting from 0 write 0.wav, then 1.wav, and so on.
        /// </summary>
        [HideInInspector]
        public int audioCutId;

        void Awake()
        {
            Instance = this;
            // The enumerator is created here but not started, so the first play or pause always
            // has a non-null value to pass to StopCoroutine.
            playControlTask = playControl();
        }

        void Update()
        {
            resetModuleWindows();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(float limitTime)
        {
            totalTimeDisplay.text = "00:00";
            audioCutToolModule.gameObject.SetActive(false);
            audioButtonModule.SetActive(false);
            loadingImg.SetActive(false);
        }


        /// <summary>
        /// 重新设置窗口显示
        /// </summary>
        public void resetModuleWindows()
        {
            // Only a width change triggers a rebake; a height change alone keeps the old texture.
            // The rebake matches the texture to the image's new pixel size before the tool module
            // redraws.
            if (lastModuleRect.width != gameObject.GetComponent<RectTransform>().rect.width)
            {
                
                if (current_clip != null)
                {
                    current_WaveT2D = AudioUtils.BakeAudioWaveform(current_clip, 120, (int)waveImage.rectTransform.rect.width, (int)waveImage.rectTransform.rect.height);
                    waveImage.texture = current_WaveT2D;
                    audioCutToolModule.reventGui();
                }
                // The rect is stored even when no clip is loaded, so a later load does not trigger
                // an extra rebake.
                lastModuleRect = gameObject.GetComponent<RectTransform>().rect;
            }
        }


        /// <summary>
        /// 当前图片
        /// </summary>
        Texture2D current_WaveT2D;
        /// <summary>
        /// 播放控制协程
        /// </summary>
        IEnumerator playControlTask;

        /// <summary>
        /// 上次更新时间
        /// </summary>
        float lastDetlaTime;

         /// <summary>
         /// 更新播放时间
         /// </summary>
        public void UpdatePlayTime()
        {
            // Called each frame, this refreshes the display about once per second. At 60 fps,
            // roughly 61 calls pass before the sum exceeds 1, and then the sum resets to 0.
            if (lastDetlaTime < 1) {
                lastDetlaTime += Time.deltaTime;
            } else
            {
                setPlayTimeDisplay(AudioManager.AudioSource.time, totalTime);
                lastDetlaTime = 0;
            }


        }

        /// <summary>
        /// 打开音频文件
        /// </summary>
        public void OnOpenSelectPerformsClick()
        {
            selectAudioToWin();
        }

        /// <summary>
        /// 点击播放停止音频
        /// </summary>
        public void OnPlayPauseBtnClick()
        {
            if (isPlayBtn)
            {
                OnPlayMusicClick();
            }
            else
            {
                OnPausePlayMusicClick();
            }
        }

        public void OnPlayMusicClick()
        {

            // A false result means nothing started, so the watcher is left as it is. A new
            // enumerator is needed because a stopped iterator cannot restart from its beginning.
            if (!AudioManager.Instance.PlayCutSong(cutStartTime, true)) return;
            StopCoroutine(playControlTask);
            playControlTask = playControl();
            StartCoroutine(playControlTask);
        }
        public void OnPausePlayMusicClick()
        {
            if (!AudioManager.Instance.PauseCutSong()) return;
            // The watcher is stopped so it does not stop the source at the end time while playback
            // is paused. The display then freezes at the paused position.
            StopCoroutine(playControlTask);

            setPlayTimeDisplay(AudioManager.AudioSource.time, totalTime);
        }


        /// <summary>
        /// 选择并读取音频文件
        /// </summary>
        void selectAudioToWin()
        {
            // The filter is a sequence of description and pattern pairs separated by \0
            // characters. A null result loads nothing.
            string path = FileDialogUtils.OpenFile("打开音频文件", "D://", "(*.mp3) audio file\0*.mp3\0 (*.wav) audio file\0*.wav\0");
            if (path != null) {
                loadToContext(path);
            }

        }

        void selectAudioToAndroid()
        {
            string filePath = "";
            if (AudioCutDemo.IsTest)
            {
                loadToContext(filePath);
            }

        }

        /// <summary>
        /// 加载指定路径的音频文件
        /// </summary>
        /// <param name="path"></param>
        public void loadToContext(string path)
        {
            // A null or empty path is ignored. This includes the empty path that
            // selectAudioToAndroid passes.
            if (path == null || path.Length == 0) return;

            // Remote files take a detour: current_audio_file_name is set only when the downloaded
            // copy comes back through this method with a local path.
            if(path.StartsWith("https://") || path.StartsWith("http://"))
            {
                StartCoroutine(HTTPCopyToLocal(path));
                return;
            }

            // NAudio later re-reads this path when saving, so it must be a local file rather than
            // a URL.
            current_audio_file_name = path;

            StartCoroutine(loadAudioToContext(path));
        }

        /// <summary>
        /// 网络上音频文件拷贝至本地
        /// </summary>
        /// <param name="path"></param>
        private IEnumerator HTTPCopyToLocal(string path)
        {
            using UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(path, path.Contains(".wav") ? AudioType.WAV : AudioType.MPEG);
            // Yields until the request finishes, so the frames go on during the download.
            yield return request.SendWebRequest();
            // Only HTTP status errors are caught here. They are logged and the coroutine ends
            // without loading anything.
            if (request.isHttpError)
            {
                Debug.LogError("Https地址有误");
                yield break;
            }
            AudioClip clip = DownloadHandlerAudioClip.GetContent(request);
            if (!clip) yield break;

            //保存至本地
            string savePath =PathManager.SavePath_Dir + "/" + Path.GetFileNameWithoutExtension(path) + ".wav";
            // The copy goes to SavePath_Dir as a WAV named after the URL's file name, so
            // "…/song.mp3" becomes "song.wav". Reloading that local copy lets the save step read
            // it with NAudio.
            AudioUtils.SaveWav(savePath, clip);
            loadToContext(savePath);

        }
        /// <summary>
        /// 加载音频文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        IEnumerator loadAudioToContext(string path)
        {
            if (path == null)
            {
                yield break;
            }
            // The loading image is shown for the whole decode and hidden at the end, whether or
            // not the decode succeeded.
            loadingImg.SetActive(true);
            string loadPath = path;
            if (!path.StartsWith("file://"))
            {
                loadPath = "file://" + loadPath;
            }
            using UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(loadPath, path.Contains(".wav") ? AudioType.WAV : AudioType.MPEG);
            yield return request.SendWebRequest();

            // A missing or undecodable file leaves the loaded clip as it was.
            AudioClip clip = string.IsNullOrEmpty(request.error) ? DownloadHandlerAudioClip.GetContent(request) : null;
            if (clip != null)
            {
                current_clip = clip;
                OnLoadedCutSongClip();
            }
            // The name label shows the new file even when decoding failed and the old clip is
            // still loaded.
            Text_SongName.text = Path.GetFileName(path);
            loadingImg.SetActive(false);
        }


        void OnLoadedCutSongClip()
        {
            
            // AudioManager receives the clip first, so PlayCutSong plays the new clip from then
            // on.
            AudioManager.Instance.SetCutSongClip(current_clip);

            
            current_WaveT2D = AudioUtils.BakeAudioWaveform(current_clip,  120, (int)waveImage.rectTransform.rect.width, (int)waveImage.rectTransform.rect.height);
            waveImage.texture = current_WaveT2D;
            waveImage.color = UnityEngine.Color.white;
            // Minutes and seconds are truncated; a length of 125.7 s shows as "02:05".
            totalTimeDisplay.text = string.Format("{0:D2}:{1:D2}", (int)(current_clip.length / 60), (int)(current_clip.length % 60));
            totalTime = current_clip.length;

            
            audioCutToolModule.gameObject.SetActive(true);
            audioCutToolModule.HideLines();
            audioButtonModule.SetActive(true);
            // The range is reset to the whole clip, and the old preview is hidden because it
            // belonged to the previous clip.
            initEditLimitedTime(totalTime);
            cutWaveImage.gameObject.SetActive(false);
            PositionTransUtils.SetAnchoredPosition(selectFileBtn.image.rectTransform, 0);
            selectFileBtn.GetComponentInChildren<Text>()?.gameObject.SetActive(false);

        }


        /// <summary>
        /// 当前剪切开始时间
        /// </summary>
        float cutStartTime;

        /// <summary>
        /// 当前剪切结束时间
        /// </summary>
        float cutEndTime;

        /// <summary>
        /// 初始化裁剪曲线时间
        /// </summary>
        /// <param name="editLimitTime">文件总时长</param>
        void initEditLimitedTime(float editLimitTime)
        {
            // The full-length range, from 0 to the clip length, is the default until the markers
            // are dragged.
            cutStartTime = 0;
            cutEndTime = editLimitTime;
        }

        /// <summary>
        /// 选择并开始裁剪
        /// </summary>
        public void OnEditBeginClick()
        {
            // With no clip loaded this does nothing. Otherwise it places both markers at the
            // stored range, scaled against totalTime.
            if ( current_clip == null) return;
            audioCutToolModule.setStartLineTime(cutStartTime, totalTime);
            audioCutToolModule.setEndLineTime(cutEndTime, totalTime);
        }


        /// <summary>
        /// 播放修建后的音频
        /// </summary>
        /// <returns></returns>
        IEnumerator playControl() {
            
            // The loop polls every 0.5 s, so playback can run up to half a second past cutEndTime
            // before it stops.
            while (AudioManager.AudioSource.time < cutEndTime) {
                yield return new WaitForSeconds(0.5f);
                
            }
            stopPlayAtEndTime();
            yield return null;
        }

        /// <summary>
        /// 在指定的时间后停止播放
        /// </summary>
        void stopPlayAtEndTime() {
            // The source is stopped only if it is still playing. The display then shows cutEndTime
            // rather than the exact stop time.
            if (AudioManager.AudioSource.isPlaying)
            {
                AudioManager.AudioSource.Stop();
                setPlayTimeDisplay(cutEndTime, totalTime);
            }
        }

        /// <summary>
        /// 设置播放时间显示条
        /// </summary>
        /// <param name="dispTime"></param>
        /// <param name="totalTime"></param>
        void setPlayTimeDisplay(float dispTime, float totalTime) {
            // The value is truncated into mm:ss, so 75.9 s shows as "01:15". The same time also
            // moves the display line in the tool module.
            playTimeDisplay.text = string.Format("{0:D2}:{1:D2}", (int)(dispTime / 60), (int)(dispTime % 60));
            audioCutToolModule.setDisplayLine(dispTime, totalTime);
        }


        /// <summary>
        /// 创建显示裁剪后音频图形
        /// </summary>
        public void CreateCutWaveImg() {
            // An empty or inverted range hides the preview instead of building a zero-width
            // texture.
            if(cutStartTime >= cutEndTime)
            {
                cutWaveImage.gameObject.SetActive(false);
                return;
            }
            float clipBeginPosition = audioCutToolModule.startLineImg.rectTransform.localPosition.x;
            float clipEndPosition = audioCutToolModule.endLineImg.rectTransform.localPosition.x;
            // The preview keeps its current height; only its width is replaced by the distance
            // between the two markers' local x positions.
            Vector2 Size = cutWaveImage.rectTransform.sizeDelta;
            Size.x=clipEndPosition - clipBeginPosition;
            UnityEngine.Debug.Log(Size.ToString());
            Vector3 position = cutWaveImage.rectTransform.localPosition;
            position.x = clipBeginPosition + audioCutToolModule.startLineImg.rectTransform.sizeDelta.x / 2 - audioCutToolModule.audioWaveImg.rectTransform.sizeDelta.x / 2;
            
            // The preview texture is sized in UI units, while the copied columns come from the
            // baked texture's pixel range between the markers.
            Texture2D t2d = new Texture2D((int)Size.x, (int)Size.y);
            int start = 0;
            // Each source column i is copied top to bottom into column start of the preview. This
            // keeps the waveform slice in its original order, beginning at column 0.
            for (int i = (int)audioCutToolModule.getStartPixel(current_WaveT2D.width); i < audioCutToolModule.getEndPixel(current_WaveT2D.width); i++) {
                for (int j = 0; j < current_WaveT2D.height; j++)
                {
                    t2d.SetPixel(start, j, current_WaveT2D.GetPixel(i, j));
                }
                start++;
            }
            // Apply uploads the SetPixel changes to the GPU; without it the preview would not show
            // them.
            t2d.Apply();

            //填充对应的图片
            cutWaveImage.texture = t2d;
            cutWaveImage.rectTransform.sizeDelta = Size;
            cutWaveImage.rectTransform.localPosition = position;

            cutWaveImage.gameObject.SetActive(true);
        }


        /// <summary>
        /// 获取剪切后的时间
        /// </summary>
        public int GetCutSongTime()
        {
            return audioCutToolModule.getCutTime(totalTime);
        }

        /// <summary>
        /// 更新剪切时间
        /// </summary>
        public void UpdateCutTime()
        {
            // This must run before CreateCutWaveImg and before any play or save, because all of
            // them read these two fields.
            cutStartTime=audioCutToolModule.getStartTime(totalTime);
            cutEndTime = audioCutToolModule.getEndTime(totalTime);
        }
            
        /// <summary>
        /// 保存文件至指定文件夹中
        /// </summary>
        public async void SaveSongCutAudioFile()
        {
            // An async void method cannot be awaited by its caller, so errors thrown while saving
            // are caught and logged here.
            try
            {
                await saveToAudioFilePerform();
            }
            catch (Exception e)
            {
                // A failed save is logged and hides the loading image; audioCutId stays as it was.
                Debug.LogException(e);
                loadingImg.SetActive(false);
            }
        }

        private async Task saveToAudioFilePerform()
        {
            string dir = PathManager.SavePath_CutSongDir;
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            // The output path is the cut-song folder plus the current audioCutId, for example
            // "…/3.wav".
            string targetPath = dir + string.Format("/{0}.wav", audioCutId);

            loadingImg.SetActive(true);
            // Decoding and writing run on a thread pool thread. The continuation after the await
            // resumes on Unity's main thread, so the UI can be touched there again.
            await Task.Run(() =>
            {

                // NAudio decodes the source file itself. With start 10 and end 25,
                // OffsetSampleProvider skips 10 s and passes 15 s, which CreateWaveFile16 writes
                // as 16-bit PCM.
                using var reader = new AudioFileReader(current_audio_file_name);
                var clip = new OffsetSampleProvider(reader){
                    SkipOver = TimeSpan.FromSeconds(cutStartTime),
                    Take = TimeSpan.FromSeconds(cutEndTime - cutStartTime)
                };
                //生成音频文件
                WaveFileWriter.CreateWaveFile16(targetPath, clip);
                return;
            } );
            // The id advances only after the file was written, so a failed save reuses the same
            // name next time.
            audioCutId++;
            Debug.Log(string.Format("保存切片成功：{0}", targetPath));
            loadingImg.SetActive(false);
        }



    }


}
