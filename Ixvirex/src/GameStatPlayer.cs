/*
 * Fills one player row of a result screen from a UserGameStat. WriteData keeps the account, writes
 * the display name, hides the add-friend button on the local player's own row, and copies each
 * counter into whichever labels the prefab has assigned. Start wires the add-friend button's click
 * to AddFriendHandler.
 */
using UnityEngine;

public class GameStatPlayer : MonoBehaviour {
	/// <summary>
	/// Account from the last WriteData call, kept on the row after its labels are written.
	/// </summary>
	string mAccount;
    public UILabel m_PlayerName;
    public UILabel m_Score;
    public GameObject m_AddFriend;
    public UISprite m_Rank;
    public UILabel m_Destroied;
    public UILabel m_Assisted;
    public UILabel m_Damaged;
    public UILabel m_BaseDamaged;
    public UILabel m_Captures;
    public UILabel m_Mission;
	
	// Use this for initialization
	void Start () {
		if(m_AddFriend != null)
		{
			UIEventListener.Get(m_AddFriend).onClick += AddFriendHandler;
		}
	}
    public void WriteData(string account, UserGameStat stat)
    {
		mAccount = account;
        m_PlayerName.text = MainGame.GetName(account);
		// Only the row showing the local session's own account hides the button; every other row
		// keeps it as the prefab set it.
		if(m_AddFriend != null && account == Client.Instance.SessionInfo.Account)
		{
			m_AddFriend.SetActive(false);
		}
		if(m_Rank != null)
		{
			MyGameStatUI.SetRank(m_Rank, stat.CurrentLevel);
		}
        if (m_Score != null)
        {
            m_Score.text = stat.Score.ToString();
        }
        if (m_Destroied != null)
        {
            m_Destroied.text = stat.KillCount.ToString();
        }
        if (m_Assisted != null)
        {
            m_Assisted.text = stat.AssistKillCount.ToString();
        }
        if (m_Damaged != null)
        {
            m_Damaged.text = stat.TotalDamage.ToString();
        }
        if (m_BaseDamaged != null)
        {
            m_BaseDamaged.text = stat.TotalBaseDamage.ToString();
        }
        if (m_Captures != null)
        {
            m_Captures.text = stat.CampOccupiedCount.ToString();
        }
        // The stat carries no mission counter, so this label always gets a fixed placeholder.
        if (m_Mission != null)
        {
            m_Mission.text = "--";
        }
    }
	
    void AddFriendHandler(GameObject go)
    {
    }
}
