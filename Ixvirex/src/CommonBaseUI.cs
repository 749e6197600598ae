/*
 * Base for panels driven by CommonUIMgr. Open and Close both go through the virtual Show, which
 * toggles the panel and registers it with, or removes it from, the manager, so overrides see every
 * change.
 */
using UnityEngine;
/// <summary>
/// 通用界面的抽象
/// </summary>
public abstract class CommonBaseUI : MonoBehaviour
{

    [SerializeField]
    protected dfPanel m_SelfPanel;

    protected CommonUIMgr CommonUIMgr
    {
        get { return CommonUIMgr.Instance; }
    }

    protected void Open()
    {
        Show(true);
    }

    public void Close()
    {
        Show(false);
    }

    protected virtual void Show(bool visible)
    {
        m_SelfPanel.IsVisible = visible;

        if (visible)
        {
            CommonUIMgr.RegisterDisplay(this);
        }
        else
        {
            CommonUIMgr.RemoveDisplay(this);
        }
    }
}
