/*
 * Shows a loading overlay that is created on first use. The first read of Instance loads a prefab
 * from Resources into the Lobby2 popup panel. Instance is assigned only in a ProcessUI component's
 * Awake, so it is non-null only if that added prefab carries one. Open shows the overlay with a
 * message, and Close hides it and clears the message. When there is no lobby popup panel or the
 * prefab fails to load, Instance stays null and Open and Close do nothing.
 */
using UnityEngine;

public class ProcessUI : MonoBehaviour
{
    private const string PATH = "Prefab/UI/ProcessUI";
    [SerializeField]
    private dfPanel m_SelfPanel = null;
    [SerializeField]
    private dfLabel m_MessageLabel = null;

    private static ProcessUI mInstance = null;

    public static ProcessUI Instance
    {
        get
        {
            // Creation is tried again on every read that finds Instance null, including after the
            // overlay is destroyed.
            if (mInstance == null)
            {
                InstanceUI();
            }
            return mInstance;
        }
        private set
        {
            mInstance = value;
        }
    }

    public static void Open(string msg = "")
    {
        ProcessUI instatnce = Instance;
        if (instatnce != null)
        {
            instatnce.Show(true);
            // A null or empty message falls back to "Loading...".
            if (string.IsNullOrEmpty(msg) == true)
            {
                instatnce.SetMessage("Loading...");
            }
            else
            {
                instatnce.SetMessage(msg);
            }
        }
    }

    public static void Close()
    {
        ProcessUI instatnce = Instance;
        if (instatnce != null)
        {
            instatnce.Show(false);
            instatnce.SetMessage(string.Empty);
        }
    }

    static void InstanceUI()
    {
        dfPanel basePanel = null;

        if (Lobby2.Instance != null)
        {
            basePanel = Lobby2.Instance.Panels.PopupPanel;    
        }

        if (basePanel == null)
        {
            return;
        }

        GameObject prefab = Resources.Load(PATH, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            return;
        }

        dfControl prefabUI = basePanel.AddPrefab(prefab);
        // The overlay is resized to cover the whole popup panel.
        prefabUI.Size = basePanel.Size;        
    }

    public static bool IsEnable
    {
        get
        {
            return Instance.IsVisible;
        }
    }

    public bool IsVisible
    {
        get
        {
            return m_SelfPanel.IsVisible;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    private void Show(bool visible)
    {
        m_SelfPanel.IsVisible = visible;
        if (visible == true)
        {
            // Bringing the panel to the front keeps it above other popups that were added after
            // it.
            m_SelfPanel.BringToFront();
        }
    }

    private void SetMessage(string message)
    {
        m_MessageLabel.Text = message;
    }
}
