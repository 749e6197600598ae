/*
 * Shows one driver in a popup with four page types: View, Normal, GetExp and NewDriver. The static
 * entry points create the prefab when there is no instance, set the instance's fields and then
 * call ShowDetail. ShowDetail hides every subpanel, keeps the previous driver in mViewDriver and
 * shows the subpanel for the type. Close takes one back step at a time, in this order: skip a
 * running EXP page, move a popup-parented root back, run the one-shot mCallBack, restore a gallery
 * view, then call the close function of an Upgrade or Combine page opened from here. Lock and sell
 * go out as socket commands, and Client events apply the replies to the panel and LobbyData.
 */
using Ixvirex.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Tank.UI;
using Ixvirex.Tank.UI.Driver;
using Ixvirex.Tank.UI.Driver.Filter;
using UnityEngine;

namespace Ixvirex.Tank.UI.Driver
{
	using Driver = global::Driver;

	/// <summary>
	/// 戰車長詳細介面
	/// </summary>
	[NullCheckable]
	public class DriverDetail : MonoSingleton<DriverDetail>
	{
		public static readonly string PATH = "Prefab/Lobby/Driver/DriverDetail";

		/// <summary>
		/// 設定秀出的畫面的類型
		/// </summary>
		public enum DetailType
		{
			View,
			Normal,			//一般分析畫面
			GetExp,			//資料計算畫面
			NewDriver		//完成畫面
		}

		public enum FromPage
		{
			View,
			Combine,
			Upgrade
		}

		public dfPanel RootPanel;
		public dfPanel DetailPanel;
		public dfPanel GetEXPPanel;
		public dfPanel NewDriverPanel;

		public DriverDetailUI DetailUI;
		public DriverInfo ExpInfo;
		public DriverInfo NewDriverInfo;

		public dfButton CombineBtn;
		public dfButton UpgradeBtn;
		public dfButton DismissBtn;
		public dfButton LockBtn;

		public dfPanel ClosePanel;
		public dfSprite BackGround;
		public dfSprite NewIcon;


		/// <summary>
		/// Open_NewDriverDetail sets this false and waits on it. CloseThisPanel sets it true, which
		/// ends that coroutine.
		/// </summary>
		private bool mNewDriverShowEnd;
		/// <summary>
		/// The driver after gaining EXP. The GetExp page animates toward it, and after a combine or
		/// upgrade Close shows it in place of mThisDriver.
		/// </summary>
		private Driver mNewDriver;
		/// <summary>
		/// Close function returned by the Upgrade or Combine page opened from this panel. Close
		/// calls it and reopens the Normal page when it returns true.
		/// </summary>
		private Func<bool> mThisCallBack;
		private DetailType mPageType;
		private FromPage mFromPage;
		/// <summary>
		/// True only while OpenDetailView has forced the lobby driver control visible, so that
		/// CloseThisPanel hides that control again.
		/// </summary>
		private bool mIsNoFormDriverPanel;
		private bool mNewIconVisible;
		private Driver mThisDriver;
		/// <summary>
		/// The driver shown before the last ShowDetail call. Closing the gallery view restores
		/// mThisDriver from it.
		/// </summary>
		private Driver mViewDriver;
		/// <summary>
		/// One-shot UI callback that receives a serial id. It is cleared right after being called.
		/// </summary>
		private event Action<string> mCallBack;
		#region View

		public DetailType PageType
		{
			get { return mPageType; }
		}

		public bool ThisPanelIsOpen
		{
			get { return RootPanel.IsVisible; }
		}

		////invoker
		public static Func<bool> OpenDetailView(Driver driver, Action<string> callBack)
		{
			if (MonoSingleton<DriverDetail>.Instance == null)
				CreatePage(null);

			//讓詳細視窗控制訊息
			if (!MonoSingleton<Lobby2>.Instance.Driver.Control.IsVisible)
			{
				// Makes the lobby driver control visible so it can host this panel, and records
				// that this method did it.
				MonoSingleton<DriverDetail>.Instance.mIsNoFormDriverPanel = true;
				MonoSingleton<Lobby2>.Instance.Driver.Control.IsVisible = true;
			}

			MonoSingleton<DriverDetail>.Instance.mFromPage = FromPage.View;
			MonoSingleton<DriverDetail>.Instance.mCallBack = callBack;
			MonoSingleton<DriverDetail>.Instance.ShowDetail(driver, DetailType.View);

			return MonoSingleton<DriverDetail>.Instance.Close;
		}

		////invoker
		/// <summary>
		/// 打開詳細介面
		/// </summary>
		/// <param name="driver">戰車長資訊</param>
		/// <param name="type">打開後要做那一個章顯示</param>
		/// <param name="panel">要放置的 Panel</param>
		/// <returns>要做的東西</returns>
		public static Func<bool> Open(dfControl panel, Driver driver, DetailType type = DetailType.Normal)
		{
			//新建立基礎介面
			if (MonoSingleton<DriverDetail>.Instance == null)
				CreatePage(panel);

			// The instance can still be null when CreatePage had nowhere to add the prefab, and
			// then null is returned instead of a close function.
			if (MonoSingleton<DriverDetail>.Instance != null)
			{
				MonoSingleton<DriverDetail>.Instance.ShowDetail(driver, DetailType.Normal);
				return MonoSingleton<DriverDetail>.Instance.Close;
			}

			else
				return null;
		}

		/// <summary>
		/// Returns nothing. Closing comes through ClosePanel, where Close sends this driver's
		/// serial "0" to the callback.
		/// </summary>
		public static void Open_GalleryDetail(string driverID, Action<string> callBack)
		{
			if (MonoSingleton<DriverDetail>.Instance == null)
				CreatePage(null);

			MonoSingleton<DriverDetail>.Instance.mNewIconVisible = false;
			MonoSingleton<DriverDetail>.Instance.mCallBack = callBack;
			// A Driver built from the id alone, with serial "0", every number zero, in no tank and
			// unlocked, is shown on the NewDriver page.
			MonoSingleton<DriverDetail>.Instance.ShowDetail(new Driver("0", driverID, 0, 0, 0, 0, 0, 0, 0, new List<string>(), false), DetailType.NewDriver);
		}

		/// <summary>
		/// Coroutine that moves the root into the lobby popup panel, shows the new driver, then
		/// yields one frame at a time until the panel is closed. Close later moves the root back
		/// under the driver control.
		/// </summary>
		public static IEnumerator Open_NewDriverDetail(string driverID, bool isNewDriver = true)
		{
			if (MonoSingleton<DriverDetail>.Instance == null)
				CreatePage(null);

			//先回復圖層上層
			SetUIParent(MonoSingleton<DriverDetail>.Instance.RootPanel, MonoSingleton<Lobby2>.Instance.Panels.PopupPanel);

			//讓新建戰車長問題不發生
			MonoSingleton<DriverDetail>.Instance.mNewDriverShowEnd = false;
			MonoSingleton<DriverDetail>.Instance.mNewIconVisible = isNewDriver;
			MonoSingleton<DriverDetail>.Instance.ShowDetail(new Driver("0", driverID, 0, 0, 0, 0, 0, 0, 0, new List<string>(), false), DetailType.NewDriver);

			while (!MonoSingleton<DriverDetail>.Instance.mNewDriverShowEnd)
			{
				yield return null;
			}
		}

		////invoker
		public static void Open_GetExpWindosw(Driver oldDriver, Driver newDriver, Action<string> callBack, FromPage fromPage, float expBonus = 1)
		{
			if (MonoSingleton<DriverDetail>.Instance == null)
				CreatePage(null);

			MonoSingleton<DriverDetail>.Instance.ExpInfo.LevelUIInfo.ExpBonus = expBonus;
			MonoSingleton<DriverDetail>.Instance.mFromPage = fromPage;
			// Must be set before ShowDetail, because the GetExp page passes it to UpgradeDriver.
			MonoSingleton<DriverDetail>.Instance.mNewDriver = newDriver;		//新的戰車長必須
			MonoSingleton<DriverDetail>.Instance.ShowDetail(oldDriver, DetailType.GetExp);
			MonoSingleton<DriverDetail>.Instance.mCallBack = callBack;	//這個在呼叫 getExp的時候必須再附加
		}

		/// <summary>
		/// Given a panel, the prefab is added to it and sized to it. Otherwise it goes under the
		/// lobby driver control and is sized to that control's parent.
		/// </summary>
		private static void CreatePage(dfControl panel)
		{
			if (panel != null)
			{
				var Control = panel.AddPrefab(Resources.Load(PATH) as GameObject) as dfControl;
				Control.Size = panel.Size;
			}
			else
			{
				if (MonoSingleton<Lobby2>.Instance != null)
				{
					var Control = MonoSingleton<Lobby2>.Instance.Driver.Control.AddPrefab(Resources.Load(PATH) as GameObject) as dfControl;
					Control.Size = Control.Parent.Size;
				}
				else
					DBG.LogError("CreatePage 的 dfControl 為空值，請修改成 lobby2 或是單獨頁面的 dfControl");
			}
		}

		#endregion View

		private void Start()
		{
			UpgradeBtn.Click += UpgradeBtn_Click;
			CombineBtn.Click += Combine_Click;
			DismissBtn.Click += DismissBtn_Click;
			LockBtn.Click += LockBtn_Click;
			ClosePanel.Click += HideThisPanel_Click;
			Client.Instance.OnSellDriver += Instance_OnSellDriver;
			Client.Instance.OnLockDriver += Instance_OnLockDriver;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Client.Instance.OnSellDriver -= Instance_OnSellDriver;
			Client.Instance.OnLockDriver -= Instance_OnLockDriver;
		}

		/// <summary>
		/// Works in two steps. While the EXP animation runs, it only sets IsSkip. Once IsShowEnd is
		/// true and a callback is set, it finishes the page. If the new driver is not at
		/// IsPlusToMax, or the page came from Combine, the callback gets the new serial and the
		/// panel hides. Otherwise the Normal page opens for the new driver.
		/// </summary>
		private void SkipBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			if (ExpInfo.LevelUIInfo.IsShowEnd && mCallBack != null)
			{
				//--> 某一些行為結束
				//新戰車長又有滿級，判斷 1.從合成畫面過來
				//                       2.從裝備升級

				if (!mNewDriver.IsPlusToMax || mFromPage == FromPage.Combine)
				{
					mCallBack(mNewDriver.SerialId);
					RootPanel.Hide();
				}
				else
				{
					mThisCallBack = null;
					ShowDetail(mNewDriver, DetailType.Normal);
				}

				ExpInfo.LevelUIInfo.CloseThisPanel();
				mCallBack = null;
			}
			//skip
			else if (ExpInfo.LevelUIInfo != null)
			{
				ExpInfo.LevelUIInfo.IsSkip = true;
			}
		}

		private void HideThisPanel_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			//這個是沒辦法手動關閉的 window
			//只能透過點畫面拿到的
			if (mPageType == DetailType.GetExp)
			{
				SkipBtn_Click(null, null);
				return;
			}

			//關閉這畫面
			Close();
		}


		#region Events

		private void LockBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			// Sends 0 to unlock a locked driver and 1 to lock an unlocked one. The panel changes
			// only when Instance_OnLockDriver gets the reply.
			int lockState = mThisDriver.IsLock ? 0 : 1;
			NetworkManager.Instance.WriteSocket(string.Format("lock_open_driver [{0},{1}]", mThisDriver.SerialId, lockState));
		}

		private void UpgradeBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();
			RootPanel.IsVisible = false;
			// Hides this panel and keeps the upgrade page's close function, so that Close can
			// return here.
			mThisCallBack = ScoreUpgradeUI.Open(mThisDriver.SerialId);
		}

		private void DismissBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();
			string priceSprite = string.Empty;

			// MoneyType 3, 4 and 6 choose a sprite tag placed before the price. Any other code
			// shows the bare price. With MoneyType 3 and Price 500 the result is "[sprite
			// lobby_goldcoin]500".
			switch (DetailUI.Info.Driver.Element.MoneyType)
			{
				//金幣
				case 3: priceSprite = "[sprite lobby_goldcoin]"; break;
				//T幣
				case 4: priceSprite = "[sprite lobby_Tcoin]"; break;
				//合成幣
				case 6: priceSprite = "[sprite icon_recruit]"; break;

				default:
					break;
			}
			priceSprite += DetailUI.Info.Driver.Element.Price;
			// The confirm text key depends on whether the driver sits in a tank.
			string resultString = DetailUI.Info.Driver.IsUseInTank ? "drv065" : "drv038";
			// OnDismiss runs only when the player confirms, and it sends the sell command.
			CheckBoxUI.OpenCheckBox(string.Empty, string.Format(dfGuiTools.GetLang(resultString), dfGuiTools.GetLang(mThisDriver.Id), priceSprite), OnDismiss, null);
			CheckBoxUI.ChangeBtnText(dfGuiTools.GetLang("drv039"), dfGuiTools.GetLang("btn002"));
		}

		private void Combine_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();
			RootPanel.IsVisible = false;
			MonoSingleton<DriverFilterBtn>.Instance.FilterBtnShow(true);
			mThisCallBack = DriverCombine.Open(mThisDriver, DriverCombine.FromPage.Detail);
		}

		private void Instance_OnSellDriver(bool success, List<string> serialID)
		{
			if (success)
			{
				// On success the root is always hidden, but the message appears only if the panel
				// was showing. On failure the first list entry goes to the socket error alert.
				if (RootPanel.IsVisible)
				{
					LobbyAlert.AddMessage(dfGuiTools.GetLang("drv047"));
				}
				RootPanel.IsVisible = false;
			}
			else
			{
				LobbyAlert.AddSocketError(serialID[0]);
			}
		}

		private void Instance_OnLockDriver(int returnCode, string serialId, bool isLock)
		{
			// Return code 1 means the lock change was accepted. The flag is then copied to the
			// driver in AllDrivers and to every tank's copy with the same serial.
			if (returnCode == 1)
			{
				Driver driver = LobbyData.AllDrivers.Find(d => d.SerialId == serialId);
				driver.IsLock = isLock;

				LobbyData.AllTankInfo.ForEach(t => t.Drivers.ForEach(d =>
				{
					if (d.SerialId == serialId)
						d.IsLock = isLock;
				}));

				DismissBtn.IsEnabled = !driver.IsLock;
				DismissBtn.Text = driver.IsLock ? dfGuiTools.GetLang("drv034") : dfGuiTools.GetLang("drv036");
				DetailUI.Refresh(driver);
			}
		}

		#endregion Events

		#region SocketCallBack

		private void OnDismiss()
		{
			NetworkManager.Instance.WriteSocket(string.Format("sell_driver [{0}]", mThisDriver.SerialId));
		}

		/// <summary>
		/// Returns true only when the Normal page closes with no mCallBack and no mThisCallBack
		/// left. Every other branch handles the step itself and returns false.
		/// </summary>
		public bool Close()
		{
			//假如 ExpInfo 裡面不能關閉，走關閉程序
			if (mPageType == DetailType.GetExp && GetEXPPanel.IsVisible)
			{
				SkipBtn_Click(null, null);
				return false;
			}

			//是否回復上層
			bool back = mPageType == DetailType.Normal;

			//判斷 Root.Parent 是不是 popup (新建下 isNewDriver == true)
			if (MonoSingleton<Lobby2>.Instance != null && RootPanel.Parent == MonoSingleton<Lobby2>.Instance.Panels.PopupPanel)
			{
				CloseThisPanel();

				//避免跑到 UI 的最上層 (新戰車)
				SetUIParent(RootPanel, MonoSingleton<Lobby2>.Instance.Driver.Control);
			}

			//有 UI Callback 的判斷
			if (mCallBack != null)
			{
				CloseThisPanel();
				mCallBack(mThisDriver.SerialId);
				mCallBack = null;
				return false;
			}

			//GalleryDetail
			if (mFromPage == FromPage.View && ThisPanelIsOpen && mPageType == DetailType.View)
			{
				// The view page was shown over another driver, so that driver becomes current
				// again.
				mThisDriver = mViewDriver;
				CloseThisPanel();
				return false;
			}

			//非上面三種關閉畫面
			CloseThisPanel();

			//Alert Event，判斷 Tank.x 和 DriverCombine 的切換，Tank.x 無法下定義下定義 DriverCombine 會拿不到 Instance
			//Detail System
			if (mThisCallBack != null)
			{
				bool callOpenFunc = false;

				// An exception from the nested close function is ignored and counts as false.
				try { callOpenFunc = mThisCallBack(); }
				catch (Exception) { }

				// True means the nested page has fully closed. The panel then reopens on the
				// Normal page, showing mNewDriver when coming from Combine or Upgrade. False
				// leaves the nested page open.
				if (callOpenFunc)
				{
					mThisCallBack = null;
					//做完升級重新 new 一個 Event
					RootPanel.Show();

					if (mFromPage == FromPage.Combine || mFromPage == FromPage.Upgrade)
					{
						if (mNewDriver != null)
						{
							mThisDriver = mNewDriver;
						}
					}
					ShowDetail(mThisDriver, DetailType.Normal);
					mNewDriver = null;
				}

				return false;
			}

			return back;
		}

		#endregion CloseThisPanel event

		#region Util

		/// <summary>
		/// 關閉所有的 UI
		/// </summary>
		private void CloseThisPanel()
		{
			RootPanel.Hide();
			// Ends any waiting Open_NewDriverDetail coroutine.
			mNewDriverShowEnd = true;
			HideAllPanel();

			// Hides the lobby driver control again when OpenDetailView forced it visible.
			if (mIsNoFormDriverPanel)
			{
				mIsNoFormDriverPanel = false;
				MonoSingleton<Lobby2>.Instance.Driver.Control.IsVisible = false;
			}
		}

		/// <summary>
		/// 重置所有的 UI 位置
		/// </summary>
		private void HideAllPanel()
		{
			DetailPanel.Hide();
			GetEXPPanel.Hide();
			NewDriverPanel.Hide();
			ClosePanel.Hide();
			BackGround.Hide();
			NewIcon.Hide();
		}

		/// <summary>
		/// 顯示不同種類的詳細畫面
		/// </summary>
		/// <param name="driver"></param>
		/// <param name="type"></param>
		private void ShowDetail(Driver driver, DetailType type = DetailType.Normal)
		{
			HideAllPanel();
			// Resets the position, and the background is sized to cover the whole lobby root
			// panel.
			RootPanel.RelativePosition = Vector2.zero;
			BackGround.Size = MonoSingleton<Lobby2>.Instance.Panels.RootPanel.Size;

			RootPanel.Show();
			RootPanel.BringToFront();
			mPageType = type;

			//把 View 的資料先保留
			mViewDriver = mThisDriver;
			mThisDriver = driver;
			NewIcon.IsVisible = mNewIconVisible;

			switch (type)
			{
				case DetailType.Normal:
					// Buttons are disabled at their limits: Upgrade at IsPlusToMax, Dismiss when
					// locked and Combine at IsLevelToFinal.
					UpgradeBtn.IsEnabled = !driver.IsPlusToMax;
					UpgradeBtn.Text = driver.IsPlusToMax ? dfGuiTools.GetLang("drv064") : dfGuiTools.GetLang("btn033");
					DismissBtn.IsEnabled = !driver.IsLock;
					DismissBtn.Text = driver.IsLock ? dfGuiTools.GetLang("drv034") : dfGuiTools.GetLang("drv036");
					CombineBtn.IsEnabled = !driver.IsLevelToFinal;
					CombineBtn.Text = driver.IsLevelToFinal ? dfGuiTools.GetLang("drv063") : dfGuiTools.GetLang("drv035");

					DetailPanel.Show();
					DetailUI.Refresh(driver);
					break;

				case DetailType.GetExp:
					ClosePanel.Show();
					BackGround.Show();
					GetEXPPanel.Show();
					ExpInfo.Refresh(driver);

					if (ExpInfo.LevelUIInfo != null)
						ExpInfo.LevelUIInfo.UpgradeDriver(driver, mNewDriver);
					else
						Debug.LogError("沒有 LevelUIInfo ");
					break;

				case DetailType.NewDriver:
					BackGround.Show();
					ClosePanel.Show();
					NewDriverPanel.Show();
					NewDriverInfo.Refresh(driver);
					break;

				case DetailType.View:
					BackGround.Show();
					ClosePanel.Show();
					GetEXPPanel.Show();
					ExpInfo.Refresh(driver);

					if (ExpInfo.LevelUIInfo != null)
						ExpInfo.LevelUIInfo.CheckEffectIsMax(driver);
					break;

				default:
					break;
			}
			// Keeps the close area above the subpanel just shown, so its click reaches
			// HideThisPanel_Click.
			ClosePanel.BringToFront();
		}

		/// <summary>
		/// Detaches the control from its current parent before adding it to the target with ZOrder
		/// -1.
		/// </summary>
		private static void SetUIParent(dfControl control, dfControl to)
		{
			if (control.Parent != null)
			{
				control.Parent.RemoveControl(control);
			}

			control.ZOrder = -1;
			to.AddControl(control);
		}
		#endregion Util
	}
}
