/*
 * Queues lobby pop-up windows and shows them one at a time under m_Camera. Requests come from
 * Awake's check of pending Client rewards and from the Client events registered in Awake. Each
 * request goes through vAddPopMsg, which enqueues it and at once tries vRunPopMsg. That method
 * does nothing while mIsRunPop is set; otherwise it dequeues one entry, routes the escape key to
 * ClosePopUI and opens the matching window. vClosePopMsg destroys the window, clears the flag and
 * runs the next entry, so a window must call ClosePopUI when it closes or the queue stops
 * advancing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PopManager : MonoSingleton<PopManager> {//跳窗口的管理者
	
	public enum PopMsg {DailyBonus,GameState,RookieReward,LevelUpReward,InviteReward,NewVersion,LobbyAnnounce,Mission,Rating,Repair,AD_Reward }; 
	public UICamera m_Camera;
	public GameObject m_MyGameStatUI;

	private GameObject CurrentWindow;
	/// <summary>
	/// First-in, first-out list of pending pop-ups; duplicates are allowed and each one is shown
	/// separately.
	/// </summary>
	private Queue<PopMsg> mPop=new Queue<PopMsg>();
	/// <summary>
	/// True from dequeuing a pop-up until vClosePopMsg runs, which keeps a second window from
	/// opening.
	/// </summary>
	private bool mIsRunPop = false;
	private List<RewardVO> mMissionReward;

	/// <summary>
	/// The static entry points do nothing when no manager instance exists, so callers need not
	/// check for one.
	/// </summary>
	public static void ClosePopUI()
	{
		if(MonoSingleton<PopManager>.Instance == null)
		{
			return;
		}

		MonoSingleton<PopManager>.Instance.vClosePopMsg();
	}

	public static void AddPopUI(PopMsg type)
	{
		if(MonoSingleton<PopManager>.Instance == null)
		{
			return;
		}

		MonoSingleton<PopManager>.Instance.vAddPopMsg(type);
	}
	
	protected override void Awake()
	{
		base.Awake();
		vRegisterListen();
	    vInit();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		vRemoveListen();
	}

	void vInit()
	{
		// The order of these checks sets the queue order: stats first, then daily, rookie,
		// level-up, invite and ad rewards, and the rating prompt last.
		if (Client.Instance.ShowMyGameStat == true)
		{
			vAddPopMsg(PopMsg.GameState);
		}

		if(Client.Instance.LoginReward!=null)
		{
			vAddPopMsg( PopMsg.DailyBonus);
		}
		if(Client.Instance.RookieReward != null)
		{
			vAddPopMsg(PopMsg.RookieReward);
		}
		if(Client.Instance.LevelUpReward != null)
		{
			vAddPopMsg(PopMsg.LevelUpReward);
		}
		if (Client.Instance.InviteReward != null)
		{
			vAddPopMsg(PopMsg.InviteReward);
		}
		if(Client.Instance.AD_Reward != null)
		{
			vAddPopMsg(PopMsg.AD_Reward);
		}

		// IsVictory is cleared so each win is weighed only once. The rating prompt is queued only
		// when the rule allows it and the player level is above 3; otherwise the rule's
		// IgronOrNext is called.
		if(MainGame.IsVictory)
		{
			MainGame.IsVictory = false;

			Ixvirex.RatingRule.RatingRule rule = new Ixvirex.RatingRule.RatingRule();
			if(rule.IsShow && Client.Instance.SessionInfo.Level > 3)
			{
				vAddPopMsg(PopMsg.Rating);
			}
			else
			{
				rule.IgronOrNext();
			}
		}
	}

	void vRegisterListen()
	{
		Client.Instance.OnInviteReceive += vAddPop_InviteReward;
		Client.Instance.OnLoginReward += vAddPop_Daily;
		Client.Instance.OnUpdateNewVersionInfo += vAddPop_NewVersion;
		Client.Instance.OnLobbyAnnounce += vAddPop_LobbyAnnounce;
		Client.Instance.OnEveryDayMissionAcceptReward+=vAddPop_Mission;
		Client.Instance.OnShowAD_Rewards+=vAddPop_AD_Reward;
	}

	void vRemoveListen()
	{
		Client.Instance.OnInviteReceive -= vAddPop_InviteReward;
		Client.Instance.OnLoginReward -= vAddPop_Daily;
		Client.Instance.OnUpdateNewVersionInfo -= vAddPop_NewVersion;
		Client.Instance.OnLobbyAnnounce -= vAddPop_LobbyAnnounce;
		Client.Instance.OnEveryDayMissionAcceptReward-= vAddPop_Mission;
		Client.Instance.OnShowAD_Rewards-=vAddPop_AD_Reward;
	}

	void vAddPop_Daily()
	{
		vAddPopMsg(PopMsg.DailyBonus);
	}

	void vAddPop_NewVersion()
	{
		vAddPopMsg(PopMsg.NewVersion);
	}

    void vAddPop_LobbyAnnounce()
	{
        AnnounceVO announceVO = Client.Instance.LobbyAnnounce;
        if (announceVO != null && announceVO.ForceShow)
		{
			vAddPopMsg(PopMsg.LobbyAnnounce);
		}
	}

	/// <summary>
	/// Only result 1 queues the mission reward window.
	/// </summary>
	void vAddPop_Mission(int result)
	{
		if(result == 1)
		{
			vAddPopMsg(PopMsg.Mission);
		}
	}

	void vAddPop_AD_Reward()
	{
		vAddPopMsg(PopMsg.AD_Reward);
	}

	void vAddPop_InviteReward(int result, params string[] messages)
	{
		switch (result)
		{
			// Result 0 shows a message whose body is the localized first entry of messages, and
			// result 1 queues the invite window only if an invite reward is pending; other results
			// are ignored.
			case 0:
				MessageUI.Show(Localization2.instance.Get("dlg00991"), Localization2.instance.Get(messages[0]), Localization2.instance.Get("dlg0259"));
				break;
			case 1:
				if (Client.Instance.InviteReward != null)
				{
					vAddPopMsg(PopMsg.InviteReward);
				}
				break;
			default:
				break;
		}
	}

	void vRunPopMsg()
	{
		if(mIsRunPop == true)return;

		if (mPop.Count > 0)
		{
			mIsRunPop = true;
	        // While a pop-up is open, escape closes it through ClosePopUI.
	        LobbyRoot.OnEscapeClick = ClosePopUI;
			switch(mPop.Dequeue()){
				case PopMsg.DailyBonus:
				CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/DailyBonusAll") as GameObject, m_Camera);
				break;
				
				case PopMsg.GameState:
				// Unlike the other cases, the instantiated copy is not stored in CurrentWindow, so
				// vClosePopMsg does not destroy it.
				AddToCamera(m_MyGameStatUI, m_Camera);
				break;

			case PopMsg.RookieReward:
				CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/RewardUI") as GameObject, m_Camera);
				// Instantiate runs the new window's Awake, so RewardUI.Instance is expected to
				// point at this window by the time SetType is called.
				RewardUI.Instance.SetType(PopMsg.RookieReward);
				break;

			case PopMsg.LevelUpReward:
				CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/RewardLevelUp") as GameObject, m_Camera);
				RewardLevelUp.Instance.Refresh(Client.Instance.LevelUpReward);
				break;

			case PopMsg.InviteReward:
				CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/RewardUI") as GameObject, m_Camera);
				RewardUI.Instance.SetType(PopMsg.InviteReward);
				break;

			case PopMsg.NewVersion:

				// No window object is created here; the MessageUI handlers registered in
				// vShowUpdateVersion close the entry.
				vShowUpdateVersion();
				break;

			case PopMsg.LobbyAnnounce:
                CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/AnnounceUI") as GameObject, m_Camera);
		        CurrentWindow.GetComponentInChildren<AnnounceUI>().Refresh(Client.Instance.LobbyAnnounce);
				break;

			case PopMsg.Mission:
				CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/RewardUI") as GameObject, m_Camera);
				RewardUI.Instance.SetType(PopMsg.Mission);
				break;

			case PopMsg.Rating:
				CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/RatingUI") as GameObject, m_Camera);
				break;

			case PopMsg.Repair:
				CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/RepairAlertUI") as GameObject, m_Camera);
				break;
				
			case PopMsg.AD_Reward:
				CurrentWindow = AddToCamera(Resources.Load("Prefab/Lobby/PopMsg/AD_RewardUI") as GameObject, m_Camera);
				break;
				
			// Reached only by a value outside the enum; it closes at once, which also moves on to
			// the next entry.
			default:
				vClosePopMsg();
				break;
			}
		}
	}

	void vAddPopMsg(PopMsg type)
	{
		mPop.Enqueue(type);
		vRunPopMsg();
	}

	void vShowUpdateVersion()
	{
		string content = Localization2.instance.Get("dlg0043");
		string okayText =Localization2.instance.Get("dlg0045");
		string cancelText = Localization2.instance.Get("dlg0042");
		string skipText = Localization2.instance.Get("dlg0002");
		string url = "https://play.google.com/store/apps/details?id=com.ixvirex.tank.android";
		MessageUI.Show(content, okayText, cancelText, skipText);
		// Only Yes and No get handlers here. Both close the entry, and Yes first opens the store
		// page.
		MessageUI.Instance.YesClickEvent += () =>{ 
			Application.OpenURL(url);
			vClosePopMsg();
		};
		MessageUI.Instance.NoClickEvent += () =>{
			vClosePopMsg();
		};
	}

	GameObject AddToCamera(GameObject prefab, UICamera cam)
	{
		// Instantiates the prefab, parents it under the camera, resets its local position and
		// scale, and points every child UIAnchor at this camera.
		GameObject go = Instantiate(prefab) as GameObject;
		NGUITools.SetActive(go, true);
		
		Transform t = go.transform;
		t.parent = cam.transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		
		UIAnchor[] uianchor = go.GetComponentsInChildren<UIAnchor>();
		foreach(UIAnchor anc in uianchor)
		{
			anc.uiCamera = cam.camera;
		}
		
		return go;
	}

	void vClosePopMsg()
	{
		// Unity's null comparison treats a destroyed object as null, so a window that destroyed
		// itself first, as RatingUI does, is skipped here.
		if(CurrentWindow!=null)
		{
		    Destroy(CurrentWindow);
			CurrentWindow=null;
		}
        LobbyRoot.OnEscapeClick = null;
        mIsRunPop = false;
        // Running the queue again shows the next pending pop-up, if any.
        vRunPopMsg();
    }
}
