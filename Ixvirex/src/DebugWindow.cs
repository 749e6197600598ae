/*
 * A singleton debug window that is instantiated from a Resources prefab on the first read of
 * Instance. It holds serialized UI references for a log viewer (DebugLogger) and a command area
 * (DebugCommand). The Debugger flag enum names the channels that a logged message can belong to.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public sealed class DebugWindow : MonoBehaviour, IDragHandler
{
    #region Variable

    private const string PREFAB_PATH = "Prefab/DebugWindow2";

    private static DebugWindow mInstance = null;

    /// <summary>
    /// Each channel is its own bit, so channels can be combined. For example, SocketReceive |
    /// SocketSend is 3, and All (~0) has every bit set.
    /// </summary>
    [System.Flags]
    public enum Debugger
    {
        None = 0,
        SocketReceive = 1 << 0,
        SocketSend = 1 << 1,
        NetworkReceive = 1 << 2,
        NetworkSend = 1 << 3,
        UnityError = 1 << 4,
        UnityException = 1 << 5,
        All = ~0
    }

    private RectTransform mRectTransform;

    [SerializeField]
    private Button m_SecrectButton;

    [SerializeField]
    private GameObject m_Content;

    [System.Serializable]
    public sealed class DebugLogger
    {
        [SerializeField]
        private GameObject m_ScrollbarObject;
        private Scrollbar mScrollbar;

        [SerializeField]
        private GameObject m_ToggleRootObject;
        private Transform mToggleRoot;

        [SerializeField]
        private GameObject m_ToggleSampleObject;
        private Toggle mToggleSample;

        [SerializeField]
        private GameObject m_TextRootObject;
        private RectTransform mTextRoot;

        [SerializeField]
        private GameObject m_TextSampleObject;
        private Text mTextSample;

        [SerializeField]
        private GameObject m_TextObject;
        private Text mText;

        [SerializeField]
        private GameObject m_NextPageButtonObject;

        [SerializeField]
        private GameObject m_PrevPageButtonObject;

        [SerializeField]
        private GameObject m_PageIndexObject;
        private InputField mPageIndexField;

        [SerializeField]
        private GameObject m_AutoRefreshToggleObject;
    }

    [SerializeField]
    private DebugLogger m_Logger;

    [SerializeField]
    private DebugCommand m_Command;

    private Canvas mCanvas;

    #endregion Variable

    #region Method

    void IDragHandler.OnDrag(PointerEventData eventData)
    {

    }

    public static DebugWindow Instance
    {
        get
        {
            // Every read goes through Create, so the first read instantiates the prefab and later
            // reads return the same object.
            Create();

            return mInstance;
        }
    }

    /// <summary>
    /// Whether the hidden debug tools (such as the server dropdown of SwitchServerEx) are open to
    /// this player; they start locked.
    /// </summary>
    public static bool Unlocked { get; private set; }

    private static void Create()
    {
        // UnityEngine.Object overloads the null comparison, so a destroyed window also counts as
        // null here and gets recreated.
        if (null != mInstance)
        {
            return;
        }

        // Resources.Load returns the DebugWindow component on the prefab root. Instantiate clones
        // the whole prefab and returns the clone's component.
        mInstance = Instantiate(Resources.Load<DebugWindow>(PREFAB_PATH));
    }

    public void Log(Debugger debugger, string message)
    {
        
    }

    #endregion Method
}
