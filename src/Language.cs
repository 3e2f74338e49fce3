using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;


public delegate void ChangeLanguage();

/// <summary>
/// The member names are used as resource file names, e.g. english loads "Languages/english".
/// </summary>
public enum Language { traditionalChinese, chinese, english }
/// <summary>
/// Role: An instance that manages the mapping of static key value pairs of different types of language texts
/// </summary>
public class LanguageManager : MonoBehaviour
{
    //语言key应用文本value
    /// <summary>
    /// language dictionary
    /// </summary>
    Dictionary<string, string> dict;

    public static LanguageManager Instance
    {
        get
        {
            return instance;
        }
    }
    public static string Lang
    {
        get
        {
            return lang;
        }
        set
        {
            lang = value;
        }
    }

    public event ChangeLanguage ChangeLangeuageEvent;


    private static LanguageManager instance;
    private XmlDocument xmldoc;
    private XmlNode info;
    private static string lang;

    /// <summary>
    /// Instance is set here so other components can reach it from their own Start. Traditional
    /// Chinese is the startup language.
    /// </summary>
    void Awake()
    {
        instance = this;
        GetLanguageContent(Language.traditionalChinese);
    }
    /// <summary>
    /// Parse XML file data for the current language type
    /// </summary>
    public void GetLanguageContent(Language lan)
    {
        try
        {
            TextAsset asset = Resources.Load<TextAsset>("Languages/" + lan.ToString());
            // A missing file returns before dict is replaced, so the previous language stays. On
            // the first load dict stays null.
            if (asset == null)
            {
                Debug.Log("语言文件为空，请检查");
                return;
            }
            xmldoc = new XmlDocument();
            xmldoc.LoadXml(asset.text);
            info = xmldoc.SelectSingleNode("strings");//读取节点
            // A new dictionary on each load, so keys from the previous language never survive.
            dict = new Dictionary<string, string>();
            foreach (XmlNode configNode in info)         //读节点数据
            {
                // Comment nodes carry no id attribute, so they are skipped.
                if (configNode.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                string key = configNode.Attributes.GetNamedItem("id").InnerText;
                string value = configNode.InnerText;
                // Add throws on a duplicate id. The catch logs it and keeps only the entries read
                // before it.
                dict.Add(key, value); //读取每个节点的数据
            }

        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }
    /// <summary>
    /// change language
    /// </summary>
    /// <param name="type"></param>
    public void LanguageState(string type)
    {
        // lang is stored even when type matches no case; the loaded texts then stay as they were.
        lang = type;
        switch (type)
        {
            case "Eng":
                GetLanguageContent(Language.english);
                break;
            case "Chn":
                GetLanguageContent(Language.chinese);
                break;
            case "TChn":
                GetLanguageContent(Language.traditionalChinese);
                break;
        }

        // Listeners run after the reload, so they read the new language's texts.
        if (ChangeLangeuageEvent != null)
            ChangeLangeuageEvent();
    }



    /// <summary>
    ///Get the text of the corresponding key value
    /// </summary>
    public string GetText(string target)
    {
        string value;
        // An unknown key yields an empty string, never null.
        if (dict.TryGetValue(target, out value))
        {
            return value;
        }
        else
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Set the text of the corresponding key
    /// </summary>

    public void SetText(Text text, string target)
    {

        string value;
        // Same rule as GetText: an unknown key blanks the label.
        if (dict.TryGetValue(target, out value))
        {
            text.text = value;
        }
        else
        {
            text.text = string.Empty;
        }

    }
}
