/*
 * Drives a dialog that either creates a new player's name and flag or renames an existing one for
 * a server-quoted fee. Both entry points go through Initial, which adds the prefab or moves the
 * existing singleton under a new parent. Creation picks a default flag from the system language
 * and fills in a server-supplied random name. It sends new_role, and on success asks the player to
 * buy a tank through a chain of highlighted lobby buttons before offering an automatic match.
 * Renaming asks for the fee first and sends update_name_and_flag only when the player can afford
 * it. Server replies arrive through Client events that are subscribed in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Ixvirex.Networking;

public class dfCreateProfileUI : MonoSingleton<dfCreateProfileUI>, IPopBackClickHandler
{
	private const string PREFAB = "Prefab/UI/dfCreateProfileUI";

    public System.Action OnProfileCreated;
	public dfControl MainPanel;
    public dfControl NewRolePanel;
    public dfSprite SelectFlagButton;
    public dfSprite Flag;
    public dfTextboxExtension Textbox;
	public dfLabel ErrorMsg;
    public dfButton RandomNameButton;
    public dfButton NewRoleBtn;

    [AutoReference]
    public dfLabel NamingHintLabel;
    [AutoReference]
    public dfButton ChangeNameBtn;
    [AutoReference]
    public dfButton ChangeNameCancelBtn;

    //ask battle now
    public dfControl MessagePanel;
    public dfLabel MessageLabel;
    public dfButton MessageBtn;
    public dfSprite Highlight;

	public string SelectedFlag;
    private List<string> mRandomNames;
    /// <summary>
    /// True while a random_name or new_role request is waiting for a reply; both senders return
    /// early while it is set, and the matching handlers clear it.
    /// </summary>
    private bool mSocket;
    
    //ask buy tank
    private bool mAskBuyTank;

    /// <summary>
    /// Stays int.MaxValue until a fee reply arrives, which only the rename path requests;
    /// MessageBtn uses this to tell the two flows apart.
    /// </summary>
    private int mFee = int.MaxValue;
    private emMoneyType mMoneyType = emMoneyType.Gold;
    
    public static void InitialCreateRole(dfControl parent)
    {
        Initial(parent);
        MonoSingleton<dfCreateProfileUI>.Instance.CreateRole();
    }

    public static void InitialChangeNameFlag(dfControl parent)
    {
        Initial(parent);
        MonoSingleton<dfCreateProfileUI>.Instance.ChangeNameFlag();

    }
    /// <summary>
    /// Reusing the instance re-parents it instead of creating a second one. Start runs only once
    /// per instance, so sizing and event subscriptions stay as they were first set.
    /// </summary>
    private static void Initial(dfControl parent)
    {
        dfControl ui;
        if (MonoSingleton<dfCreateProfileUI>.Instance == null)
        {
          ui= parent.AddPrefab(Resources.Load<GameObject>(PREFAB));
        }
        else
        {
            ui = MonoSingleton<dfCreateProfileUI>.Instance.GetComponent<dfControl>();
            parent.AddControl(ui);
        }
        ui.IsVisible = true;
        ui.BringToFront();
   
    }

    //創建新角色
    private void CreateRole()
    {
        NamingHintLabel.Text = dfGuiTools.GetLang("rol001");
        SetDefaultFlag();
        RequestRandomName();
        Funnel.Log(Funnel.Node.new_player_begin_create_player);
        Platform.logEvent("naming_start");
    }

    //改名換旗幟
    private void ChangeNameFlag()
    {
        PopManager2.Register(MainPanel,this);
        NamingHintLabel.Text = dfGuiTools.GetLang("acc015");
        NewRoleBtn.IsVisible =false;
        ChangeNameBtn.IsVisible = false;
        ChangeNameCancelBtn.IsVisible = true;
        Textbox.Text = Client.Instance.SessionInfo.Nickname;
        FlagTools.SetFlag(Flag,Client.Instance.SessionInfo.Country);
        SelectedFlag = Flag.SpriteName;
        NetworkManager.Instance.WriteSocket("update_name_and_flag_fee");
    }


    protected override void Awake()
    {
        base.Awake();
        mRandomNames = new List<string>();
        ErrorMsg.IsVisible =false;
    }
    
	void Start()
	{
        dfControl ctrl = GetComponent<dfControl>();
        ctrl.RelativePosition = Vector2.zero;
        ctrl.Size = ctrl.Parent.Size;
        ctrl.BringToFront();

        // Each subscription is removed in OnDestroy so a destroyed dialog receives no further
        // replies.
        Client.Instance.OnRandomName += Socket_RandomNameHandler;
		Client.Instance.OnNewRole += Socket_NewRoleHandler;
        Client.Instance.OnUpdateNameAndFlagFee += Instance_OnUpdateNameAndFlagFee;
        Client.Instance.OnUpdateNameAndFlag += Instance_OnUpdateNameAndFlag;

        SelectFlagButton.Click += (c, e) =>
        {
            SoundMgr.ClickSound();
            MainPanel.IsVisible = false;
            // MainPanel stays hidden while the picker is open; NationSelected shows it again.
            NationSelector.Show(GetComponent<dfControl>(), NationSelected);
        };

		RandomNameButton.Click +=  (c,e) =>
        {
            SoundMgr.ClickSound();
			RequestRandomName();
        };
            
        NewRoleBtn.Click += (c ,e) =>
        {
            SoundMgr.ClickSound();
			// Ignores clicks while a request is outstanding, and never sends an empty name.
			if(mSocket)
			{
				return ;
			}
            if (string.IsNullOrEmpty(Textbox.Text)) return;

			mSocket = true;
            NetworkManager.Instance.WriteSocket(Socket.CombineString("new_role", Textbox.Text, SelectedFlag));
        };

        MessageBtn.Click += (c, e) =>
        {
            SoundMgr.ClickSound();
            // A fee reply means this is the rename flow, so the dialog simply closes. In the
            // creation flow the first click starts the tank tutorial chain and the later click
            // auto-joins a game.
            if (mFee != int.MaxValue)
            {
                Destroy(gameObject);
            }
            else if (mAskBuyTank)
            {
                MainPanel.IsVisible = false;
                // Waits until the garage button has stopped moving before lifting it above the
                // dialog.
                StartCoroutine(WaitForTweenComplete(MonoSingleton<Lobby2>.Instance.Menu.GarageBtn, garageBtn_Click));
            }
            else
            {
                GetComponent<dfControl>().IsVisible = false;
                // In the tutorial the dialog is only hidden, not destroyed.
                if(!MonoSingleton<Lobby2>.Instance.IsTutorial)
                {
                    Client.Instance.AutoJoinGame();
                    Funnel.Log(Funnel.Node.new_player_dialog_send_auto_join);
                    Destroy(gameObject);
                }
            }
        };

        ChangeNameBtn.Click += (c, e) =>
        {
            SoundMgr.ClickSound();
            // ChangeNameBtn is hidden until the fee handler shows it, so mFee here holds a quoted
            // fee.
            if (HasMoney(mMoneyType,mFee))
            {
                NetworkManager.Instance.WriteSocket(Socket.CombineString("update_name_and_flag", Textbox.Text, SelectedFlag));
            }
            else
                LobbyAlert.NoMoneyMessage();
        };

        ChangeNameCancelBtn.Click += (c, e) =>
        {
            SoundMgr.ClickSound();
            Destroy(gameObject);
        };
	}

    private void NationSelected(string flag)
    {
        MainPanel.IsVisible = true;

        // An empty string means the picker was closed, so the previous flag is kept.
        if (!string.IsNullOrEmpty(flag))
        {
			Flag.SpriteName = flag;
			SelectedFlag = flag;
        }
    }
    
    /// <summary>
    /// Serves names from the local cache first and asks the server only when it is empty. Example:
    /// a reply of 5 names shows the first, and the next 4 clicks need no request.
    /// </summary>
    private void RequestRandomName()
	{
		if(mSocket)
		{
			return ;
		}

		if(mRandomNames.Count > 0)
		{
			Textbox.Text = mRandomNames[0];
			mRandomNames.RemoveAt(0);
		}
		else
		{
			mSocket = true;
			NetworkManager.Instance.WriteSocket("random_name");
		}
    }


	protected override void OnDestroy()
    {
        base.OnDestroy();

        Client.Instance.OnRandomName -= Socket_RandomNameHandler;
		Client.Instance.OnNewRole -= Socket_NewRoleHandler;
        Client.Instance.OnUpdateNameAndFlagFee -= Instance_OnUpdateNameAndFlagFee;
        Client.Instance.OnUpdateNameAndFlag -= Instance_OnUpdateNameAndFlag;

        OnProfileCreated = null;
        PopManager2.Remove(this);
    }

    void SetDefaultFlag()
    {
        string nation;
        // Example: "en_US" becomes "EN_US" and then "US"; a value without an underscore is used
        // whole. The result is used only if the flag atlas has a sprite of that name, otherwise
        // FLAG_OTHERS.
        string country = Platform.getSystemLanguage().ToUpper();

        if (country.Contains("_"))
        {
            nation = country.Split('_')[1];  // country like en_US zh_TaiWan
        }
        else
        {
            nation = country;  // country like 繁體中文 (中国)
        }

        if (Flag.Atlas.Items.Exists(i => i.name == nation))
        {
            Flag.SpriteName = nation;
            SelectedFlag = nation;
            
        }
        else
        {
            Flag.SpriteName = NationInfo.FLAG_OTHERS;
            SelectedFlag = NationInfo.FLAG_OTHERS;
        }
    }
	/// <summary>
	/// Appends the server's names and shows the first one, then clears the pending flag so new
	/// requests are allowed again.
	/// </summary>
	void Socket_RandomNameHandler(string[] names)
	{
        mRandomNames.AddRange(names);
		Textbox.Text = mRandomNames[0];
        mRandomNames.RemoveAt(0);
		mSocket = false;
	}
		
	/// <summary>
	/// A failure without an error code shows nothing; in every case the pending flag is cleared.
	/// </summary>
	void Socket_NewRoleHandler(bool success,string nickName,string country,string errMsg)
	{
		if(success)
		{
            if (OnProfileCreated != null) OnProfileCreated();

            Funnel.Log(Funnel.Node.new_player_end_create_player);
            Platform.logEvent("naming_success");

            AskBuyTank(nickName);
		}
		else if(!string.IsNullOrEmpty(errMsg))
		{
			ErrorMsg.Text = dfGuiTools.GetLang(errMsg);
			ErrorMsg.IsVisible = true;
		}
		mSocket = false;
	}

    /// <summary>
    /// A fee of 0 shows the free-change texts. Otherwise the button shows a currency sprite tag
    /// plus the amount, e.g. gold 100 gives "[sprite lobby_goldcoin]100", with a warning background
    /// if the player cannot afford it.
    /// </summary>
    void Instance_OnUpdateNameAndFlagFee(int moneyType,int fee)
    {
        mFee = fee;
        mMoneyType = (emMoneyType)moneyType;
        if (fee == 0)
        {
            NamingHintLabel.Text = dfGuiTools.GetLang("acc016");
            ChangeNameBtn.GetComponentInChildren<dfLabel>().Text= dfGuiTools.GetLang("btn044");
        }
        else
        {
            string color = mMoneyType==emMoneyType.Gold?"[sprite lobby_goldcoin]":"[sprite lobby_Tcoin]";
            ChangeNameBtn.GetComponentInChildren<dfLabel>().Text = color+fee;
            if (!HasMoney(mMoneyType, mFee))
            {
                ChangeNameBtn.BackgroundSprite = "btn_warning";
            }
        }
        ChangeNameBtn.IsVisible = true;
    }

    /// <summary>
    /// On success the form is replaced by a confirmation; because mFee is set, MessageBtn then
    /// closes the dialog.
    /// </summary>
    void Instance_OnUpdateNameAndFlag(bool success, string nickName, string flag, string errMsg)
    {
        if (success)
        {
            NewRolePanel.IsVisible=false;
            MessagePanel.IsVisible = true;
            MessageLabel.Text = string.Format(dfGuiTools.GetLang("acc017"),nickName);
            MessageBtn.Text = dfGuiTools.GetLang("btn003");
        }
        else
            LobbyAlert.AddSocketError(errMsg);
    }

    public void AskBuyTank(string nickName)
    {
        NewRolePanel.IsVisible = false;
        MessagePanel.IsVisible = true;
        MessageLabel.Text = string.Format(dfGuiTools.GetLang("rol002"), nickName);
        MessageBtn.Text = dfGuiTools.GetLang("btn001");
        mAskBuyTank = true;
    }

    /// <summary>
    /// Polls once per frame until the button's position is the same on two frames in a row. The
    /// start value is offset by Vector3.one so the loop runs at least once.
    /// </summary>
    IEnumerator WaitForTweenComplete(dfButton btn, MouseEventHandler clickEnent)
    {
        Highlight.IsVisible =false;
        Vector3 pos = btn.transform.position + Vector3.one;
        while(pos!= btn.transform.position)
        {
            pos = btn.transform.position;
            yield return 0;
        }
        BringToFront(btn, clickEnent);
    }

    /// <summary>
    /// Moves the button onto this panel so it sits above the dialog. It attaches the next tutorial
    /// step as a click handler and wraps it in a highlight 25 units larger.
    /// </summary>
    void BringToFront(dfButton btn, MouseEventHandler clickEvent)
    {
        GetComponent<dfPanel>().AddControl(btn);
        btn.BringToFront();
        btn.Click += clickEvent;
        btn.AddControl(Highlight);
        Highlight.IsVisible = true;
        Highlight.Size = btn.Size + Vector2.one * 25f;
    }

    /// <summary>
    /// Each tutorial step unhooks itself, returns its button to its own parent and highlights the
    /// next one. The order is garage, then buy, then the normal button, then AskBattleNow.
    /// </summary>
    void garageBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        dfButton btn = control as dfButton;
        btn.Click -= garageBtn_Click;
        MonoSingleton<Lobby2>.Instance.Menu.Control.AddControl(btn);

        StartCoroutine(WaitForTweenComplete(MonoSingleton<Lobby2>.Instance.Garage.AssignButton.BuyBtn, buyBtn_Click));
    }


    void buyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        dfButton btn = control as dfButton;
        btn.Click -= buyBtn_Click;
        MonoSingleton<Lobby2>.Instance.Garage.AssignButton.Control.AddControl(btn);

        dfButton skinBtn = MonoSingleton<Lobby2>.Instance.Garage.AssignButton.NormalBtn;
        BringToFront(skinBtn, useBtn_Click);
    }

    void useBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        dfButton btn = control as dfButton;
        btn.Click -= useBtn_Click;
        MonoSingleton<Lobby2>.Instance.Garage.AssignButton.Control.AddControl(btn);

        AskBattleNow(Client.Instance.SessionInfo.Nickname);

        Highlight.IsVisible = false;
        MainPanel.IsVisible = true;
    }


    /// <summary>
    /// Clearing mAskBuyTank sends the next MessageBtn click to the auto-join branch.
    /// </summary>
    public void AskBattleNow(string nickName)
    {
        mAskBuyTank = false;
        GetComponent<dfControl>().IsVisible = true;
        MessageLabel.Text = string.Format(dfGuiTools.GetLang("rol003"),nickName);
        MessageBtn.BackgroundSprite = "btn_use";
        MessageBtn.Text = dfGuiTools.GetLang("btn001");
        Highlight.IsVisible = false;
        Funnel.Log(Funnel.Node.new_player_show_dialog_ask_auto_join);
    }

    /// <summary>
    /// Gold is checked against Cash and TankCoin against GMoney; any other money type counts as
    /// unaffordable.
    /// </summary>
    private bool HasMoney(emMoneyType type,int fee)
    {
        switch (type)
        {
            case emMoneyType.Gold:
                return fee <= Client.Instance.SessionInfo.Cash;
            case emMoneyType.TankCoin:
                return fee <= Client.Instance.SessionInfo.GMoney;
            default:
                return false;
        }
    }

    /// <summary>
    /// Closes the dialog except during the tutorial, and always returns false.
    /// </summary>
    public bool OnBackClick()
    {
        if(!MonoSingleton<Lobby2>.Instance.IsTutorial)
        Destroy(gameObject);
        return false;
    }
}
