/*
 * A Button that acts as one tab in a Tab group. A click plays SoundMgr.ClickSound and passes the
 * button to tabGroup, which decides which buttons are on. Setting isOn updates the select
 * highlight, dims the button to half alpha when it is off, and shows or hides the linked content.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(RectTransform))]
public class TabButton : Button
{
    [SerializeField]
    private Graphic m_SelectImage;

    public Graphic selectImage
    {
        get
        {
            return m_SelectImage;
        }
        set
        {
            m_SelectImage = value;
        }
    }

    [SerializeField]
    private RectTransform m_Content;

    public RectTransform content
    {
        get
        {
            return m_Content;
        }
        set
        {
            m_Content = value;
        }
    }

    [SerializeField]
    private bool m_IsOn = true;

    public bool isOn
    {
        get 
        { 
            return m_IsOn; 
        }
        set
        {
            SwitchOnOff(value);
        }
    }

    private int mPageNum;

    public int page
    {
        get { return mPageNum; }
        set { mPageNum = value; }
    }

    public Tab tabGroup;
    public RectTransform tabButton;
    public CanvasGroup canvasGroup;

    protected override void Awake()
    {
        base.Awake();

        // Cached in Awake; until then SwitchOnOff skips the alpha change, because canvasGroup is
        // still null.
        tabButton = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();

        onClick.AddListener(OnTabClick);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        onClick.RemoveListener(OnTabClick);
    }

    private void SwitchOnOff(bool value)
    {
        m_IsOn = value;

        if (m_SelectImage != null)
        {
            m_SelectImage.enabled = m_IsOn;
        }

        if (canvasGroup != null)
        {
            canvasGroup.alpha = (m_IsOn) ? 1f : 0.5f;
        }

        if (content != null)
        {
            SetContentShow();
        }
    }

    private void SetContentShow()
    {
        // When content has a Canvas, only the Canvas is toggled, so the content object itself
        // stays active; without one it falls back to content.SetActive.
        var canvas = content.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.enabled = isOn;
        }
        else
        {
            content.SetActive(isOn);
        }
    }

    private void OnTabClick()
    {
        SoundMgr.ClickSound();
        // tabGroup has to be assigned, by Tab.RegisterTab or by serialization, before the first
        // click.
        tabGroup.OnTabClick(this);
    }
}
