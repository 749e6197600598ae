/*
 * One row of the battle result list, filled from a BattleData. Refresh writes rank, flag, badge,
 * name, score, kills, deaths, colours and highlight. After the game ends it also sets up an invite
 * button from Client.Instance.TeamGameStat and the shared MainGame.InviteFriends list. The row
 * keeps the last data so the invite click can find its account.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex;
using Ixvirex.Tank.UI.V3;

public class U_Result_PlayerInfo : MonoBehaviour {
    public Image HighLight;

    [AutoReference]
    public Image RankIcon;
    [AutoReference]
    public Text RankText;
    [AutoReference]
    public Image Flag;
    [AutoReference]
    public Image Level;

    [AutoReference]
    public Text NickNameText;
    [AutoReference]
    public Image BestScore;

    [AutoReference]
    public Text ScoreText;
    [AutoReference]
    public Text KillsText;
    [AutoReference]
    public Text DeathsText;

    public RectTransform InviteFriendPanel;
    public Button InviteBtn;
    public Image FriendIcon;
  

    /// <summary>
    /// Set by Refresh; InviteBtnOnClick reads its Account.
    /// </summary>
    private BattleData mBattleData;

    void Awake() {

        InviteBtn.onClick.AddListener(InviteBtnOnClick);
        BestScore.SetActive(false);
    }

    public void Refresh(BattleData battleData) {

        mBattleData = battleData;
        // The best-score mark resets here and reappears only when this data invokes Callback,
        // which now points at this row's ShowBestScore.
        BestScore.SetActive(false);
        battleData.Callback = ShowBestScore;

        //Flag
        SetRankDisplay(battleData);
        UGUISpriteTool.ChangerSprite(Flag, battleData.Flag);
		UGUISpriteTool.ChangerSprite (Level, battleData.Badge);

        //NickName
        NickNameText.text = string.Format("{0}{1}",battleData.LegionName, battleData.Nickname);
        // Score is hidden in LootGame mode, though its text is still filled.
        ScoreText.enabled = Client.Instance.InGameMode != GameMode.LootGame;

        //Score/Kill/Death
        ScoreText.text = Utility.ConvertToString(battleData.Score);
        KillsText.text = Utility.ConvertToString(battleData.Kills);
        DeathsText.text = Utility.ConvertToString(battleData.Deaths);

        //Color
        NickNameText.color = battleData.TextColor;
        ScoreText.color = battleData.TextColor;
        KillsText.color = battleData.TextColor;
        DeathsText.color = battleData.TextColor;

        //HideFriendlyInfo
        HighLight.enabled = battleData.IsHighLight;

        if (MainGame.GameEnded && Client.Instance.TeamGameStat != null) {
            //open inviteFriendsbtn if yourself not close
            bool isInvited = false;
            // Already invited means the string form of this account's CanInviteFriends value is in
            // MainGame.InviteFriends, which InviteBtnOnClick adds to.
            if (MainGame.InviteFriends != null && Client.Instance.TeamGameStat.CanInviteFriends.ContainsKey(mBattleData.Account)) {
                isInvited = MainGame.InviteFriends.Contains(Client.Instance.TeamGameStat.CanInviteFriends[mBattleData.Account].ToString());
            }

            InviteFriendPanel.SetActive(MainGame.GameEnded && Client.Instance.TeamGameStat.InviteEnable);
            // Button and icon are on only for accounts in CanInviteFriends that are not yet
            // invited.
            FriendIcon.enabled = InviteBtn.interactable = MainGame.GameEnded && Client.Instance.TeamGameStat.InviteEnable && Client.Instance.TeamGameStat.CanInviteFriends.ContainsKey(battleData.Account) && !isInvited;

        } else if (MainGame.GameEnded && Client.Instance.TeamGameStat == null) {
            Debug.LogError("Client.Instance.TeamGameStat is Null!!!");

        }
    }

    void ShowBestScore() {
        BestScore.SetActive(true);
    }


    private void InviteBtnOnClick() {

        SoundMgr.ClickSound();

        // An empty CantInviteMsg allows the invite; Refresh enables the button only for accounts
        // in CanInviteFriends, so the lookup below finds its key.
        if (string.IsNullOrEmpty(Client.Instance.TeamGameStat.CantInviteMsg)) {
            MainGame.InviteFriends.Add(Client.Instance.TeamGameStat.CanInviteFriends[mBattleData.Account].ToString());
            LobbyAlertUI.AddMessage(Localization2.GetLang("F10026"));
            FriendIcon.enabled = false;
            InviteBtn.interactable = false;

        } else {
            LobbyAlertUI.AddSocketError(Client.Instance.TeamGameStat.CantInviteMsg);
        }
    }

    void SetRankDisplay(BattleData mBattleData) {
        // Melee may show rank icons; other modes always show the plain number.
        if (MainGame.InGameMode == GameMode.Melee) {
            RankFormatPvN(mBattleData);

        } else {
            RankFormatNormal(mBattleData);
        }
    }

    void RankFormatNormal(BattleData mBattleData) {
        RankIcon.enabled = false;
        RankText.enabled = true;
        RankText.text = Utility.ConvertToString(mBattleData.Rank);
    }

    void RankFormatPvN(BattleData mBattleData) {

        // Ranks up to 3 load a sprite named by appending the rank, e.g. rank 2 gives
        // LootGame-icon_rank_02; rank 5 hides the icon and the check below shows the text 5.
        if (mBattleData.Rank <= 3) {
            RankIcon.enabled = true;
            RankText.enabled = false;
            UGUISpriteTool.ChangerSprite(RankIcon, "LootGame-icon_rank_0" + mBattleData.Rank);
            RankIcon.SetNativeSize();
        } else {
            RankIcon.enabled = false;
        }

        if (!RankIcon.enabled) {
            RankText.enabled = true;
            RankText.text = Utility.ConvertToString(mBattleData.Rank);
        }
    }
}
