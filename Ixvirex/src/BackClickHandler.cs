/*
 * Routes a back action, from the Escape key or a BackClick call, to the first thing that should
 * take it: open UIPanelManager pops, then the most recently registered IBackClickHandler, then
 * GoingHome. Handlers form a stack in mList, and the static Register and Remove do nothing while
 * no instance exists.
 */
using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;
using UnityEngine;

public class BackClickHandler : MonoSingleton<BackClickHandler>
{
	/// <summary>
	/// Stack of handlers, newest last. The last entry gets the back action first, and Register
	/// keeps entries unique.
	/// </summary>
	private List<IBackClickHandler> mList;

	private Lobby mLobbyV3;

	/// <summary>
	/// Set by BackClick so the next pass skips the Escape and tutorial checks. It is cleared before
	/// any handling.
	/// </summary>
	private bool mForceUpdate;

	protected override void Awake()
	{
		base.Awake();
		mList = new List<IBackClickHandler>();
		mLobbyV3 = MonoSingleton<Lobby>.Instance;
	}

	private void Update()
	{
		// Back handling runs only while there is no lobby or the lobby is in the old garage state.
		if (mLobbyV3 != null && !mLobbyV3.Info.InOldLobbyGarage)
		{
			return;
		}
		if (!mForceUpdate && !Input.GetKeyUp(KeyCode.Escape))
		{
			return;
		}
		if (!mForceUpdate && TeachManager.Guideing)
		{
			return;
		}
		mForceUpdate = false;
		if (UIPanelManager.HasPopItem)
		{
			UIPanelManager.UnLock();
			// With several pops only the last one closes, and a single pop goes through
			// RemovePops.
			if (UIPanelManager.PopItemNum > 1)
			{
				UIPanelManager.CloseLast();
			}
			else
			{
				UIPanelManager.RemovePops();
			}
			UIPanelManager.Lock();
			return;
		}
		Debug.Log("BackClickHandler count: " + mList.Count);
		if (mList.Count > 0)
		{
			IBackClickHandler iBackClickHandler = mList[mList.Count - 1];
			bool flag = false;
			try
			{
				Debug.Log("BackClickHandler top: " + iBackClickHandler.GetType());
				flag = iBackClickHandler.OnBackClick();
			}
			finally
			{
				// A handler that returns true is popped off the stack. If OnBackClick throws, flag
				// stays false and the handler stays registered.
				if (flag)
				{
					Remove(iBackClickHandler);
				}
			}
			if (TeachManager.Guideing)
			{
				TeachManager.StepEndGoNext(CompleteCode.RETURN_BTN);
			}
		}
		else if (mLobbyV3 != null)
		{
			GoingHome();
		}
	}

	/// <summary>
	/// Returns the lobby to its home view and shows the side bar. SingleModeUI opens only if no
	/// pops remain after CloseLast.
	/// </summary>
	public static void GoingHome()
	{
		Lobby instance = MonoSingleton<Lobby>.Instance;
		instance.Info.InOldLobbyGarage = false;
		instance.MainMenu.UpgradeNotification();
		UIPanelManager.UnLock();
		instance.MainMenu.RestoreCamera();
		instance.Info.ShowHomeBtn(false);
		instance.SideBar.Show(true);
		TeachManager.StepEndGoNext(CompleteCode.RETURN_BTN);
		UIPanelManager.UnLock();
		UIPanelManager.CloseLast();
		MonoSingleton<Lobby2>.Instance.TankInfoUI.HideTank();
		MonoSingleton<Lobby2>.Instance.Tweens.ForEach(delegate(Lobby2TweenPosition t)
		{
			t.Hide(false);
		});
		if (UIPanelManager.PopItemsIsEmpty)
		{
			SingleModeUI.Open();
		}
		MonoSingleton<LobbySceneAnimator>.Instance.RootScene();
		CameraMgr.SetNull();
		if (!TeachManager.Guideing)
		{
			MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI();
		}
	}

	public void BackClick()
	{
		// Update reads and clears this flag, so the click works without Escape and during a
		// tutorial.
		mForceUpdate = true;
		Update();
	}

	public static void Register(IBackClickHandler handler)
	{
		if (!(MonoSingleton<BackClickHandler>.Instance == null) && !MonoSingleton<BackClickHandler>.Instance.mList.Contains(handler))
		{
			MonoSingleton<BackClickHandler>.Instance.mList.Add(handler);
		}
	}

	public static void Remove(IBackClickHandler handler)
	{
		if (!(MonoSingleton<BackClickHandler>.Instance == null))
		{
			MonoSingleton<BackClickHandler>.Instance.mList.Remove(handler);
		}
	}
}
