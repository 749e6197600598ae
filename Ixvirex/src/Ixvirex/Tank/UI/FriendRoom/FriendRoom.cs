/*
 * Runs the lobby's friend-room entry screen: mode buttons ask the server to open a room for a game
 * mode, the join button toggles a number pad, and a chat button toggles friend chat. Open shows
 * the container and fades the mode buttons in one after another. A successful open reply hides the
 * mode buttons; a successful join reply shows the container with buttons and pad hidden.
 * FriendRoomInfo parses a room dictionary from the server into owner, id, mode and members. The
 * two serializable classes only group inspector references for invite panels.
 */
namespace Ixvirex.Tank.UI.FriendRoom
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using Ixvirex.Networking;

  [NullCheckable]
  public class FriendRoom : MonoSingleton<FriendRoom>, IBackClickHandler
  {
    #region Inspector

    public dfControl Container;

    public dfButton CloseBtn;

    public dfControl BtnContainer;

    public dfButton LegionBattleBtn;

    public dfButton TwoVsTwoBtn;

    public dfButton FiveVsFiveBtn;

    public dfButton JoinBtn;

    public List<dfTweenVector3> BtnTweens;

    public dfButton ChatBtn;

    public NumberPad NumberPad;

    public FriendRoomMatch FriendRoomMatch;

    #endregion

    /// <summary>
    /// 開啟狀態or配對房狀態
    /// </summary>
    public bool IsActive { get { return this.Container.IsVisible || this.FriendRoomMatch.Control.IsVisible; } }

    // Use this for initialization
    void Start()
    {
      Client.Instance.OnFriendRoomOpen += this.Instance_OnFriendRoomOpen;
      Client.Instance.OnFriendRoomJoin += this.Instance_OnFriendRoomJoin;

      this.ChatBtn.Click += (sender, args) =>
      {
        // The button toggles on the chat tween's current state.
        if (MonoSingleton<ChatManager>.Instance.ChatTween.CurrentStateIsShow)
        {
          MonoSingleton<ChatManager>.Instance.Close();
        }
        else
        {
          // 第一頁 false
          ChatManager.Open(ContainmentTips.Friend, false);
        }
      };

      this.CloseBtn.Click += this.CloseBtn_Click;
      this.LegionBattleBtn.Click += this.LegionBattleBtn_Click;
      this.TwoVsTwoBtn.Click += this.TwoVsTwoBtn_Click;
      this.FiveVsFiveBtn.Click += this.FiveVsFiveBtn_Click;

      this.JoinBtn.Click += this.JoinBtn_Click;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      Client.Instance.OnFriendRoomOpen -= this.Instance_OnFriendRoomOpen;
      Client.Instance.OnFriendRoomJoin -= this.Instance_OnFriendRoomJoin;
    }

    void Instance_OnFriendRoomOpen(int returnCode, FriendRoomInfo agr1, string arg2)
    {
      // Only a successful open hides the mode buttons; other return codes change nothing here.
      if (returnCode == (int)ReturnCode.Success)
      {
        this.BtnContainer.IsVisible = false;
      }
    }

    void Instance_OnFriendRoomJoin(int returnCode, string roomId, string errMsg)
    {
      if (returnCode == (int)ReturnCode.Success)
      {
        // Registers the back handler, since joining can show the container without Open having
        // run.
        BackClickHandler.Register(this);
        this.Container.IsVisible = true;
        this.BtnContainer.IsVisible = false;
        this.NumberPad.Tween.Hide();
      }
    }

    void CloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      this.OnBackClick();
    }

    void LegionBattleBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      SoundMgr.ClickSound();
      this.NumberPad.Tween.Hide();
      // The GvG room request is sent only when LegionID is not "0"; otherwise the player gets an
      // alert.
      if (Client.Instance.SessionInfo.LegionID != "0") //沒有軍團
      {
        // The mode goes as its integer value inside a quoted array.
        NetworkManager.Instance.WriteSocket(string.Format("friend_room_open [\"{0}\"]", (int)GameMode.GvG));
      }
      else
      {
        LobbyAlert.AddMessage(dfGuiTools.GetLang("inf138"));
      }
    }

    void TwoVsTwoBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      SoundMgr.ClickSound();
      this.NumberPad.Tween.Hide();
      NetworkManager.Instance.WriteSocket(string.Format("friend_room_open [\"{0}\"]", (int)GameMode.T2V2));
    }

    void FiveVsFiveBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      SoundMgr.ClickSound();
      this.NumberPad.Tween.Hide();
      NetworkManager.Instance.WriteSocket(string.Format("friend_room_open [\"{0}\"]", (int)GameMode.T2V2V2));
    }

    void JoinBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      SoundMgr.ClickSound();
      if (this.NumberPad.Tween.CurrentStateIsShow)
      {
        this.NumberPad.Tween.Hide();
      }
      else
      {
        this.NumberPad.Open();
      }
    }

    public void Open()
    {
      BackClickHandler.Register(this);
      this.Container.IsVisible = true;
      this.BtnContainer.IsVisible = true;
      this.FriendRoomMatch.Control.IsVisible = false;
      // Every tween is reset and its target hidden, so the coroutine can reveal the buttons from a
      // blank state.
      this.BtnTweens.ForEach(t =>
      {
        t.Reset();
        ((dfControl)t.Target.Component).IsVisible = false;
      });

      this.StopCoroutine(this.FadeInButtons());
      this.StartCoroutine(this.FadeInButtons());
    }

    IEnumerator FadeInButtons()
    {
      for (int i = 0; i < this.BtnTweens.Count; i++)
      {
        ((dfControl)this.BtnTweens[i].Target.Component).IsVisible = true;
        this.BtnTweens[i].Play();
        // Buttons start 0.1 seconds apart, so with four tweens the last starts 0.3 seconds after
        // the first.
        yield return new WaitForSeconds(0.1f);
      }
    }

    public bool OnBackClick()
    {
      // Back handling peels one layer per press: number pad first, then the invite panel or the
      // match view, and returns false in those cases.
      if (this.NumberPad.Container.IsVisible)
      {
        this.NumberPad.Tween.Hide();
        return false;
      }
      else if (this.FriendRoomMatch.Control.IsVisible)
      {
        if (this.FriendRoomMatch.Invite.Container.IsVisible)
        {
          this.FriendRoomMatch.Invite.Container.IsVisible = false;
          this.ChatBtn.IsVisible = true;
        }
        else
        {
          // With no invite panel open, back leaves the matched room.
          this.FriendRoomMatch.Leave();
        }
        return false;
      }
      else
      {
        // Only with no inner layer shown does back close the screen and return true.
        return this.Close();
      }
    }

    public bool Close()
    {
      this.Container.IsVisible = false;
      // Closing also runs the lobby's back-button handler, with null arguments.
      MonoSingleton<Lobby2>.Instance.BackBtn_Click(null, null);
      BackClickHandler.Remove(this);
      return true;
    }
  }

  public class FriendRoomInfo
  {
    public FriendRoomInfo(object obj)
    {
      // The object is read as a dictionary; missing keys fall back to empty strings and mode 0.
      var receiveData = obj as Dictionary<string, object>;
      this.Owner = Utility.GetStringValue<string, object>(receiveData, "Owner", string.Empty);
      this.RoomId = Utility.GetStringValue<string, object>(receiveData, "RoomId", string.Empty);
      this.Mode = (GameMode)Utility.GetIntValue<string, object>(receiveData, "open_room_mode", 0);

      Dictionary<string, object> memDic = Utility.GetDictionaryValue<string, object>(receiveData, "Member", null);
      this.Members = new List<FriendRoomMemberData>();
      foreach (var item in memDic)
      {
        this.Members.Add(new FriendRoomMemberData(item, this.Owner));
      }

      // Every member takes the owner's Type, so the Type property, which reads member 0, reports
      // the owner's room type; with no owner, members keep their own types.
      var ownerObj = this.Members.Find(mm => { return mm.IsRoomOwner; });
      if (ownerObj != null)
      {
        this.Members.ForEach(mm => { mm.Type = ownerObj.Type; });
      }
    }

    public string Owner { get; private set; }

    public string RoomId { get; private set; }

    public List<FriendRoomMemberData> Members { get; private set; }

    public GameMode Mode { get; private set; }

    public RoomType Type
    {
      get
      {
        if (this.Members != null && this.Members.Count > 0)
        {
          return this.Members[0].Type;
        }
        // With no members the type is 0.
        return 0;
      }
    }

    public bool HaveTwoTeams()
    {
      // Example: teams [1,1,2] give true, teams [1,1] give false, and fewer than two members give
      // false without checking.
      if (this.Members.Count < 2)
      {
        return false;
      }
      return this.Members.Exists(m => { return m.Team != this.Members[0].Team; });
    }

    public override string ToString()
    {
      // Member ids are joined with commas after the owner, room id and count.
      return string.Format("owner: {0}, roomId: {1}, count: {2}, names: {3}", this.Owner, this.RoomId, this.Members.Count, string.Join(",", this.Members.ConvertAll<string>((m) => { return m.Id; }).ToArray()));
    }
  }

  [Serializable]
  public class NormalInvite
  {
    public dfPanel Container;
    public dfLabel RoomId;
    public dfButton LINEBtn;
    public dfButton WorldBtn;
    public dfButton LegionBtn;
    public CountdownLabel WorldCountdown;
    public CountdownLabel LegionCountdown;
  }

  [Serializable]
  public class LegionInvite
  {
    public dfPanel Container;

    public List<dfButton> NumberBtns;

    public dfButton ClearBtn;

    public dfButton InviteBtn;

    public dfLabel InviteHint;

    public dfLabel InviteLegionId;

    public dfLabel InviteError;

    public CountdownLabel LegionCountdown;
  }
}
