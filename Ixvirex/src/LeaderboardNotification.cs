/*
 * Shows a full-panel popup for a group leaderboard. The static Initial adds the prefab to the
 * parent when no instance exists, then stretches the panel, brings it to the front and fills the
 * leaderboard name, league text, countdown and three condition/reward groups. It then registers
 * with PopManager2 so back clicks reach OnBackClick, and returns Close as a delegate for callers.
 * The check button closes this popup, opens the leaderboard panel and hands that panel's close
 * delegate to the system menu.
 */
using Ixvirex.Tank.UI.Leaderboard;
using UnityEngine;

public class LeaderboardNotification : MonoSingleton<LeaderboardNotification>,
    IPopBackClickHandler
{
    const string PREFAB = "Prefab/Lobby/LeaderboardNotification";

    [SerializeField] private dfPanel m_Control;
    [SerializeField] private dfLabel m_LeaderboardName;
    [SerializeField] private dfLabel m_Content;
    [SerializeField] private Group m_Group1;
    [SerializeField] private Group m_Group2;
    [SerializeField] private Group m_Group3;
    [SerializeField] private CountdownLabel m_Countdown;
    [SerializeField] private dfButton m_CheckBtn;

    public static System.Func<bool> Initial(GroupLeaderboardData data, dfControl parent)
    {
        if (Instance == null)
        {
            parent.AddPrefab((GameObject)Resources.Load(PREFAB));
        }

        // Matching the parent's size and placing the panel at the origin makes the popup cover the
        // whole parent area.
        Instance.m_Control.Size = Instance.m_Control.Parent.Size;
        Instance.m_Control.RelativePosition = Vector3.zero;
        Instance.m_Control.IsVisible = true;
        Instance.m_Control.BringToFront();
        Instance.Refresh(data);
        PopManager2.Register(Instance.m_Control, Instance);
        return Instance.Close;
    }

    private void Refresh(GroupLeaderboardData data)
    {
        m_LeaderboardName.Text = dfGuiTools.GetLang(data.GetNameKey());
        m_Content.Text = string.Format(dfGuiTools.GetLang("inf124"),
            Client.Instance.SessionInfo.Nickname, data.GetLeague(dfGuiTools.GetLang));

        m_Countdown.Countdown(data.FinishTime, null);

        var groupDt = data.GetGroupData();
        if (groupDt != null)
        {
            // Each group gets its own condition plus its index, 1 to 3.
            m_Group1.SetConditionReward(groupDt, groupDt.Condition1, data.League, 1);
            m_Group2.SetConditionReward(groupDt, groupDt.Condition2, data.League, 2);
            m_Group3.SetConditionReward(groupDt, groupDt.Condition3, data.League, 3);
        }
    }

    private void Start()
    {
        m_CheckBtn.Click += CheckBtn_Click;
    }

    private void CheckBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Close();
        Lobby2.Instance.SysMenu2.SetCloseCallback(Ixvirex.Tank.UI.Leaderboard.Leaderboard.Initial(
            Lobby2.Instance.Panels.UserInteractivePanel));
    }

    public bool OnBackClick()
    {
        return Close();
    }

    private bool Close()
    {
        if (ItemDetail.Instance != null && ItemDetail.Instance.ThisPanel.IsVisible)
        {
            // While the item detail panel is visible, this popup stays open, and the result is the
            // negation of that panel's Close result.
            return !ItemDetail.Instance.Close();
        }

        Instance.m_Control.IsVisible = false;
        PopManager2.Remove(this);
        return true;
    }

}
