/*
 * Shows a floating damage number. AttactShow stores a lifted world point, clears IsDone and
 * restarts the tween group. While IsDone is false, Update projects that point to GUI space every
 * frame. When the tween completes, Hide stops and resets the tween and sets IsDone, which stops
 * the following.
 */
using UnityEngine;

public class DamageHUD : MonoBehaviour {
    private dfPanel mSelfPanel;

    [SerializeField]
    private dfLabel m_DamageLabel;
    [SerializeField]
    private dfTweenGroup m_TweenGroup;
    [SerializeField]
    private DamageShow DamagePosShow;
    private dfGUIManager mDFManager;

	public Transform Trans;

    private bool mIsDone = true;

    public dfPanel SelfPanel
    {
        get { return mSelfPanel; }
    }

    public bool IsDone
    {
        get { return mIsDone; }
        set { mIsDone = value; }
    }

    private UnityEngine.Vector3 mTargetPos;

    private void Awake()
    {
        mSelfPanel = this.GetComponent<dfPanel>();
        mDFManager = mSelfPanel.GUIManager;
        m_TweenGroup.TweenCompleted += TweenComplete;
    }

    private void OnDestroy()
    {
        m_TweenGroup.TweenCompleted -= TweenComplete;
    }

    private void Update()
    {
        // Skips the projection while the number is idle, so hidden instances cost nothing per
        // frame.
        if (mIsDone) return; 
        FollowTarget();
    }

    public void AttactShow(UnityEngine.Vector3 targetPosition, string showDamage, float distance)
    {
        IsDone = false;
        DamagePosShow.Init();
        m_DamageLabel.Text = showDamage;
        // Distance is clamped to 1.5–2, so a distance of 3 gives scale 2.
        m_DamageLabel.TextScale = Mathf.Clamp(distance, 1.5f, 2f);
        // The unclamped distance also raises the anchor: a target at y=1 with distance 3 is
        // followed at y=4.
        mTargetPos = targetPosition; mTargetPos.y += distance;
        // Stopping and resetting first lets an instance that is reused mid-animation restart from
        // the beginning.
        m_TweenGroup.Stop();
        m_TweenGroup.Reset();
        m_TweenGroup.Play();
    }

    private void FollowTarget()
    {
        Vector2 destPos = mDFManager.WorldPointToGUI(mTargetPos);
        mSelfPanel.RelativePosition = destPos;
        if (!mSelfPanel.IsVisible)
        {
            mSelfPanel.Show();
        }
    }

    private void TweenComplete(dfTweenPlayableBase _tween)
    {
        Hide();
    }

    public void Hide()
    {
        m_TweenGroup.Stop();
        m_TweenGroup.Reset();
        this.mSelfPanel.Hide();
        IsDone = true;
    }

}
