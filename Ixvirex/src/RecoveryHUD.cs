/*
 * Shows a floating "+value" label above a world point. AttachShow sets the text, scale and anchor,
 * then restarts the tween group. Until the label is done, Update moves the panel each frame to the
 * anchor's GUI position. When the tween group completes, Hide stops it, hides the panel and marks
 * the label done again.
 */
using UnityEngine;

public class RecoveryHUD : MonoBehaviour
{
    private dfPanel mSelfPanel = null;
    [SerializeField]
    private dfLabel m_RecoveryLabel = null;
    [SerializeField]
    private dfTweenGroup m_TweenGroup = null;
    [SerializeField]
    private dfTweenVector3 m_TweenPosition = null;
    private dfGUIManager mGUIManager = null;
    private bool mIsDone = true;
    private Vector3 TargetPos = new Vector3();

    public dfPanel SelfPanel
    {
        get { return mSelfPanel; }
    }
    public bool isDone
    {
        get
        {
            return mIsDone;
        }
        set
        {
            mIsDone = value;
        }
    }

    void Awake()
    {
        mSelfPanel = GetComponent<dfPanel>();
        mGUIManager = mSelfPanel.GUIManager;
        // Unsubscribing in OnDestroy works with a new delegate because delegates to the same
        // method on the same object compare equal.
        m_TweenGroup.TweenCompleted += new TweenNotification(TweenCompleted);
    }

    void OnDestroy()
    {
        m_TweenGroup.TweenCompleted -= new TweenNotification(TweenCompleted);
    }

    void Update()
    {
        // A label that is done stops tracking, so idle instances cost no GUI projection.
        if (isDone)
        {
            return;
        }
        FollowTarget();
    }

    public void AttachShow(Vector3 targetPosition, string showRecovery, float distance)
    {
        isDone = false;

        m_RecoveryLabel.Text = "+" + showRecovery;

        // minimum : 1.5f, maximum : 2.0f
        m_RecoveryLabel.TextScale = Mathf.Clamp(distance, 1.5f, 2.0f);

        // The distance both scales the text, clamped to 1.5–2.0, and lifts the anchor. For
        // example, target y 10 with distance 3 gives scale 2.0 and anchor y 13.
        TargetPos = targetPosition;
        TargetPos.y += distance;

        // Stopping and resetting before Play restarts a label that is still animating from the
        // beginning.
        m_TweenGroup.Stop();
        m_TweenGroup.Reset();
        m_TweenGroup.Play();
    }

    void FollowTarget()
    {
        Vector2 pos = mGUIManager.WorldPointToGUI(TargetPos);
        // The position is recomputed every frame, so the label stays on the world point as the
        // camera moves.
        SelfPanel.RelativePosition = pos;

        if (!SelfPanel.IsVisible)
        {
            SelfPanel.Show();
        }
    }

    void TweenCompleted(dfTweenPlayableBase sender)
    {
        Hide();
    }

    public void Hide()
    {
        m_TweenGroup.Stop();
        m_TweenGroup.Reset();
        SelfPanel.Hide();
        isDone = true;
    }
}
