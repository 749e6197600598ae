/*
 * Builds the coupon popup inside the lobby's user-interactive panel and fills it from the cached
 * coupon each time it opens. Open shows the panel, registers it with PopManager2 and returns the
 * static Close. Close, whether called by the opener or by a back press, hides the panel,
 * unregisters it and blanks the labels, countdown, icon and button texts. The footer shows either
 * a single middle button or a left and right pair. Left and middle close the user-interactive
 * menu; right closes it and opens the IAP screen.
 */
using System;
using System.Collections;
using Ixvirex;
using UnityEngine;

/// <summary>
/// Coupon popup singleton, created on demand like IapUI. It reads its content from the coupon
/// the lobby Job keeps (Job.CachedCouponData) each time it opens.
/// </summary>
public class CouponUI : MonoBehaviour, IPopBackClickHandler, IPopBecameTop
{
	private const string PREFAB_PATH = "Prefab/UI/CouponUI";

	#region Inspector Variable
	[SerializeField] private dfPanel m_SelfPanel;
	[SerializeField] private dfLabel m_ContextLabel;
	[SerializeField] private dfLabel m_DescriptionLabel;
	[SerializeField] private CountdownLabel m_CountdownLabel;
	[SerializeField] private dfTextureSprite m_LargessIcon;
	[SerializeField] private dfButton m_LeftBtn;
	[SerializeField] private dfButton m_MiddleBtn;
	[SerializeField] private dfButton m_RightBtn;
	#endregion

	#region Custom Variable
	private static CouponUI mInstance = null;
	/// <summary>
	/// mInstance is set only by Awake, so when the lobby, its host panel or the prefab is missing,
	/// the getter leaves it null; Open uses it without a check and needs them present.
	/// </summary>
	public static CouponUI Instance
	{
		get{
			if(mInstance == null)
				InstanceUI();
			return mInstance;
		}
		private set{
			mInstance = value;
		}
	}
	#endregion

	#region public - function

	public static Func<bool> Open(ButtonNum buttonNum)
	{
		Instance.OpenPanel(buttonNum);
		return Close;
	}
	
	public bool OnBackClick()
	{
		return Close();
	}
	
	/// <summary>
	/// Only the panel is re-shown when the popup becomes top again; its content from the last open
	/// is still in place because ClearInfo runs only on close.
	/// </summary>
	public void OnBecameTop()
	{
		m_SelfPanel.Show();
	}
	#endregion

	#region private - function

	private static bool Close()
	{
		return Instance.ClosePanel();
	}
	
	private static void InstanceUI()
	{
		IDFControlHost dfControlHost = null;
		
		if (Lobby2.Instance != null)
		{
			dfControlHost = Lobby2.Instance.Panels.UserInteractivePanel;
		}
		
		if (dfControlHost == null)
		{
			return;
		}
		
		GameObject prefab = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			return;
		}
		
		dfControlHost.AddPrefab(prefab);
	}
	
	private void OpenPanel(ButtonNum buttonNum)
	{
		this.SetInfo(buttonNum);
		this.m_SelfPanel.Show();
		PopManager2.Register(m_SelfPanel, this);
	}
	
	private bool ClosePanel()
	{
		this.m_SelfPanel.Hide();
		PopManager2.Remove(this);
		// Clearing after hiding means the next open starts blank, and it stops the countdown so
		// the timer does not keep running while the popup is closed.
		this.ClearInfo();
		return true;
	}
	#endregion

	#region MonoBehaviour
	/// <summary>
	/// OnDestroy reverses every step here, so a destroyed popup leaves Instance null and the next
	/// access tries to build it again.
	/// </summary>
	void Awake()
	{
		Instance = this;
		m_LeftBtn.Click += OnClose;
		m_MiddleBtn.Click += OnClose;
		m_RightBtn.Click += OnIap;
	}

	void OnDestroy()
	{
		Instance = null;
		m_LeftBtn.Click -= OnClose;
		m_MiddleBtn.Click -= OnClose;
		m_RightBtn.Click -= OnIap;
	}
	#endregion

	#region Event Function

	private void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Lobby2.Instance.SysMenu2.CloseUserInteractive();
	}

	private void OnIap(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Lobby2.Instance.SysMenu2.CloseUserInteractive();
		Lobby2.Instance.SysMenu2.OpenIapUI();
	}
	#endregion

	/// <summary>
	/// Read fresh on every access, so SetInfo sees whatever coupon the Job holds at that moment,
	/// which may be null.
	/// </summary>
	private Ixvirex.Tank.UI.V3.CouponData CouponInfo {
		get{
			return MonoSingleton<Ixvirex.Tank.UI.V3.Job>.Instance.CachedCouponData;
		}
	}

	private void SetInfo(ButtonNum buttonNum)
	{
		// With no cached coupon, the texts, countdown and icon are left untouched, but the buttons
		// are still labelled and laid out.
		if (CouponInfo != null) 
		{
			m_ContextLabel.Text = CouponInfo.Content;
			m_DescriptionLabel.Text = CouponInfo.Description;
			m_CountdownLabel.Countdown(CouponInfo.FinishTime, null);
			
			// The gift icon is found by GiftID in the downloaded inbox data; an empty ID or an
			// unknown key leaves the icon as it was.
			if(!string.IsNullOrEmpty(CouponInfo.GiftID))
			{
				InboxElement tempElement = null;
				if(GameDataDownloader.InboxData.TryGetValue(CouponInfo.GiftID, out tempElement))
				{
					IconLoad(m_LargessIcon, tempElement.BigIcon);
				}
			}
		}

		m_LeftBtn.Text = Localization2.GetLang("btn068");
		m_MiddleBtn.Text = Localization2.GetLang("btn068");
		m_RightBtn.Text = Localization2.GetLang("btn058");

		this.SetButtonLayout(buttonNum);
	}
	
	private void ClearInfo()
	{
		m_ContextLabel.Text = string.Empty;
		m_DescriptionLabel.Text = string.Empty;
		m_CountdownLabel.StopCountdown();
		
		m_LargessIcon.Texture = null;

		m_LeftBtn.Text = string.Empty;
		m_MiddleBtn.Text = string.Empty;
		m_RightBtn.Text = string.Empty;
	}

	private void IconLoad(dfTextureSprite texIcon, string id)
	{
		// Skips loading when the sprite already holds a texture named Icon_<id>; for example,
		// reopening with id 12 while Icon_12 is loaded reuses it.
		if(texIcon.Texture == null || texIcon.Texture.name != string.Format("Icon_{0}", id))
		{
			StartCoroutine(WaitForIconLoad(texIcon, id));
		}
	}

	private IEnumerator WaitForIconLoad(dfTextureSprite texIcon, string id)
	{
		yield return StartCoroutine(CommonTools.emAddIconTexture(texIcon, id, Vector2.zero, 0.75f));
	}

	private void SetButtonLayout(ButtonNum buttonNum)
	{
		// ButtonNum.One shows only the middle button; Two shows the left and right pair.
		bool isShowOneBtn = buttonNum == ButtonNum.One;
		m_LeftBtn.IsVisible = !isShowOneBtn;
		m_MiddleBtn.IsVisible = isShowOneBtn;
		m_RightBtn.IsVisible = !isShowOneBtn;
	}

	#region Coupon Data Model
	public enum ButtonNum
	{
		One,
		Two,

	}

	public class CouponData
	{
		public bool AutoShow = false;
		public DateTime FinishTime = DateTime.MinValue;
		public string GiftID = string.Empty;
		public string Content = string.Empty;
		public string Description = string.Empty;
		public string Url = string.Empty;

		public CouponData(DateTime finishTime, string giftID, string content, string description, string url, bool autoShow)
		{
			this.FinishTime = finishTime;
			this.GiftID = giftID;
			this.Content = content;
			this.Description = description;
			this.Url = url;
			this.AutoShow = autoShow;
		}
	}

	#endregion

}
