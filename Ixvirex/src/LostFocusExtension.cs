using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// Raises onLostFocus once after the target button is clicked and the pointer has left it or any of
/// the excluded items.
/// </summary>
public class LostFocusExtension : MonoBehaviour
{
    /// <summary>
    /// outsider events
    /// </summary>
    [System.Serializable]
    public class ButtonLostFocusEvent : UnityEvent { }

    [SerializeField]
    private Button m_TargetButton;

    [SerializeField]
    private List<Selectable> ExcludeItems = new List<Selectable>();

    [SerializeField]
    private ButtonLostFocusEvent m_OnLostFocus = new ButtonLostFocusEvent();
    public ButtonLostFocusEvent onLostFocus
    {
        get { return m_OnLostFocus; }
        set { m_OnLostFocus = value; }
    }

    //Loop Control fields
    private IEnumerator mLoopCoroutine;
    private bool focus = true;
    private bool mPointerInside = false;

    void Start()
    {
        // One enumerator is kept so the click handler can stop and restart the same loop.
        mLoopCoroutine = Loop();

        //Widget action event from button onclick
        m_TargetButton.onClick.AddListener(delegate () {
            // Stopping first keeps repeated clicks from running the loop twice.
            StopCoroutine(mLoopCoroutine);
            StartCoroutine(mLoopCoroutine);
        });

        //Widget entry from button pointer
        EventTrigger.Entry enter = GetEntry(EventTriggerType.PointerEnter,
                delegate (BaseEventData baseEventData)
                {
                    focus = true;
                    mPointerInside = true;
                });

        // Entering an excluded item sets focus back to true, so moving from the button onto it
        // does not count as leaving.
        EventTrigger.Entry exit = GetEntry(EventTriggerType.PointerExit,
                delegate (BaseEventData baseEventData)
                {
                    focus = false;
                    mPointerInside = false;
                });

        //Widget action event from button pointer
        EventTrigger targetButton = m_TargetButton.gameObject.AddComponent<EventTrigger>();
        List<EventTrigger.Entry> entries = new List<EventTrigger.Entry>();
        entries.Add(enter);
        entries.Add(exit);
        targetButton.delegates = entries; //Setting delegates

        //Widget action event from other exclude games object
        foreach (Selectable item in ExcludeItems)
        {
            // The same entry objects are shared by the button and every excluded item.
            EventTrigger eventTemp = item.gameObject.AddComponent<EventTrigger>();
            entries = new List<EventTrigger.Entry>();
            entries.Add(enter);
            entries.Add(exit);
            eventTemp.delegates = entries;
        }
    }

    /// <summary>
    /// Starts watching for the focus to leave, as a click on the target button does.
    /// </summary>
    public void StartFocus()
    {
        focus = true;
        if (mLoopCoroutine == null) mLoopCoroutine = Loop();
        StopCoroutine(mLoopCoroutine);
        StartCoroutine(mLoopCoroutine);
    }

    /// <summary>
    /// The target lost its selection: unless the pointer is on the button or an excluded item,
    /// that counts as leaving, and onLostFocus fires on the watch's next frame.
    /// </summary>
    public void SetOnDeselect()
    {
        if (!mPointerInside) focus = false;
    }

    IEnumerator Loop()
    {
        while(true)
        {
            // Fires once, then resets focus and stops itself until the next click.
            if(!focus)
            {
                m_OnLostFocus.Invoke();
                focus = true;
                StopCoroutine(mLoopCoroutine);
            }
            yield return null;
        }
    }

    EventTrigger.Entry GetEntry(EventTriggerType triggerType, UnityEngine.Events.UnityAction<BaseEventData> handler)  
    {  
        EventTrigger.Entry entry = new EventTrigger.Entry();  
        entry.eventID = triggerType;  
        entry.callback = new EventTrigger.TriggerEvent();  
        entry.callback.AddListener(handler);  
        return entry;  
    }  
}
