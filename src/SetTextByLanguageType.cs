using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// The method to be set must refine the text components on the Node and the key to the corresponding XML
/// </summary>
public class SetTextByLanguageType : MonoBehaviour
{

    /// <summary>
    /// Whether to ignore
    /// </summary>
    public bool isIgnore;
    /// <summary>
    /// key value
    /// </summary>
    public string key;
    /// <summary>
    /// text component
    /// </summary>
    public Text text;


    // Use this for initialization
    void Start()
    {
        if (isIgnore)
        {
            return;
        }
        if (!string.IsNullOrEmpty(key))
        {
            text = GetComponent<Text>();
            GetLanguageText();
            LanguageManager.Instance.ChangeLangeuageEvent += GetLanguageText;
        }
    }
    void OnDestroy()
    {
        LanguageManager.Instance.ChangeLangeuageEvent -= GetLanguageText;
    }
    /// <summary>
    /// Obtaining multi-language text
    /// </summary>
    void GetLanguageText()
    {
        LanguageManager.Instance.SetText(text, key);
    }
}
