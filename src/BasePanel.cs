/*
 * Init is empty here, so a panel without an override does nothing.
 */
using UnityEngine;

/// <summary>
/// PanelManager切换到的面板；切换时调用Init
/// </summary>
public class BasePanel : MonoBehaviour
{
    public virtual void Init()
    {
    }
}
