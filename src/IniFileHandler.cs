/*
 * Loads config.ini inside Application.dataPath once, or starts an empty configuration when the
 * file is missing, and caches it; SaveIniFile writes that cached instance back to the same path.
 */
using System.IO;
using SharpConfig;
using UnityEngine;

/// <summary>
/// 系统设置的ini文件，只读取一次，之后一直返回同一个实例
/// </summary>
public static class IniFileHandler
{
    static Configuration iniFile;

    public static string CONFIG_PATH
    {
        get { return Application.dataPath + "/config.ini"; }
    }

    public static Configuration GetIniFile()
    {
        if (iniFile == null)
        {
            iniFile = File.Exists(CONFIG_PATH) ? Configuration.LoadFromFile(CONFIG_PATH) : new Configuration();
        }
        return iniFile;
    }

    public static void SaveIniFile()
    {
        GetIniFile().SaveToFile(CONFIG_PATH);
    }
}
