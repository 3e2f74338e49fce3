/*
 * Plays two songs, the audio-edit cut song and the flight timeline's song, through one AudioSource
 * found or added in Awake and held in a static field. playingClip records which one is sounding;
 * each Update forwards play time to the owning module while the source plays, and once it has
 * stopped, for whatever reason, flips that module's button back to play and clears playingClip.
 * SetPlayBtn picks the owner by comparing with the cut clip, so any other clip counts as the
 * flight song.
 */
using com.zalbevia.educationdepartment.audiocut;
using UnityEngine;

/// <summary>
/// 一个音源播放两首歌：音频编辑的剪切歌曲和飞行时间轴合成的歌曲
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    public static AudioSource AudioSource;
    /// <summary>false：合成与保存WAV；true：MP3</summary>
    public static bool IfUseMp3 = false;

    private AudioClip cutSongClip;
    private AudioClip flightSongClip;
    /// <summary>正在播放的歌曲，暂停或停止后为null</summary>
    private AudioClip playingClip;

    void Awake()
    {
        Instance = this;
        AudioSource = GetComponent<AudioSource>();
        if (AudioSource == null)
        {
            AudioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    void Update()
    {
        if (playingClip == null)
        {
            return;
        }
        if (AudioSource.isPlaying)
        {
            // If both setters were given the same clip, this comparison makes the audio-edit
            // module the owner.
            if (playingClip == cutSongClip)
                AudioEditModule.Instance.UpdatePlayTime();
            else
                FlightTimelineMatchModule.Instance.UpdatePlayTime();
        }
        else
        {
            // 播放到结尾或被停止
            SetPlayBtn(playingClip, true);
            playingClip = null;
        }
    }

    public void SetCutSongClip(AudioClip clip)
    {
        cutSongClip = clip;
    }

    public void SetFlightSongClip(AudioClip clip)
    {
        flightSongClip = clip;
    }

    public bool PlayCutSong(float startTime, bool isPlay)
    {
        if (cutSongClip == null)
        {
            return false;
        }
        PlaySong(cutSongClip, startTime, isPlay);
        return true;
    }

    public bool PauseCutSong()
    {
        // Returns false when nothing is playing or the playing song is the flight song, leaving
        // the source untouched.
        if (playingClip == null || playingClip != cutSongClip)
        {
            return false;
        }
        PauseSong();
        return true;
    }

    public void PlayFlightSong(float time, bool isPlay)
    {
        if (flightSongClip == null)
        {
            return;
        }
        PlaySong(flightSongClip, time, isPlay);
    }

    public void PauseFlightSong()
    {
        if (playingClip != null && playingClip == flightSongClip)
        {
            PauseSong();
        }
    }

    public void StopFlightSong()
    {
        // The source is stopped only if it holds the flight song, but the timeline's button is
        // reset to play in every case.
        if (AudioSource.clip == flightSongClip)
        {
            AudioSource.Stop();
        }
        FlightTimelineMatchModule.Instance.isPlayBtn = true;
        if (playingClip == flightSongClip)
        {
            playingClip = null;
        }
    }

    void PlaySong(AudioClip clip, float time, bool isPlay)
    {
        // Loading a different clip first resets the previous owner's button to play and clears
        // playingClip.
        if (AudioSource.clip != clip)
        {
            if (playingClip != null)
            {
                SetPlayBtn(playingClip, true);
                playingClip = null;
            }
            AudioSource.clip = clip;
        }
        // The seek happens even when isPlay is false, so the source can be positioned without
        // starting; playingClip then stays unchanged.
        AudioSource.time = time;
        if (isPlay)
        {
            AudioSource.Play();
            playingClip = clip;
            SetPlayBtn(clip, false);
        }
    }

    void PauseSong()
    {
        AudioSource.Pause();
        SetPlayBtn(playingClip, true);
        playingClip = null;
    }

    void SetPlayBtn(AudioClip clip, bool isPlayBtn)
    {
        if (clip == cutSongClip)
            AudioEditModule.Instance.isPlayBtn = isPlayBtn;
        else
            FlightTimelineMatchModule.Instance.isPlayBtn = isPlayBtn;
    }
}
