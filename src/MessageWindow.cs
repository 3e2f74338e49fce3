/*
 * Shows a dialog by cloning dialogPrefab under this object, filling title and content with
 * LanguageManager texts for fixed keys and calling Show; every call makes a new copy.
 */
using UnityEngine;

/// <summary>
/// 弹出提示框，文字取自当前语言文件
/// </summary>
public class MessageWindow : MonoBehaviour
{
    public static MessageWindow Instance;
    [SerializeField] private GameObject dialogPrefab;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowSaveSucessMessage()
    {
        ShowMessage("SaveSuccessTitle", "SaveSuccessContent");
    }

    public void ShowInvaildMessage()
    {
        ShowMessage("InvalidTitle", "InvalidContent");
    }

    void ShowMessage(string titleKey, string contentKey)
    {
        DialogManager dialog = Instantiate(dialogPrefab, transform).GetComponent<DialogManager>();
        dialog.Title(LanguageManager.Instance.GetText(titleKey));
        dialog.Content(LanguageManager.Instance.GetText(contentKey));
        dialog.Show();
    }
}
