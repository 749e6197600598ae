/*
 * Keeps a lobby currency readout in sync with the client session and runs a dropdown that reveals
 * extra stats. Start subscribes to the client's session, money and magnet events, and each one
 * ends in Instance_OnUpdateMoney, which rereads SessionInfo and rewrites every label; OnDestroy
 * removes the same handlers. The toggle button, the magnet shortcut and loss of focus all go
 * through ShowMoneyInfo, which plays the animator and arrow tween and advances tutorial steps. A
 * coroutine refills the magnet recovery bar once a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace Ixvirex.Tank.UI.V3
{
	[NullCheckable]
	public class InfoMoneyDropdown : MonoBehaviour
	{
		[SerializeField]
		private Animator MoneyInfoAnimator;
		/// <summary>
		/// Gold and TankCoin are null-checked before each write, so either may be left unassigned.
		/// </summary>
		[SerializeField, SkipNullCheck]
		private Text Gold;
		[SerializeField, SkipNullCheck]
		private Text TankCoin;
		[SerializeField]
		private Text Magnet;
		[SerializeField]
		private Text Fuel;
		[SerializeField]
		private Text Recruitment;
		[SerializeField]
		private Text DriverScore;
		[SerializeField]
		private Image MagnetBar;
		[SerializeField]
		private Image FuelBar;
		[SerializeField]
		private Button MoneyInfoBtn;
		[SerializeField]
		private Button MagnetPlusBtn;
		[SerializeField]
		private Button FuelPlusBtn;
		[SerializeField]
		private LostFocusExtension LostFocusEx;
		[SerializeField]
		private Lobby2TweenRotation MoneyInfoArrowTween;

		/// <summary>
		/// Whether the dropdown is open; the toggle button flips it, and the magnet button and
		/// focus loss force it false.
		/// </summary>
		private bool mMoneyInfoOpen;

		private int mStartHash;
		private int mEndHash;

		/// <summary>
		/// Trigger hashes are computed once here, so AnimatorShow relies on Awake having already
		/// run.
		/// </summary>
		void Awake()
		{
			mStartHash = Animator.StringToHash("startTrigger");
			mEndHash = Animator.StringToHash("endTrigger");
		}

		void Start()
		{
			Client.Instance.OnSessionStatus += Instance_OnSessionStatus;
			Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
			Client.Instance.OnCurrentRob += Instance_OnCurrentRob;

			MoneyInfoBtn.onClick.AddListener(MoneyInfoBtn_Click);
			MagnetPlusBtn.onClick.AddListener(MagnetPlusBtn_Click);
			if (FuelPlusBtn != null)
			{
				FuelPlusBtn.onClick.AddListener(FuelPlusBtn_Click);
			}

			// Closes the dropdown on focus loss only if it is open, so no close animation or
			// tutorial step fires for a panel that is already closed.
			LostFocusEx.onLostFocus.AddListener(() =>
			{
				if (mMoneyInfoOpen)
				{
					mMoneyInfoOpen = false;
					ShowMoneyInfo(mMoneyInfoOpen);
				}
			});

			Instance_OnUpdateMoney();
		}

		void OnDestroy()
		{
			Client.Instance.OnSessionStatus -= Instance_OnSessionStatus;
			Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
			Client.Instance.OnCurrentRob -= Instance_OnCurrentRob;
		}

		void Instance_OnSessionStatus(int result, params string[] messages)
		{
			if (result == (int)Define.LoginResult.OK)
			{
				Instance_OnUpdateMoney();
			}
		}

		void Instance_OnUpdateMoney()
		{
			SessionInfo SessionInfo = Client.Instance.SessionInfo;

			if (Gold != null)
			{
				Gold.text = SessionInfo.Cash.ToString("N0");
			}

			if (TankCoin != null)
			{
				TankCoin.text = SessionInfo.GMoney.ToString("N0");
			}
			Magnet.text = string.Format("{0:N0}/{1:N0}", SessionInfo.Rob, SessionInfo.RobMax);
			Fuel.text = SessionInfo.Fuel.ToString("N0");
			Recruitment.text = SessionInfo.Recruitment.ToString("N0");
			DriverScore.text = SessionInfo.DriverScore.ToString("N0");
		}

		void Instance_OnCurrentRob()
		{
			Instance_OnUpdateMoney();
		}

		void MoneyInfoBtn_Click()
		{
			SoundMgr.ClickSound();
			mMoneyInfoOpen = !mMoneyInfoOpen;
			ShowMoneyInfo(mMoneyInfoOpen);
		}

		void MagnetPlusBtn_Click()
		{
			SoundMgr.ClickSound();
			mMoneyInfoOpen = false;
			ShowMoneyInfo(mMoneyInfoOpen);

			SupplementUI.OpenUI(SupplementUI.SupplementType.Magnet);
		}

		void FuelPlusBtn_Click()
		{
			SoundMgr.ClickSound();
			Debug.Log("FuelPlusBtn_Click");
		}

		IEnumerator UpdateBars()
		{
			while (true)
			{
				// Fill is the share of one recovery period elapsed since the last magnet update,
				// e.g. 30 s since RobLastUpdate with a RobRecoverTime of 120 gives 0.25; a full
				// count (Rob 5 of RobMax 5) shows an empty bar.
				MagnetBar.fillAmount = Client.Instance.SessionInfo.Rob >= Client.Instance.SessionInfo.RobMax ? 0f
					: (float)(DateTime.Now - Client.Instance.SessionInfo.RobLastUpdate).TotalSeconds / Client.Instance.SessionInfo.RobRecoverTime;
				yield return new WaitForSeconds(1f);
			}
		}

		void OnEnable()
		{
			StartCoroutine(UpdateBars());
		}

		public void ShowMoneyInfo(bool show)
		{
			AnimatorShow(MoneyInfoAnimator, show);

			if (show)
			{
				MoneyInfoArrowTween.Show(false);

				if (TeachManager.Guideing)
				{
					TeachManager.StepEndGoNext(701);
				}
			}
			else
			{
				MoneyInfoArrowTween.Hide(false);

				if (TeachManager.Guideing)
				{
					TeachManager.StepEndGoNext(702);
				}
			}

			TeachManager.StepEndGoNext(801);
		}

		void AnimatorShow(Animator animator, bool show)
		{
			// Both triggers are cleared first so that a trigger left pending by an earlier call
			// cannot fire after the one set now.
			animator.ResetTrigger(mStartHash);
			animator.ResetTrigger(mEndHash);

			if (show)
			{
				animator.SetTrigger(mStartHash);
			}
			else
			{
				animator.SetTrigger(mEndHash);
			}
		}
	}
}
