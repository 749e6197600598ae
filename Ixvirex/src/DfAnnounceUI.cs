/*
 * Shows one announcement in a popup with a title, web content and an optional action button. Open
 * reads Instance, lazily instantiating the prefab under the lobby popup panel or the tank UI
 * panel. It then fills the popup from the announcement data, shows it, and hands back Close so the
 * caller can dismiss it. Show registers and unregisters the popup with PopManager2, so back
 * handling reaches OnBackClick. The continue button closes the popup and then runs the action
 * chosen by the announcement type.
 */
using System;
using UnityEngine;

public class DfAnnounceUI : MonoBehaviour, IPopBackClickHandler
{
    [SerializeField]
    dfPanel m_SelfPanel;
    [SerializeField]
    dfLabel m_TitleLabel;
    [SerializeField]
    dfButton m_ContinueBtn;
    [SerializeField]
    WebView m_WebView;
    [SerializeField]
    dfSprite m_BgMask;

    private static DfAnnounceUI mInstance = null;
    public static DfAnnounceUI Instance
    {
        get
        {
            // If InstanceUI finds no parent panel or prefab, Instance stays null and Open returns
            // null.
            if (mInstance == null)
            {
                InstanceUI();
            }

            return mInstance;
        }

        private set { mInstance = value; }
    }

    AnnounceVO mAnnounceData;

    public static Func<bool> Open(AnnounceVO data)
    {
        if (Instance != null)
        {
            Instance.Refresh(data);
            Instance.Show(true);
            // Returned so the caller can close this popup later; invoking it always returns true.
            return Close;
        }
        return null;
    }

    static bool Close()
    {
        Instance.Show(false);
        if (MonoSingleton<TankUIMgr>.Instance != null)
        {
            MonoSingleton<TankUIMgr>.Instance.UserInterActive.ThisPanel.Hide();
        }

        if (MonoSingleton<Lobby2>.Instance != null)
        {
            UIWaitingOpenManager.OnCloseUI();
        }
        return true;
    }

    static void InstanceUI()
    {
        dfPanel panel = null;
        if (MonoSingleton<Lobby2>.Instance != null)
        {
            panel = MonoSingleton<Lobby2>.Instance.Panels.PopupPanel;
        }
        // Checked after the lobby, so the tank UI panel wins when both singletons exist.
        if (MonoSingleton<TankUIMgr>.Instance != null)
        {
            panel = MonoSingleton<TankUIMgr>.Instance.UserInterActive.ThisPanel;
        }

        if (panel == null)
        {
            return;
        }

        var prefab = Resources.Load("Prefab/AnnounceUI/AnnounceUI", typeof(GameObject)) as GameObject;

        if (prefab == null)
        {
            return;
        }

        var go = panel.AddPrefab(prefab);
        // Stretches the popup to fill its parent panel.
        go.Size = go.Parent.Size;
    }

    private SystemMenu2 SystemMenu
    {
        get
        {
            // Valid only while a Lobby2 instance exists; PressContinue guards for that before any
            // menu call.
            return MonoSingleton<Lobby2>.Instance.SysMenu2;
        }
    }

    private void Awake()
    {
        // The instance is recorded here when the prefab added by InstanceUI wakes.
        Instance = this;

        UnityThreadHelper.EnsureHelper();

        m_BgMask.Click += OnCloseBtnClick;
        m_ContinueBtn.Click += OnContinueBtnClick;

        // Starts hidden so the popup only appears through Open.
        m_SelfPanel.Hide();
    }

    void OnDestroy()
    {
        // Cleared so the next access to Instance builds a fresh popup.
        Instance = null;
        m_BgMask.Click -= OnCloseBtnClick;
        m_ContinueBtn.Click -= OnContinueBtnClick;
    }

    void OnContinueBtnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        // Closing first hides the popup before PressContinue opens another screen; mAnnounceData
        // is kept, so the action still runs.
        Close();
        PressContinue();
    }

    void OnCloseBtnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        Close();
    }

    void Refresh(AnnounceVO data)
    {
        mAnnounceData = data;

        // Marks the announcement as read before displaying it.
        Announce.AddReadRecord(data);
        data.IsNew = false;

        m_TitleLabel.Text = data.Title;

        m_ContinueBtn.Text = data.ButtonLabel;
        // Type None has no action, so its button is hidden.
        m_ContinueBtn.IsVisible = data.Type !=  AnnounceType.None;

        m_WebView.LoadContent(data.Content);
    }

    void PressContinue()
    {
        // Outside the lobby there is no SystemMenu, so only Link, which just opens a URL, goes
        // ahead.
        if (mAnnounceData == null || (MonoSingleton<Lobby2>.Instance == null && mAnnounceData.Type != AnnounceType.Link))
        {
            return;
        }
        switch (mAnnounceData.Type)
        {
            case AnnounceType.None:
                break;
            case AnnounceType.Iap:
                SystemMenu.OpenIapUI();
                break;
            case AnnounceType.Active:
                break;
            case AnnounceType.AutoJoin:
                SystemMenu.BattleNow();
                break;
            case AnnounceType.Garage:
                SystemMenu.OpenGarage();
                break;
            case AnnounceType.Setting:
                SystemMenu.OpenSettingUI();
                break;
            case AnnounceType.SpWepaon:
                SystemMenu.OpenSubWeapon();
                break;
            case AnnounceType.Link:
                Application.OpenURL(mAnnounceData.LinkURL);
                break;
            case AnnounceType.Paint:
                SystemMenu.OpenPaint();
                break;
            case AnnounceType.Decal:
                SystemMenu.OpenDecal();
                break;
        }
    }

    public bool OnBackClick()
    {
        Close();
        return false;
    }

    void Show(bool visible)
    {
        m_SelfPanel.IsVisible = visible;

        if (!visible)
        {
            m_SelfPanel.SendToBack();
            // Unregistered on hide so back handling no longer routes to this popup.
            PopManager2.Remove(this);
        }
        else
        {
            m_SelfPanel.BringToFront();
            PopManager2.Register(m_SelfPanel, this);
        }
    }
}
