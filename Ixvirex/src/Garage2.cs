/*
 * Shows the garage: a scrolling list of tank buttons built from LobbyData.AllTankInfo, plus a
 * detail panel for the selected tank with its repair button, skins and assign button. Open shows
 * the tweens and then either asks the server for owned-tank info or builds the buttons at once
 * from cached data. Server replies arrive through Client events, which are subscribed in Start and
 * removed in OnDestroy. GenerateButtons fills each button through FillFunction and then calls the
 * click handler of the most recently used tank's button. SelectedFunction, the selection callback
 * given to SetButtons, passes the chosen tank to ShowTank. mTankInfo holds the displayed tank, and
 * repair requests and later refreshes act on it.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Networking;


public class Garage2 : ScrollButtonManager<TankButton>, IBackClickHandler
{
    public TankInfoUI TankInfoUI;
    public dfButton RepairBtn;
    public dfLabel RepairCostLabel;

    public SkinManager SkinManager;

    public TankAssignButton AssignButton;

    public List<Lobby2TweenPosition> Tweens;

    /// <summary>
    /// Tank shown in the detail panel. It is null until the first ShowTank, so every user of it
    /// checks for null first.
    /// </summary>
    ClientTankInfo mTankInfo;
    ScrollButton mSelected;


    /// <summary>
    /// Each handler added here is removed in OnDestroy, so a destroyed garage no longer receives
    /// Client events.
    /// </summary>
    void Start()
    {
        RepairBtn.Click += RepairBtn_Click;

        Client.Instance.OnTankOwnInfo += Instance_OnTankOwnInfo;
        Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
        Client.Instance.OnTankRepair += Instance_OnTankRepair;
        Client.Instance.OnSetTankDesignate += Instance_OnSetTankDesignate;
    }

    void OnDestroy()
    {
        Client.Instance.OnTankOwnInfo -= Instance_OnTankOwnInfo;
        Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
        Client.Instance.OnTankRepair -= Instance_OnTankRepair;
        Client.Instance.OnSetTankDesignate -= Instance_OnSetTankDesignate;
    }

    /// <summary>
    /// Rebuilds the list only when the request succeeded and the first tween is in its shown state.
    /// A reply that arrives while the garage is hidden does not rebuild it. Tweens must hold at
    /// least one entry.
    /// </summary>
    void Instance_OnTankOwnInfo(bool success, Dictionary<string, object> owned, object[] discounts, string errMsg)
    {
        if (success)
        {
            if (Tweens[0].CurrentStateIsShow)
            {
                GenerateButtons();
            }
        }
    }

    /// <summary>
    /// Ignores success and the tank sent in the reply, and re-renders the already displayed
    /// mTankInfo while the garage is shown.
    /// </summary>
    void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo socketTankInfo)
    {
        if (Tweens[0].CurrentStateIsShow && mTankInfo != null)
        {
            ShowTank(mTankInfo);
        }
    }

    /// <summary>
    /// After a successful repair, the repair button is hidden only if the repaired tank is the one
    /// on display. The repair icon is cleared on the matching list button if there is one. Failures
    /// change nothing here.
    /// </summary>
    void Instance_OnTankRepair(bool success, string tankId, string errMsg)
    {
        if (success)
        {
            if (mTankInfo != null && mTankInfo.Id == tankId)
            {
                RepairBtn.IsVisible = false;
            }
            var btn = Buttons.Find(b => b.Id == tankId);
            if (btn != null)
            {
                btn.RepairIcon.IsVisible = false;
            }
        }
    }

    void Instance_OnSetTankDesignate(bool success, string tankId, string errMsg)
    {
        if (success)
        {
            // Every button's in-use icon is rewritten, so only buttons whose Id equals the
            // designated tank keep it.
            Buttons.ForEach(b =>
            {
                b.IsUseIcon.IsVisible = b.Id == tankId;
            });
        }
    }

    /// <summary>
    /// Registers for back clicks and shows the panel and tweens. With isTankNeedRefresh or
    /// forceUpdate set, the list is built later by Instance_OnTankOwnInfo once the server answers.
    /// Otherwise it is built now from LobbyData.
    /// </summary>
    public void Open(bool forceUpdate = false)
    {
        BackClickHandler.Register(this);

        IsVisible = true;

        Tweens.ForEach(t => t.Show(false));

        if (LobbyData.isTankNeedRefresh || forceUpdate)
        {
            NetworkManager.Instance.WriteSocket("get_tank_own_info");
        }
        else
        {
            GenerateButtons();
        }
    }

    /// <summary>
    /// Nothing is sent before a tank is shown. The tank Id goes inside a JSON-style array, and the
    /// UI changes only when Instance_OnTankRepair reports success.
    /// </summary>
    private void RepairBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();

        if (mTankInfo != null)
        {
            NetworkManager.Instance.WriteSocket(string.Format("tank_repair [\"{0}\"]", mTankInfo.Id));
        }
    }

    private void GenerateButtons()
    {
        // One button per entry of LobbyData.AllTankInfo, and FillFunction receives each index.
        SetButtons(FillFunction, SelectedFunction, LobbyData.AllTankInfo.Count);

        // FindIndex gives -1 when the recent tank is not in the list. In that case mSelected stays
        // null and no tank is shown.
        CoverFlow.selectedIndex = LobbyData.AllTankInfo.FindIndex(t => t.Id == Client.Instance.SessionInfo.RecentTankId);
        mSelected = Buttons.Find(b => b.Id == Client.Instance.SessionInfo.RecentTankId);
        if (mSelected != null)
        {
            // Calls the button's click handler with null arguments, so selection follows the same
            // path as a click.
            mSelected.Button_Click(null, null);
        }
    }

    private void FillFunction(ScrollButton btn, int index)
    {
        ClientTankInfo tankInfo = LobbyData.AllTankInfo[index];
        btn.Id = tankInfo.Id;
        btn.MainLabel.Text = dfGuiTools.GetLang(tankInfo.Id);

        CommonTools.AddIconTexture(btn.MainTexture, tankInfo.Id, Vector3.one * 130);

        // A tank is locked only when it is neither owned nor unlocked at the player's level.
        // IsUnlock's second argument is fixed at 1.
        if (!tankInfo.Owned && !tankInfo.IsUnlock(Client.Instance.SessionInfo.Level, 1))
        {
            btn.Status = ScrollButton.ButtonStatus.Lock;
        }
        else
        {
            btn.Status = ScrollButton.ButtonStatus.Normal;
        }

        btn.LockIcon.IsVisible = btn.Status == ScrollButton.ButtonStatus.Lock;
        btn.IsUseIcon.IsVisible = tankInfo.Id == Client.Instance.SessionInfo.RecentTankId;
        btn.RepairIcon.IsVisible = tankInfo.RepairFlag;
        btn.UpgradIcon.IsVisible = false;

        // The discount badge shows only for tanks that are not owned and that carry DiscountInfo.
        if (tankInfo.DiscountInfo == null || tankInfo.Owned)
        {
            btn.DiscountSprite.IsVisible = false;
            btn.DiscountLabel.IsVisible = false;
        }
        else
        {
            btn.DiscountSprite.IsVisible = true;
            btn.DiscountLabel.IsVisible = true;
            btn.DiscountLabel.Text = tankInfo.DiscountInfo.DiscountOffText;
        }

        // Every button starts unselected, and GenerateButtons applies the selection afterward.
        btn.Selected(false);
    }

    /// <summary>
    /// Only user clicks are logged and play a sound. btn.Index indexes AllTankInfo, the same index
    /// FillFunction used.
    /// </summary>
    private void SelectedFunction(ScrollButton btn, bool isUserClick)
    {
        if (isUserClick)
        {
            UIPushNumber.Log(btn.Id);
            SoundMgr.ClickSound();
        }

        mSelected = btn;
        ShowTank(LobbyData.AllTankInfo[btn.Index]);
    }

    private void ShowTank(ClientTankInfo tankInfo)
    {
        mTankInfo = tankInfo;

        TankInfoUI.ShowTank(mTankInfo, TankInfoUI.Mode.Garage, false);

        RepairBtn.IsVisible = mTankInfo.RepairFlag;
        RepairCostLabel.Text = mTankInfo.RepairCost.ToString();

        SkinManager.Refresh(mTankInfo);

        // The assign button is told the tank is in use when its Id equals the session's recent
        // tank.
        AssignButton.Refresh(mTankInfo, mTankInfo.Id == Client.Instance.SessionInfo.RecentTankId);
    }

    /// <summary>
    /// Returns false, leaving the back click unhandled, while a dfCreateProfileUI instance exists.
    /// Otherwise it runs the lobby's back button and reports the click handled.
    /// </summary>
    public bool OnBackClick()
    {
        if (MonoSingleton<dfCreateProfileUI>.Instance != null)
        {
            return false;
        }
        MonoSingleton<Lobby2>.Instance.BackBtn_Click(null, null);
        return true;
    }
}
