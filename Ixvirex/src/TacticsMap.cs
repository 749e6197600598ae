/*
 * Turns the 3D battle map into an interactive view of the battle points held in the shared status.
 * Awake adds a physics raycaster to the camera and a click trigger to each point's collider, then
 * creates the retry window from a prefab. On each map update, every serialized point is matched to
 * status data by the key "wm" plus its transform name. The point then gets its team animation, a
 * capture marker added or removed, and a number label built from the point name. Clicking a point
 * zooms the camera to it and shows data already on hand or requests it over the socket, falling
 * back to cached data or the retry window on timeout.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

#pragma warning disable 0618

[AddComponentMenu("Tactics/Map/TacticsMap")]
public class TacticsMap : MonoBehaviour
{
    private const string CAMERA_ANIMATOR_SCROLL_X_NAME = "Scroll X";
    private const string CAMERA_ANIMATOR_SCROLL_Y_NAME = "Scroll Y";
    private const string CAMERA_ANIMATOR_START_NAME = "Start";
    private const string CAMERA_ANIMATOR_AREA_NUM_NAME = "AreaNumber";
    private const string POINT_ANIMATOR_START_NAME = "startTrigger";
    private const string POINT_ANIMATOR_END_NAME = "endTrigger";
    private const string POINT_ANIMATOR_RED_ACTIVE_NAME = "Red_Active";
    private const string POINT_ANIMATOR_RED_INACTIVE_NAME = "Red_Inactive";
    private const string POINT_ANIMATOR_RED_CALCULATING_NAME = "Red_Calculating";
    private const string POINT_ANIMATOR_BLUE_ACTIVE_NAME = "Blue_Active";
    private const string POINT_ANIMATOR_BLUE_INACTIVE_NAME = "Blue_Inactive";
    private const string POINT_ANIMATOR_BLUE_CALCULATING_NAME = "Blue_Calculating";
    private const string SIGNAL_ANIMATOR_ATTACK_TRIGGER_NAME = "attack";
    private const string SIGNAL_ANIMATOR_DEFENSE_TRIGGER_NAME = "Deffense";
    private const string SIGNAL_ANIMATOR_CALCULATING_EAST_TRIGGER_NAME = "Calculating_E";
    private const string SIGNAL_ANIMATOR_CALCULATING_WEST_TRIGGER_NAME = "Calculating_W";

    /// <summary>
    /// Hashes of the names above, computed once when the class is first used.
    /// </summary>
    private static readonly int CAMERA_ANIMATOR_SCROLL_X_FLOAT = Animator.StringToHash(CAMERA_ANIMATOR_SCROLL_X_NAME);
    private static readonly int CAMERA_ANIMATOR_SCROLL_Y_FLOAT = Animator.StringToHash(CAMERA_ANIMATOR_SCROLL_Y_NAME);
    private static readonly int CAMERA_ANIMATOR_START_TRIGGER = Animator.StringToHash(CAMERA_ANIMATOR_START_NAME);
    private static readonly int CAMERA_ANIMATOR_AREA_NUM_INT = Animator.StringToHash(CAMERA_ANIMATOR_AREA_NUM_NAME);
    private static readonly int POINT_ANIMATOR_START_TRIGGER = Animator.StringToHash(POINT_ANIMATOR_START_NAME);
    private static readonly int POINT_ANIMATOR_END_TRIGGER = Animator.StringToHash(POINT_ANIMATOR_END_NAME);
    private static readonly int POINT_ANIMATOR_RED_ACTIVE_TRIGGER = Animator.StringToHash(POINT_ANIMATOR_RED_ACTIVE_NAME);
    private static readonly int POINT_ANIMATOR_RED_INACTIVE_TRIGGER = Animator.StringToHash(POINT_ANIMATOR_RED_INACTIVE_NAME);
    private static readonly int POINT_ANIMATOR_RED_CALCULATING_TRIGGER = Animator.StringToHash(POINT_ANIMATOR_RED_CALCULATING_NAME);
    private static readonly int POINT_ANIMATOR_BLUE_ACTIVE_TRIGGER = Animator.StringToHash(POINT_ANIMATOR_BLUE_ACTIVE_NAME);
    private static readonly int POINT_ANIMATOR_BLUE_INACTIVE_TRIGGER = Animator.StringToHash(POINT_ANIMATOR_BLUE_INACTIVE_NAME);
    private static readonly int POINT_ANIMATOR_BLUE_CALCULATING_TRIGGER = Animator.StringToHash(POINT_ANIMATOR_BLUE_CALCULATING_NAME);
    private static readonly int SIGNAL_ANIMATOR_ATTACK_TRIGGER = Animator.StringToHash(SIGNAL_ANIMATOR_ATTACK_TRIGGER_NAME);
    private static readonly int SIGNAL_ANIMATOR_DEFENSE_TRIGGER = Animator.StringToHash(SIGNAL_ANIMATOR_DEFENSE_TRIGGER_NAME);
    private static readonly int SIGNAL_ANIMATOR_CALCULATING_EAST_TRIGGER = Animator.StringToHash(SIGNAL_ANIMATOR_CALCULATING_EAST_TRIGGER_NAME);
    private static readonly int SIGNAL_ANIMATOR_CALCULATING_WEST_TRIGGER = Animator.StringToHash(SIGNAL_ANIMATOR_CALCULATING_WEST_TRIGGER_NAME);

    [SerializeField]
    private GameObject m_SignalEastPrefab;
    [SerializeField]
    private GameObject m_SignalWestPrefab;
    [SerializeField]
    private GameObject m_PointUIPrefab;
    [SerializeField]
    private GameObject m_TacticsMapUIPrefab;

    /// <summary>
    /// One map point: its transform name is the point number used in lookups, the animator plays
    /// team states, and the collider receives clicks. state holds the last applied status so
    /// unchanged updates are skipped; being NonSerialized, it starts at 0 on every load.
    /// </summary>
    [Serializable]
    private class BattlePoint
    {
        public Transform transform;
        public Animator animator;
        public Collider collider;

        [NonSerialized]
        public int state;
    }
    [SerializeField]
    private BattlePoint[] m_BattlePoints;

    [SerializeField]
    private Camera m_Camera;
    [SerializeField]
    private Animator m_CameraAnimator;

    /// <summary>
    /// Indices 0 to 9 hold digit sprites and 10 and 11 hold the sprites for A and B, as read by
    /// GetSpritesFromPointName.
    /// </summary>
    [SerializeField]
    private Sprite[] m_FontNumSprites;

    /// <summary>
    /// Empty when nothing is focused; World_OnDragged checks this to decide whether dragging
    /// scrolls the camera.
    /// </summary>
    private string mFocusedPointName;
    private PointRetryWindow mPointRetryWindow;


    #region UnityMethod
    // Use this for initialization
	void Awake ()
    {
        mFocusedPointName = string.Empty;

        if (m_Camera)
        {
            // Without a PhysicsRaycaster on the camera, the EventTriggers added below would not
            // receive pointer clicks on 3D colliders.
            PhysicsRaycaster PR = m_Camera.gameObject.AddComponent<PhysicsRaycaster>();
            PR.eventMask = Layers.DefaultMask;
        }

        for (int i = 0; i < m_BattlePoints.Length; i++)
        {
            // The trigger sits on the collider's object. BattlePoint_OnClicked uses the name of
            // that object's parent as the point name, and that name must parse as an integer.
            GameObject parent = m_BattlePoints[i].collider.gameObject;
            EventTrigger trigger = parent.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback = new EventTrigger.TriggerEvent();
            entry.callback.AddListener(BattlePoint_OnClicked);
            // Replaces any existing entry list, so each trigger holds only this click entry.
            trigger.delegates = new List<EventTrigger.Entry>();
            trigger.delegates.Add(entry);
        }
        GameObject map = GameObject.Instantiate(m_TacticsMapUIPrefab) as GameObject;
        // The retry window is found under the instantiated map UI. Its confirm button retries the
        // focused point and its cancel button unselects it.
        mPointRetryWindow = map.GetComponentInChildren<PointRetryWindow>();
        mPointRetryWindow.ConfirmEvent.AddListener(PointRetryConfirm);
        mPointRetryWindow.CancelEvent.AddListener(PointRetryCancel);

        Tactics.Instance.Status.UpdateMapInfo += UpdateBattlePointInfo;
        Tactics.Instance.Status.UpdateStrongHoldInfo += StrongHoldInfo_Received;
    }
    void OnDestroy()
    {
        Tactics.Instance.Status.UpdateMapInfo -= UpdateBattlePointInfo;
        Tactics.Instance.Status.UpdateStrongHoldInfo -= StrongHoldInfo_Received;
    }
    #endregion

    void UpdateBattlePointInfo()
    {
        Dictionary<string, TacticsBattlePointData> points = Tactics.Instance.Status.BattlePoints;

        TacticsBattlePointData data;
        for (int i = 0; i < m_BattlePoints.Length; i++)
        {
            // A point transform named "3" is looked up under "wm3"; points with no entry are left
            // unchanged by this update.
            string key = string.Format("wm{0}",m_BattlePoints[i].transform.name);
            if (points.TryGetValue(key, out data))
            {
                BattlePoint point = m_BattlePoints[i];
                // The array always has 3 slots. Characters past the third, or outside 0 to 9, A
                // and B, leave null slots, which the label hides.
                Sprite[] num_sprite = GetSpritesFromPointName(data.Name);
                AttachPointStateObject(data, point);

                // The label is created on the first map update and reused on later ones.
                Transform label = point.transform.FindChild("PointLabel");
                // The reused or new label is renamed "PointLabel" so FindChild finds it on the
                // next update.
                GameObject instance = label ? label.gameObject : GameObject.Instantiate(m_PointUIPrefab) as GameObject;
                instance.name = "PointLabel";
                RectTransform rectTransform = instance.GetComponent<RectTransform>();
                TacticsMapPointPanel tacticsMapPointPanel = instance.GetComponent<TacticsMapPointPanel>();
                tacticsMapPointPanel.SetNumImages(num_sprite[0], num_sprite[1], num_sprite[2]);

                rectTransform.SetParent(point.transform);
                // The negative Y scale flips the label vertically; it sits 0.06 up and 0.01
                // forward in the point's local space.
                rectTransform.localScale = new Vector3(0.004f, -0.004f, 1);
                rectTransform.localPosition = new Vector3(0, 0.06f, 0.01f);
                rectTransform.localRotation = Quaternion.identity;
            }
        }
    }
    void AttachPointStateObject(TacticsBattlePointData data, BattlePoint point)
    {
        // Returns early when the status is unchanged, so the trigger and marker are redone only on
        // a change. A point whose first status is 0 is therefore never set up here.
        if (data.Status == point.state)
        {
            return;
        }
        point.state = data.Status;

        // The old marker is removed first, so a point keeps at most one StateMark per change.
        Transform mark = point.transform.FindChild("StateMark");
        if (mark)
        {                                        
            Destroy(mark.gameObject);
        }
        if (data.Team == (int)ETeam.Red)
        {
            // Active takes priority over Calculating, and the inactive trigger is the fallback.
            // Teams other than Red and Blue set no trigger.
            point.animator.SetTrigger(data.Actived ? Animator.StringToHash("Red_Active") : data.Status == (int)EPointState.Calculating ? Animator.StringToHash("Red_Calculating") : Animator.StringToHash("Red_Inactive"));
        }
        else if (data.Team == (int)ETeam.Blue)
        {   
            point.animator.SetTrigger(data.Actived ? Animator.StringToHash("Blue_Active") : data.Status == (int)EPointState.Calculating ? Animator.StringToHash("Blue_Calculating") : Animator.StringToHash("Blue_Inactive"));
        }
        if (data.Status == (int)EPointState.InCatpure)
        {
            // Blue points get the east signal prefab and all others the west one. The defence
            // trigger fires when the point's team matches the player's team, and the attack
            // trigger otherwise.
            GameObject instance = GameObject.Instantiate(data.Team == (int)ETeam.Blue ? m_SignalEastPrefab : m_SignalWestPrefab) as GameObject;
            instance.name = "StateMark";
            Animator animator = instance.GetComponent<Animator>();
            animator.SetTrigger(data.Team == Tactics.Instance.Status.Team ? Animator.StringToHash("Deffense") : Animator.StringToHash("attack"));
            
            mark = instance.GetComponent<Transform>();
            mark.SetParent(point.transform);
            mark.localPosition = Vector3.zero;
            mark.localRotation = Quaternion.identity;
            mark.localScale = new Vector3(0.7f,0.7f,0.7f);
        }
    }
    Sprite[] GetSpritesFromPointName(string name)
    {
        Sprite[] sprite = new Sprite[3];
        // Reads at most the first three characters. For example, "12" gives sprites 1 and 2 with a
        // null third slot, and "A3" gives index 10 and then 3.
        for (int i = 0; i < 3 && i < name.Length; i++)
        {
            switch (name[i])
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    sprite[i] = m_FontNumSprites[name[i] - '0'];
                    break;
                case 'A':
                case 'a':
                    sprite[i] = m_FontNumSprites[10];
                    break;
                case 'B':
                case 'b':
                    sprite[i] = m_FontNumSprites[11];
                    break;
            }
        }
        return sprite;
    }

    void StrongHoldInfo_Received(string point)
    {   
        TacticsBattlePointData data = null;
        if (Tactics.Instance.Status.BattlePoints.TryGetValue(point, out data) && data!=null)
        {
            // The array index is the number after the id's first two characters, minus one: "wm5"
            // gives index 4. So m_BattlePoints must be ordered by point number starting at 1.
            AttachPointStateObject(data, m_BattlePoints[Int32.Parse(data.Id.Substring(2)) - 1]);
            TacticsUI.Instance.BattlePointInfo.SetBattlePointInfo(data);
            TacticsUI.Instance.BattlePointInfo.Show();
            // Hides the loading panel shown by BattlePoint_HandleClicked once the point's info is
            // on screen.
            Tactics.Instance.Modal.LoadingPanel.Hide();
        }
    }
    void PointRetryConfirm()
    {
        mPointRetryWindow.Hide();
        // Retries the same point, which sends the request again unless the point is occupying or
        // resting.
        BattlePoint_HandleClicked(mFocusedPointName);
    }
    void PointRetryCancel()
    {
        mPointRetryWindow.Hide();
        BattlePoint_UnSelect();
    }
    /// <summary>
    /// Runs when no reply arrives within 5 seconds. Cached data for the focused point is shown as
    /// if it had been received; otherwise the retry window opens.
    /// </summary>
    void StrongHoldInfo_Timeout()
    {
        string target = string.Format("wm{0}",mFocusedPointName);
        TacticsBattlePointData data;
        if (Tactics.Instance.Status.BattlePoints.TryGetValue(target, out data) && data.Cached)
        {
            StrongHoldInfo_Received(target);
        }
        else
        {
            Tactics.Instance.Modal.LoadingPanel.Hide();
            mPointRetryWindow.Show();

        }
    }

    private void BattlePoint_HandleClicked(string point_name)
    {
        mFocusedPointName = point_name;
        string target = string.Format("wm{0}", mFocusedPointName);
        // The point name must parse as an integer and becomes the camera's AreaNumber;
        // BattlePoint_UnSelect uses 0 for the unzoomed view.
        m_CameraAnimator.SetInteger(Animator.StringToHash("AreaNumber"), Int32.Parse(mFocusedPointName));
		SoundMgr.PlaySfx2D ("zoomIn");
        TacticsBattlePointData data;
        // Occupying and resting points use the data already held. Other states, or points missing
        // from the dictionary, request fresh info and wait with a 5-second timeout.
        if (Tactics.Instance.Status.BattlePoints.TryGetValue(target, out data) && (data.Status == (int)EPointState.Occupying || data.Status == (int)EPointState.Rest))//占領中お休中
        {
            StrongHoldInfo_Received(target);
        }
        else
        {
            Tactics.Instance.Modal.LoadingPanel.Show("Loading...", true, StrongHoldInfo_Timeout, 5f);
            // The key is sent as a one-element bracketed list, for example get_stronghold_info
            // ["wm3"].
            Tactics.Instance.WriteSocket(string.Format("get_stronghold_info [\"{0}\"]", target));
        }
    }
    public void BattlePoint_UnSelect()
    {
		m_CameraAnimator.SetInteger(Animator.StringToHash("AreaNumber"), 0);

		mFocusedPointName = string.Empty;

        // Re-enables the world drag that BattlePoint_OnClicked turned off.
        TacticsUI.Instance.WorldDragger.AllowDrag = true;
    }

    #region EventHandler
    public void BattlePoint_OnClicked(BaseEventData data)
    {
        PointerEventData pointerData = data as PointerEventData;
        if(pointerData != null)
        {
            // Dragging is turned off after the click is handled and stays off until
            // BattlePoint_UnSelect.
            BattlePoint_HandleClicked(pointerData.pointerPress.transform.parent.name);
            TacticsUI.Instance.WorldDragger.AllowDrag = false;
            return;    
        }
    }   
    public void World_OnDragged(Vector2 pos)
    {
        if (m_CameraAnimator && string.IsNullOrEmpty(mFocusedPointName))
        {
            // Maps each axis from 0..1 to -1..1; a position of (0.75, 0.5) becomes (0.5, 0).
            pos = (pos*2 - Vector2.one);
            m_CameraAnimator.SetFloat(Animator.StringToHash("Scroll X"),pos.x);
            m_CameraAnimator.SetFloat(Animator.StringToHash("Scroll Y"),pos.y);
        }
    }
   
    #endregion
}
