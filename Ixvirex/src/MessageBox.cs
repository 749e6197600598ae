/*
 * Shows one shared modal message with a title, a body and an optional callback that runs when the
 * box is closed. The Instance getter creates the box on demand by adding a prefab to the lobby
 * popup panel, and the new component's Awake stores itself as the instance. Clicking the panel
 * plays a click sound and closes the box, and IsOpen tracks whether a message is showing.
 */
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    private static MessageBox mInstance = null;

    [SerializeField]
    private dfPanel m_BackPanel;
    [SerializeField]
    private dfPanel m_SelfPanel;
    [SerializeField]
    private dfLabel m_TitleLabel;
    [SerializeField]
    private dfLabel m_MessageLabel;
    
    public static MessageBox Instance
    {
        get
        {
            // InstanceCreate assigns nothing itself; mInstance is set by Awake on the added
            // prefab, so the getter can still return null if the host panel or the prefab is
            // missing.
            if (mInstance == null)
            {
                InstanceCreate();
            }

            return mInstance;
        }
        set
        {
            mInstance = value;
        }
    }

    public dfPanel BackPanel
    {
        get
        {
            return m_BackPanel;
        }
    }

    public static bool IsOpen
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;

        // The click-to-close handler is hooked up only when both panels are assigned.
        if (m_BackPanel != null && m_SelfPanel != null)
        {
            m_SelfPanel.Click += OnPanelClick;
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    static void InstanceCreate()
    {
        IDFControlHost hostPanel = null;
        if (MonoSingleton<Lobby2>.Instance.Panels.PopupPanel != null)
        {
            hostPanel = MonoSingleton<Lobby2>.Instance.Panels.PopupPanel;
        }
        if (hostPanel == null)
        {
            return;
        }

        var prefab = Resources.Load("Prefab/UI/MessageBoxUI", typeof(GameObject)) as GameObject;

        if (prefab == null)
        {
            return;
        }

        var control = hostPanel.AddPrefab(prefab);
        var messageBox = control.GetComponent<MessageBox>();

        if (messageBox != null)
        {
            // Makes the backing panel as large as the popup panel.
            messageBox.BackPanel.Size = MonoSingleton<Lobby2>.Instance.Panels.PopupPanel.Size;
        }
    }

    /// <summary>
    /// string _title = string.Empty;
    /// string _message = "Cache Clear";
    /// Action _closeClick = () => { /*Your Code*/ };
    /// MessageBox.OpenMessageBox(_title, _message, _closeClick);
    /// </summary>
    public static void OpenMessageBox(string title, string message, System.Action closeClick)
    {
        if (Instance != null)
        {
            Instance.ShowMessage(title, message, closeClick);
        }
    }

    public static void CloseMessageBox()
    {
        if (Instance != null)
        {
            Instance.CloseUI();
        }
    }

    void ShowMessage(string title, string message, System.Action closeClick)
    {
        // Turns a null title or message into an empty string before it is put on a label.
        title = string.IsNullOrEmpty(title) ? string.Empty : title;
        message = string.IsNullOrEmpty(message) ? string.Empty : message;

        m_TitleLabel.Text = title;
        m_MessageLabel.Text = message;

        m_SelfPanel.IsVisible = true;
        IsOpen = true;

        // Replaces any earlier callback, so only the latest caller's action runs on close.
        OnCloseClick = closeClick;
    }

    void CloseUI()
    {
        m_TitleLabel.Text = string.Empty;
        m_MessageLabel.Text = string.Empty;

        m_SelfPanel.IsVisible = false;
        IsOpen = false;

        // The callback runs after the box is hidden and IsOpen is false, so it can safely open a
        // new message.
        if (OnCloseClick != null)
        {
            OnCloseClick();
        }
    }

    void OnPanelClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();

        CloseUI();
    }

    System.Action OnCloseClick;
}
