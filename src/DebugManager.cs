/*
 * Shows a debug string on a UI Text through a static instance; ShowText does nothing until an
 * Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 在debugText上显示调试文字
/// </summary>
public class DebugManager : MonoBehaviour
{
    public static DebugManager Instance;
    [SerializeField] private Text textMesh;

    private void Awake()
    {
        // A later Awake replaces the earlier instance.
        Instance = this;
    }

    public static void ShowText(string str)
    {
        if (Instance)
        {
            Instance.textMesh.text = str;
        }
    }
}
