/*
 * Builds paths relative to the folder above Application.dataPath for the combined cut audio and
 * the final timestamped output, choosing .mp3 or .wav from AudioManager.IfUseMp3.
 */
using System;
using UnityEngine;

public class PathManager
{
    private static string directory;
    /// <summary>組合的音聲路徑</summary>
    public static string SavePath_CombineAudio
    {
        get
        {
            string fileName;
            if(AudioManager.IfUseMp3)
            {
                fileName = "combine-file.mp3";
            }
            else
            {
                fileName = "combine-file.wav";
            }
            // The flag is read on every access, so the path follows its current value.
            return Application.dataPath + "/../audio/audio-cut/" + fileName;
        }
    }
    public static string SavePath_CutSongDir { get { return Application.dataPath + "/../audio/audio-cut"; } }
    public static string SavePath_FinalAudio
    {
        get
        {
            string fileName;
            if(AudioManager.IfUseMp3)
            {
                // The name is stamped to the current second, so two reads can give different paths
                // and two saves within one second share a name.
                fileName = NowTime() + ".mp3";
            }
            else
            {
                fileName = NowTime() + ".wav";
            }
            string newPath = Application.dataPath;
            // A null or empty directory falls back to Application.dataPath; /../audio is appended
            // either way, so the file goes into an audio folder beside the chosen folder, not
            // inside it.
            if(!string.IsNullOrEmpty(directory))
            {
                newPath = directory;
            }
            return newPath + "/../audio/" + fileName;
        }
    }
    /// <returns>系统时间 格式yyyyMMddHHmmss</returns>
    static string NowTime()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmss");
    }
    public static string SavePath_Dir{ get { return Application.dataPath; } }

    internal static void SetSaveDirectory(string path)
    {
        directory = path;
    }
}
