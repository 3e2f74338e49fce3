/*
 * Keeps exactly one named child panel active and, at startup, empties the combined-audio folder
 * before showing the FyloPlayer panel.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PanelManager : MonoBehaviour {
    public static PanelManager Instance;
    void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Cutting at the last slash turns .../audio/audio-cut/combine-file.mp3 into
        // .../audio/audio-cut, so the folder is the same whether mp3 or wav is in use.
        string dirPath = PathManager.SavePath_CombineAudio.Substring(0, PathManager.SavePath_CombineAudio.LastIndexOf("/"));
        DeleteFolder(dirPath);
        SwitchPanel("FyloPlayer");
    }
    //name是哪個Panel
    public void SwitchPanel(string name)
    {
        string pName = "";
        GameObject targetPanel = null;
        pName = name + "Panel";
        int childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child.name == pName)
            {
                targetPanel = child.gameObject;
            }
            // Every child is toggled, so all panels whose name is not name plus "Panel" are
            // hidden; with duplicate names the last match is initialised.
            child.gameObject.SetActive(child.name == pName);
        }

        targetPanel.GetComponent<BasePanel>().Init();
    }

    /// <summary>
    /// 刪除資料夾
    /// </summary>
    /// <param name="dirPath">資料夾路徑</param>
    public void DeleteFolder(string dirPath)
    {
        if (Directory.Exists(dirPath))
        {
            // The folder is only recreated if it already existed, so a missing folder stays
            // missing.
            Directory.Delete(dirPath, true);
            Directory.CreateDirectory(dirPath);
        }
    }
}
