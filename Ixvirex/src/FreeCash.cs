/*
 * Runs the free-cash panel: two buttons open offer walls, and the video button either plays an
 * incentivized ad or, once progress reaches 100, asks the server over the socket to convert it.
 * Progress and the max flag come back through the Client events OnJewelForUI and OnJewelForMoney
 * after Start sends "jewel_for_UI", and each update ends in UpdateVideo, which redraws the bars
 * and labels. When no video is available, a 30-second countdown coroutine disables the button and
 * rechecks when it ends. Progress, the countdown deadline and the wait flag are static, so they
 * outlive this component and any disable/enable cycle.
 */
using UnityEngine;
using System.Collections;

public class FreeCash : MonoSingleton<FreeCash> {

	public GameObject SponsorPayBtn;
	public GameObject TapjoyBtn;
	public GameObject VideoADBtn;
	public UILabel VideoBtnLabel;
	public UILabel VideoCompleteLabel;
	public UILabel VideoMsgLabel;
	public UISlider VideoBar;
	public UISlider OverVideoBar;
	public UISprite VideoBtnBackground;
	public UISprite IconDone;

	/// <summary>
	/// Progress treated as a percentage: 100 or more means a conversion is ready, and anything
	/// above 100 fills the overflow bar.
	/// </summary>
	static private float WatchADCompleteNum = 0f;
	/// <summary>
	/// Once a countdown starts, WaitADTime holds an absolute deadline in whole seconds of
	/// Time.realtimeSinceStartup; ShowLabelTime is the number of seconds left that the button
	/// shows.
	/// </summary>
	static private int ShowLabelTime, WaitADTime=0;
	public bool WatchAdLookIsMax =false;
	/// <summary>
	/// Set while a countdown is pending, so UpdateVideoText does not start a second one.
	/// </summary>
	static bool WaitStart = false;	
	
	/// <summary>
	/// Set by OnDisable. Coroutines stop when the GameObject is deactivated, so OnEnable uses this
	/// flag to resume the countdown against the stored deadline.
	/// </summary>
	static bool ContinueStart = false;
	void OnEnable()
	{
		VideoCompleteLabel.text = string.Format(Localization2.instance.Get("dlg00652") + "  {0} %",WatchADCompleteNum);
		if(ContinueStart)
		{
			ContinueStart = false;
			// Remaining time is recomputed from the absolute deadline, e.g. deadline 130 and
			// realtime 112.4 give 130 - 112 = 18.
			ShowLabelTime = WaitADTime - (int)Time.realtimeSinceStartup;
			StartCoroutine(WaitWatchADTimer());
		}
	}	

	void OnDisable()
	{
		ContinueStart = true;
	}

	protected override void Awake()
	{
		base.Awake();
		// The countdown statics are reset only when Instance reads null here; otherwise the values
		// from an earlier panel are kept.
		if(MonoSingleton<FreeCash>.Instance == null)
		{		
			ShowLabelTime = WaitADTime = 30;
			WaitStart = false;
		}	
	}
	// Use this for initialization
	void Start () {
		UIEventListener.Get(SponsorPayBtn.gameObject).onClick += OnSponsorPayButton_Clicked;
		UIEventListener.Get(TapjoyBtn.gameObject).onClick += OnTapjoyButton_Clicked;
		UIEventListener.Get(VideoADBtn).onClick += OnVungleButton_Clicked;
		

		Client.Instance.OnJewelForMoney += OnGetJewelMoney;
		Client.Instance.OnJewelForUI += OnGetJewelUI;
		UpdateVideo();
		// Requests the current progress; the reply arrives through OnJewelForUI and is handled in
		// OnGetJewelUI.
		Ixvirex.Networking.NetworkManager.Instance.WriteSocket("jewel_for_UI");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		Client.Instance.OnJewelForMoney -= OnGetJewelMoney;
		Client.Instance.OnJewelForUI -= OnGetJewelUI;
	}

	void OnVungleButton_Clicked(GameObject go)
	{
		if(WatchAdLookIsMax)
		{
			MessageUI.Show(Localization2.instance.Get("dlg00991"),Localization2.instance.Get("error001"), Localization2.instance.Get("dlg0001"));
		}
		else
		{
			// At 100 or more the button converts progress instead of playing an ad, and the
			// server's answer comes back through OnGetJewelMoney.
			if(WatchADCompleteNum >= 100)
			{
			  	Ixvirex.Networking.NetworkManager.Instance.WriteSocket("jewel_to_money");
			}
			else
			{
				Funnel.Log(Funnel.Node.freecoin_vungle, false);
				SoundEffectManager.ClickSound();
				Reward.ShowVungleIncentivizedAd();
			}
		}
	}
	
	void OnSponsorPayButton_Clicked(GameObject obj)
	{
		Funnel.Log(Funnel.Node.freecoin_sponsorpay, false);
		SoundEffectManager.ClickSound();
		Reward.ShowSponsorPayOfferWall(string.Empty);
	}
	
	void OnTapjoyButton_Clicked(GameObject obj)
	{
		Funnel.Log(Funnel.Node.freecoin_tapjoy, false);
		SoundEffectManager.ClickSound();
		Reward.ShowTapjoyOfferWall(string.Empty);
	}

	void OnGetJewelUI(int completeNum, bool lookIsMax)
	{
		WatchADCompleteNum = completeNum;
		WatchAdLookIsMax = lookIsMax;
		UpdateVideo();
	}
	
	void OnGetJewelMoney(int money)
	{
		Ixvirex.Networking.NetworkManager.Instance.WriteSocket("jewel_for_UI");
		MessageUI.Show(Localization2.instance.Get("dlg0456"), string.Format(Localization2.instance.Get("dlg0256") + Localization2.instance.Get("dlg0063"),money), Localization2.instance.Get("dlg0001"));
		// Subtracts one block of 100 locally, e.g. 130 becomes 30, until the "jewel_for_UI" reply
		// requested above overwrites it.
		WatchADCompleteNum -= 100;
		UpdateVideo();
	}

	void UpdateVideo()
	{
		
		if(VideoBar != null)
		{
			VideoBar.sliderValue = WatchADCompleteNum/100f;
		}
		
		if(OverVideoBar!=null)
		{
			// Shows only the part past 100, e.g. 130 gives 0.3; below 100 the value is negative.
			OverVideoBar.sliderValue = (WatchADCompleteNum - 100f) / 100f;
		}

		if(VideoMsgLabel != null)
		{
			VideoMsgLabel.text = Localization2.instance.Get("dlg0419");
		}

		if(IconDone != null)
		{
			IconDone.enabled = WatchADCompleteNum >= 100f;
		}
		
		UpdateVideoText();
	}
	
	void UpdateVideoText()
	{
		VideoCompleteLabel.text = string.Format(Localization2.instance.Get("dlg00652") + "  {0} %",WatchADCompleteNum);

		// The button is enabled only when no MapDownloader instance exists and a video is reported
		// available; in every other case it is disabled and a countdown may start.
		if(MonoSingleton<MapDownloader>.Instance ==null && VungleAgent.IsVideoAvailable(false))
		{
			VideoADBtn.collider.enabled = true;
			VideoBtnBackground.color = Color.white;
			VideoBtnLabel.text = WatchADCompleteNum >= 100 ? Localization2.instance.Get("dlg0006") : Localization2.instance.Get("dlg0253");
		}
		else
		{
			VideoADBtn.collider.enabled = false;
			if(WaitStart == false) 
			{
				WaitStart = true;
				// The deadline is 30 whole seconds from now, e.g. realtime 82.7 gives 112.
				WaitADTime = (int)Time.realtimeSinceStartup + 30; 
				StartCoroutine(WaitWatchADTimer());
			}
		}		
	}
	
	IEnumerator WaitWatchADTimer()
	{
		if(VideoBtnBackground)
		{
			VideoBtnBackground.color = Color.gray;
		}
		// The +1 keeps the loop running through the last second, so the label reaches 0 before the
		// button is rechecked. With a deadline of 112, the loop exits once realtime passes 113.
		while(WaitADTime +1 > Time.realtimeSinceStartup)
		{
			ShowLabelTime = WaitADTime - (int)Time.realtimeSinceStartup;
			VideoBtnLabel.text = Localization2.instance.Get("dlg00181") + ShowLabelTime;
			yield return new WaitForSeconds(1);
		}
		// WaitStart is cleared before UpdateVideo, so a new countdown can start if a video is
		// still unavailable.
		WaitStart = false;
		UpdateVideo();
	}


}
