/*
 * Shows a countdown label floating over a world point. UpdateCountdownTime sets the text, size and
 * team colour, and FollowTarget moves the label to the point's screen position and shows the panel
 * if it is hidden. isDone starts true and is set here only by Hide.
 */
using UnityEngine;

public class CountdownHUD : MonoBehaviour {
    private dfPanel mSelfPanel;

    [SerializeField]
    private dfLabel m_CountdownLabel;
    

    private dfGUIManager mGUIManager;

    private readonly Color BLUE = new Color(0f, 234f/255f, 1f);
    private readonly Color RED = new Color(0.95686275f, 0.1764706f, 0.1764706f);

    private bool mIsDone = true;

    public dfPanel SelfPanel
    {
        get { return mSelfPanel; }
    }

    public bool isDone
    {
        get { return mIsDone; }
        set { mIsDone = value; }
    }

	
	private void Awake () {
        // Needs a dfPanel on the same GameObject, whose GUI manager is cached for the world-to-GUI
        // projection.
        mSelfPanel = this.GetComponent<dfPanel>();
        mGUIManager = mSelfPanel.GUIManager;
	}

    public void UpdateCountdownTime(string time, float distance, bool isMyTeam)
    {
        m_CountdownLabel.Text = time;
        // Distance is clamped to 3–5, so a distance of 10 gives scale 5 and a distance of 1 gives
        // scale 3.
        m_CountdownLabel.TextScale = Mathf.Clamp(distance, 3f, 5f);
        m_CountdownLabel.Color = isMyTeam ? BLUE : RED;
    }

    public void FollowTarget(Vector3 attachPoint)
    {
        Vector2 destPos = mGUIManager.WorldPointToGUI(attachPoint);
        this.SelfPanel.RelativePosition = destPos;
        if (!this.SelfPanel.IsVisible)
        {
            this.SelfPanel.Show();
        }
    }

    public void Hide()
    {
        this.SelfPanel.Hide();
        isDone = true;
    }

}
