/*
 * Runs the recruit sequence: a slide-to-unlock bar, the stage animation, card turning and an end
 * step. Instance lazily loads the prefab under the lobby popup panel, and the prefab's Awake
 * stores itself as the static instance. Open stores the drivers and enters the None step, which
 * fades the music, preloads portraits, builds the stage and locks the slider. Releasing the slider
 * at full value unlocks it, and the fade-out's completion moves on to Anim. TurnOnCards then shows
 * either one driver's detail or the multi-card result, TurnOnEnd marks End, and the skip button
 * acts according to the current step.
 */
using System;
using System.Collections;
using UnityEngine;

public class RecruitFlowMgr : MonoBehaviour
{
	public enum FlowStep { None = 0, Anim, TurnCard, End }

	/// <summary>
	/// Seconds the slider must rest at zero before the tip appears.
	/// </summary>
	const float TIP_TIME_MAX = 2f;
	private static RecruitFlowMgr mInstance;

	[SerializeField] private dfPanel m_SelfPanel;
	[SerializeField] private GameObject m_AirshipPrefab;
	[SerializeField] private dfPanel m_UnlockBarPanel;
	[SerializeField] private dfPanel m_ResultContainer;
	[SerializeField] private dfSlider m_Slider;
	[SerializeField] private dfButton m_SkipBtn;
	[SerializeField] private dfTweenFloat m_TweenFadeIn;
	[SerializeField] private dfTweenFloat m_TweenFadeOut;
	[SerializeField] private dfPanel m_TipPanel;
	[SerializeField] private dfTweenGroup m_TipTweenGroup;
	[SerializeField] private Color m_ColorBegin = Color.white;
	[SerializeField] private Color m_ColorEnd = Color.white;
	bool mIsPress = false;
	bool mIsUnlock = false;
	FlowStep mFlowStep = FlowStep.None;
	float mTipWaitTime = 0f;

	private static string PREFAB_PATH = "Prefab/RecruitUI/RecruitFlowMgr";

	public static RecruitFlowMgr Instance
	{
		get
		{
			// Returns null when Lobby2, its popup panel or the prefab is unavailable; otherwise
			// loading the prefab runs Awake, which sets mInstance.
			if (mInstance == null)
			{
				InstanceUI();
			}

			return mInstance;
		}

		private set
		{
			mInstance = value;
		}
	}

	private static void InstanceUI()
	{
		dfPanel parentPanel = null;

		if (MonoSingleton<Lobby2>.Instance != null)
		{
			parentPanel = MonoSingleton<Lobby2>.Instance.Panels.PopupPanel;
		}

		if (parentPanel == null)
		{
			return;
		}

		var obj = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;
        if (obj == null)
		{
			return;
		}

		var control = parentPanel.AddPrefab(obj);
		control.FitToParent();
	}

	public static void Open(Ixvirex.Tank.UI.V3.DriverData[] drivers)
	{
		if (Instance != null)
		{
			Instance.OpenPanel(drivers);
		}
	}

	public static void Close()
	{
		if (Instance != null)
		{
			Instance.ClosePanel();
		}
	}

	private void OpenPanel(Ixvirex.Tank.UI.V3.DriverData[] drivers)
	{
		DriverList = drivers;
		m_SelfPanel.Show();
		m_SelfPanel.BringToFront();
		SetFlowStep(FlowStep.None);
	}

	private void ClosePanel()
	{
		m_SelfPanel.Hide();
        SoundEffectManager.MusicFadeIn(0.5f);
	}

	public dfPanel ResultContainer
	{
		get
		{
			return m_ResultContainer;
		}
	}

	bool IsUnlock
	{
		get
		{
			return mIsUnlock;
		}

		set
		{
			mIsUnlock = value;
			// Disables the component while unlocked, so Update stops the slider decay and the tip
			// timer.
			enabled = !mIsUnlock;
		}
	}

	float UnlockValue
	{
		get
		{
			return m_Slider.Value;
		}

		set
		{
			m_Slider.Value = value;
		}
	}

	Color ProgressColor
	{
		set
		{
			m_Slider.Progress.Color = value;
		}
	}

	public Ixvirex.Tank.UI.V3.DriverData[] DriverList { get; private set; }

	public int DriverNum
	{
		get
		{
			return DriverList.Length;
		}
	}

	void Awake()
	{
		Instance = this;
		m_Slider.MouseDown += OnMouseDown;
		m_Slider.MouseUp += OnMouseUp;
		m_Slider.ValueChanged += OnSliderValueChanged;
		m_SkipBtn.Click += OnSkip;
		m_TweenFadeOut.TweenCompleted += OnFadeOutCompleted;
	}

	private void OnDestroy()
	{
		Instance = null;
		m_Slider.MouseDown -= OnMouseDown;
		m_Slider.MouseUp -= OnMouseUp;
		m_Slider.ValueChanged -= OnSliderValueChanged;
		m_SkipBtn.Click -= OnSkip;
		m_TweenFadeOut.TweenCompleted -= OnFadeOutCompleted;
	}

	void Update()
	{
		if (!mIsPress)
		{
			// While not held, the slider eases 40% of the way toward zero each frame, e.g. 0.5,
			// 0.3, 0.18, and it snaps to exactly 0 below 0.01 so the tip check below can match.
			UnlockValue = UnlockValue > 0.01f ? Mathf.Lerp(UnlockValue, 0f, 0.4f) : 0f;
		}

		// The tip timer runs only while the slider rests at zero; it ends negative, so the tip
		// shows once until HideTip resets it.
		if (mTipWaitTime > 0f && UnlockValue == 0f)
		{
			mTipWaitTime -= Time.deltaTime;

			if (mTipWaitTime < 0f)
			{
				ShowTip();
			}
		}
	}

	void OnMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
	{
		mIsPress = true;
	}

	void OnMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
	{
		mIsPress = false;
		// Unlocks only when released at full value; otherwise Update slides the bar back down.
		if (UnlockValue >= 1f)
		{
			SetUnlock();
		}
	}

	void OnSliderValueChanged(dfControl control, float value)
	{
		ProgressColor = Color.Lerp(m_ColorBegin, m_ColorEnd, value);
		// Any slider movement hides the tip and restarts the two-second wait.
		HideTip(TIP_TIME_MAX);
		
	}

	void SetFlowStep(FlowStep flowStep)
	{
		this.mFlowStep = flowStep;
		// An empty skip text hides the skip button during the None step.
		switch (mFlowStep)
		{
			case FlowStep.None:
                SoundEffectManager.MusicFadeOut(0.5f);
				SetSkipButton(string.Empty);
				SetLock();
				PortraitPreload(DriverList);
				CreateRecruitView();
				break;
			case FlowStep.Anim:
				RecruitStageMgr.PlayRecruitAnim();
				SetSkipButton(Localization2.GetLang("drv045"));
                break;
			case FlowStep.TurnCard:
                SetSkipButton(Localization2.GetLang("drv045"));
                break;
			case FlowStep.End:
				SetSkipButton(Localization2.GetLang("btn072"));
                break;
		}
	}

	private void OnSkip(dfControl control, dfMouseEventArgs mouseEvent)
	{
        SoundEffectManager.ClickSound();
		switch (mFlowStep)
		{
			// The skip button is hidden in the None step, so nothing happens here.
			case FlowStep.None:
				break;
			case FlowStep.Anim:
				RecruitStageMgr.Instance.SkipAnim();
				break;
			case FlowStep.TurnCard:
				RecruitResultUI.Instance.Skip();
				break;
			case FlowStep.End:
				RecruitMenuUI.Instance.CloseRecruitStage();
				break;
		}
	}

	void PortraitPreload(Ixvirex.Tank.UI.V3.DriverData[] drivers)
	{
		foreach (var i in drivers)
		{
			AssetLoader.Instance.LoadDriverFigure(i.Id);
		}
	}

	void CreateRecruitView()
	{
		// Creates the airship stage only when none exists, then hides lobby objects and opens it.
		if (RecruitStageMgr.Instance == null && m_AirshipPrefab != null)
		{
			var result = GameObject.Instantiate(
				m_AirshipPrefab, new Vector3(0, 100, 0), Quaternion.identity);

			if (result != null)
			{
				MonoSingleton<FrontPageCamera>.Instance.HideLobbyObjectsAll();
				RecruitStageMgr.Open();
			}
		}
	}

	void SetLock()
	{
		IsUnlock = false;
		m_UnlockBarPanel.Show();
		m_Slider.IsEnabled = true;
		m_TweenFadeIn.Play();
		HideTip(TIP_TIME_MAX);
	}

	void SetUnlock()
	{
		IsUnlock = true;
		m_Slider.IsEnabled = false;
		m_TweenFadeOut.Play();
		PlaySfx("unlock");
	}

	/// <summary>
	/// Once the bar has faded out, the flow moves to Anim, which starts the stage animation.
	/// </summary>
	void OnFadeOutCompleted(dfTweenPlayableBase sender)
	{
		m_UnlockBarPanel.Hide();
		SetFlowStep(FlowStep.Anim);
	}

	void ShowTip()
	{
		m_TipPanel.Show();
		m_TipTweenGroup.Reset();
		m_TipTweenGroup.Play();
	}

	void HideTip(float delay)
	{
		m_TipPanel.Hide();
		m_TipTweenGroup.Stop();
		mTipWaitTime = delay;
	}

	public static void TurnOnCards()
	{
		if (Instance != null)
		{
			Instance.ShowRecruitResultUI();
		}
	}

	void ShowRecruitResultUI()
	{
		// One driver opens its detail view, then the flow ends and the stage closes; more than one
		// opens the card result UI; an empty list does nothing.
		if (DriverList.Length == 1)
		{
			StartCoroutine(ShowFeatureUI(DriverList[0]));
		}
		else if (DriverList.Length > 1)
		{
			ShowMultiResultUI(DriverList);
		}
	}

	IEnumerator ShowFeatureUI(Ixvirex.Tank.UI.V3.DriverData data)
	{
		yield return StartCoroutine(Ixvirex.Tank.UI.Driver.DriverDetail.Open_NewDriverDetail(data.Id, data.IsNew));
		SetFlowStep(FlowStep.End);
		RecruitMenuUI.Instance.CloseRecruitStage();
	}

	void ShowMultiResultUI(Ixvirex.Tank.UI.V3.DriverData[] dataList)
	{
		SetFlowStep(FlowStep.TurnCard);
		RecruitResultUI.Open(dataList);
	}

	public void TurnOnEnd()
	{
		SetFlowStep(FlowStep.End);
	}

	void SetSkipButton(string text)
	{
		m_SkipBtn.Text = text;
		// The button shows only when it has text.
		m_SkipBtn.IsVisible = !string.IsNullOrEmpty(text);
	}

	static void PlaySfx(string sfxId)
	{
		SoundEffectManager.Play(string.Format("Sound/Effect/{0}", sfxId), Vector3.zero, false);
	}
}
