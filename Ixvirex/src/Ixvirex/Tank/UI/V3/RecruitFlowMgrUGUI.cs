/*
 * Runs the full-screen recruit sequence that follows a successful lottery draw. OpenPanel stores
 * the drawn drivers, hides the main menu and enters FlowStep.None, which locks the stage behind a
 * slider that the player must drag to full and release. Releasing at full plays the unlock bar's
 * fade in reverse, and when that fade completes the flow moves to Anim, which starts the stage
 * animation. Callers outside then move the flow on through TurnOnCards and TurnOnEnd: one drawn
 * driver goes through a feature view, and several go through the card result UI. The skip button's
 * label and its action both follow mFlowStep, and Close restores the music, the panel lock and the
 * menu.
 */
using System.Collections;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class RecruitFlowMgrUGUI : MonoBehaviour, IEventSystemHandler, UIEventReceiver.IPointerMessageTarget
	{
		/// <summary>
		/// Current stage of the sequence. SetFlowStep applies the side effects of each step, and
		/// OnSkip picks its action from it.
		/// </summary>
		public enum FlowStep
		{
			None = 0,
			Anim = 1,
			TurnCard = 2,
			End = 3,
		}

		/// <summary>
		/// Seconds the slider must rest at zero before the hint arrow appears.
		/// </summary>
		private const float TIP_TIME_MAX = 2f;
		private static string PREFAB_PATH = "Prefab/RecruitUI/RecruitFlowMgrUGUI";
		private static RecruitFlowMgrUGUI mInstance;

		[SerializeField]
		private Canvas m_UICanvas;
		[SerializeField]
		private GameObject m_AirshipPrefab;
		[SerializeField]
		private CanvasGroup m_UnlockBarCanvasGroup;
		[SerializeField]
		private RectTransform m_ResultContainer;
		[SerializeField]
		private RectTransform m_DriverDetailContainer;
		[SerializeField]
		private Slider m_Slider;
		[SerializeField]
		private Button m_SkipBtn;
		[SerializeField]
		private Text m_SkipText;
		[SerializeField]
		private TweenComponentBase m_UnlockBarFadeInOut;
		[SerializeField]
		private GameObject m_TipPanel;
		[SerializeField]
		private RectTransform m_ArrowRTS;
		[SerializeField]
		private Image m_EnergyBar;
		[SerializeField]
		private Color m_ColorBegin = Color.white;
		[SerializeField]
		private Color m_ColorEnd = Color.white;

		private bool mIsPress;
		private bool mIsUnlock;
		private FlowStep mFlowStep;
		/// <summary>
		/// Counts down only while the slider is at zero. It goes negative once the hint shows, so
		/// the hint is not shown again until HideTip resets it.
		/// </summary>
		private float mTipWaitTime;
		private Tween<float> mTween;

		/// <summary>
		/// Loads the prefab when no instance is stored. mInstance is set only by Awake and cleared
		/// in OnDestroy, so this returns null when the prefab cannot be loaded.
		/// </summary>
		public static RecruitFlowMgrUGUI Instance
		{
			get
			{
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

		public RectTransform ResultContainer
		{
			get { return m_ResultContainer; }
		}

		public RectTransform DriverDetailContainer
		{
			get { return m_DriverDetailContainer; }
		}

		public DriverData[] DriverList { get; private set; }

		public int DriverNum
		{
			get { return DriverList.Length; }
		}

		/// <summary>
		/// Disabling the component stops Update, so once unlocked the slider no longer decays and
		/// the hint timer freezes.
		/// </summary>
		private bool IsUnlock
		{
			get { return mIsUnlock; }
			set
			{
				mIsUnlock = value;
				enabled = !mIsUnlock;
			}
		}

		private float UnlockValue
		{
			get { return m_Slider.value; }
			set { m_Slider.value = value; }
		}

		private Color EnergyColor
		{
			set { m_EnergyBar.color = value; }
		}

		private bool UICameraOrthoGraphic
		{
			get
			{
				if (m_UICanvas.worldCamera != null)
				{
					return m_UICanvas.worldCamera.isOrthoGraphic;
				}
				return false;
			}
			set
			{
				if (m_UICanvas.worldCamera != null)
				{
					m_UICanvas.worldCamera.isOrthoGraphic = value;
				}
			}
		}

		public static void Open(DriverData[] drivers)
		{
			Instance.OpenPanel(drivers);
		}

		/// <summary>
		/// These static entry points do nothing when no instance exists, so unlike Open they never
		/// create the UI.
		/// </summary>
		public static void Close()
		{
			if (mInstance != null)
			{
				mInstance.ClosePanel();
			}
		}

		public static void TurnOnCards()
		{
			if (mInstance != null)
			{
				mInstance.ShowRecruitResultUI();
			}
		}

		public static void TurnOnEnd()
		{
			if (mInstance != null)
			{
				mInstance.SetFlowStep(FlowStep.End);
			}
		}

		public static void SetSkipButtonVisible(bool visible)
		{
			if (mInstance != null)
			{
				mInstance.SetSkipButtonShow(visible);
			}
		}

		private static void InstanceUI()
		{
			GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH);
			if (prefab == null)
			{
				return;
			}
			GameObjectTools.Instantiate<GameObject>(prefab);
		}

		/// <summary>
		/// UIPanelManager stays locked from here until ClosePanel unlocks it, so every open needs a
		/// matching close.
		/// </summary>
		private void OpenPanel(DriverData[] drivers)
		{
			DriverList = drivers;
			UIPanelManager.Lock();
			SetCanvasVisible(true);
			SetFlowStep(FlowStep.None);
			MonoSingleton<Lobby>.Instance.MainMenu.UICanvasShow(false);
		}

		private void ClosePanel()
		{
			SetCanvasVisible(false);
			SoundMgr.MusicFadeIn(0.75f);
			UIPanelManager.UnLock();
			MonoSingleton<Lobby>.Instance.MainMenu.UICanvasShow(true);
		}

		private void SetCanvasVisible(bool visible)
		{
			m_UICanvas.enabled = visible;
		}

		private void Awake()
		{
			Instance = this;
			InstanceEventSystemIfNotExist();
			m_SkipBtn.onClick.AddListener(OnSkip);
			m_Slider.onValueChanged.AddListener(OnSliderValueChanged);
			m_UnlockBarFadeInOut.TweenCompleted += OnFadeOutCompleted;
			InitTween();
		}

		private void OnDestroy()
		{
			Instance = null;
			m_SkipBtn.onClick.RemoveListener(OnSkip);
			m_Slider.onValueChanged.RemoveListener(OnSliderValueChanged);
			m_UnlockBarFadeInOut.TweenCompleted -= OnFadeOutCompleted;
		}

		/// <summary>
		/// While the slider is not held, it eases toward zero by keeping 60% of its value each
		/// frame: 1 becomes 0.6, then 0.36, then 0.216, until it is 0.01 or less and snaps to 0,
		/// which lets the hint timer run.
		/// </summary>
		private void Update()
		{
			if (!mIsPress)
			{
				UnlockValue = UnlockValue > 0.01f ? Mathf.Lerp(UnlockValue, 0f, 0.4f) : 0f;
			}

			if (mTipWaitTime > 0f && UnlockValue == 0f)
			{
				mTipWaitTime -= Time.deltaTime;
				if (mTipWaitTime < 0f)
				{
					ShowTip();
				}
			}
		}

		public void OnPointerDown(BaseEventData eventData)
		{
			mIsPress = true;
		}

		/// <summary>
		/// Unlocking happens only on release with the slider at full. Letting go earlier leaves
		/// Update to pull the slider back.
		/// </summary>
		public void OnPointerUp(BaseEventData eventData)
		{
			mIsPress = false;
			if (UnlockValue >= 1f)
			{
				SetUnlock();
			}
		}

		/// <summary>
		/// Fires on slider changes, including those from Update's decay, so the hint stays hidden
		/// and its timer restarts at two seconds until the slider settles at zero. At 0.5 the bar
		/// colour is halfway between the begin and end colours.
		/// </summary>
		private void OnSliderValueChanged(float value)
		{
			EnergyColor = Color.Lerp(m_ColorBegin, m_ColorEnd, value);
			HideTip(TIP_TIME_MAX);
		}

		private void SetFlowStep(FlowStep flowStep)
		{
			mFlowStep = flowStep;
			switch (mFlowStep)
			{
				// Entering None resets to the locked state. The empty label hides the skip button,
				// the slider is re-enabled, a portrait is requested for each driver, and the stage
				// is built if it is absent.
				case FlowStep.None:
					SoundMgr.MusicFadeOut(0.75f);
					SetSkipButton(string.Empty);
					SetLock();
					PortraitPreload(DriverList);
					CreateRecruitView();
					break;
				case FlowStep.Anim:
					RecruitStageMgrUGUI.PlayRecruitAnim();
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

		/// <summary>
		/// Each step hands the skip to the object that owns it. In None the click only plays the
		/// sound.
		/// </summary>
		private void OnSkip()
		{
			SoundMgr.ClickSound();
			switch (mFlowStep)
			{
				case FlowStep.None:
					break;
				case FlowStep.Anim:
					MonoSingleton<RecruitStageMgrUGUI>.Instance.SkipAnim();
					break;
				case FlowStep.TurnCard:
					RecruitResultUGUI.Instance.Skip();
					break;
				case FlowStep.End:
					RecruitMenuUGUI.Instance.CloseRecruitStage();
					break;
			}
		}

		private void PortraitPreload(DriverData[] drivers)
		{
			foreach (DriverData driver in drivers)
			{
				AssetLoader.Instance.LoadDriverFigure(driver.Id);
			}
		}

		private void CreateRecruitView()
		{
			// Builds the airship and opens the stage only when no stage exists and an airship
			// prefab is assigned.
			if (MonoSingleton<RecruitStageMgrUGUI>.Instance == null && m_AirshipPrefab != null)
			{
				Object airship = Instantiate(m_AirshipPrefab, new Vector3(0f, 100f, 0f), Quaternion.identity);
				if (airship != null)
				{
					RecruitStageMgrUGUI.Open();
				}
			}
		}

		private void SetLock()
		{
			IsUnlock = false;
			m_Slider.interactable = true;
			SetUnlockBarFadeInOut(TweenDirection.Forward);
			HideTip(TIP_TIME_MAX);
		}

		private void SetUnlock()
		{
			IsUnlock = true;
			m_Slider.interactable = false;
			SetUnlockBarFadeInOut(TweenDirection.Reverse);
			PlaySfx("unlock");
		}

		private void SetUnlockBarFadeInOut(TweenDirection direction)
		{
			m_UnlockBarFadeInOut.PlayDirection = direction;
			m_UnlockBarFadeInOut.Play();
		}

		/// <summary>
		/// The fade reports completion in both directions. Only the reverse run started by
		/// SetUnlock moves the flow to Anim; the forward run from SetLock is ignored.
		/// </summary>
		private void OnFadeOutCompleted(TweenPlayableComponent sender)
		{
			if (m_UnlockBarFadeInOut.PlayDirection == TweenDirection.Reverse)
			{
				SetFlowStep(FlowStep.Anim);
			}
		}

		/// <summary>
		/// A looping two-second linear tween that runs from -360 to 400 and passes each value to
		/// TweenTools.SetAnchoredPosition for the arrow. ShowTip starts it and HideTip stops it.
		/// </summary>
		private void InitTween()
		{
			mTween = Tween<float>.Obtain()
				.SetDuration(2f)
				.SetStartValue(-360f)
				.SetEndValue(400f)
				.SetLoopType(TweenLoopType.Loop)
				.SetEasing(TweenEasingFunctions.Linear)
				.OnExecute(x => TweenTools.SetAnchoredPosition(m_ArrowRTS, 0, x));
		}

		private void ShowTip()
		{
			m_TipPanel.SetActive(true);
			mTween.Play();
		}

		private void HideTip(float delay)
		{
			m_TipPanel.SetActive(false);
			mTween.Stop();
			mTipWaitTime = delay;
		}

		/// <summary>
		/// One driver goes through the feature view and several go through the card result UI. An
		/// empty list does nothing.
		/// </summary>
		private void ShowRecruitResultUI()
		{
			if (DriverList.Length == 1)
			{
				StartCoroutine(ShowFeatureUI(DriverList[0]));
			}
			else if (DriverList.Length > 1)
			{
				ShowMultiResultUI(DriverList);
			}
		}

		/// <summary>
		/// Hides skip while waiting for the driver view to close, then ends the flow and closes the
		/// stage directly.
		/// </summary>
		private IEnumerator ShowFeatureUI(DriverData data)
		{
			SetSkipButtonShow(false);
			yield return StartCoroutine(RecruitDriverView.WaitForHide(data.Id));
			SetSkipButtonShow(true);
			SetFlowStep(FlowStep.End);
			RecruitMenuUGUI.Instance.CloseRecruitStage();
		}

		private void ShowMultiResultUI(DriverData[] dataList)
		{
			SetFlowStep(FlowStep.TurnCard);
			RecruitResultUGUI.Open(dataList);
		}

		/// <summary>
		/// Adds an EventSystem with a touch input module, which is also allowed to activate on
		/// standalone builds. This happens only when none is current, so pointer events can reach
		/// the slider.
		/// </summary>
		private void InstanceEventSystemIfNotExist()
		{
			if (EventSystem.current == null)
			{
				GameObject eventSystemObject = new GameObject("EventSystem");
				eventSystemObject.AddComponent<EventSystem>();
				TouchInputModule inputModule = eventSystemObject.AddComponent<TouchInputModule>();
				inputModule.allowActivationOnStandalone = true;
				GameObjectTools.AddChild(gameObject, eventSystemObject, true, false);
			}
		}

		/// <summary>
		/// An empty label hides the button; this is how None shows no skip.
		/// </summary>
		private void SetSkipButton(string text)
		{
			m_SkipText.text = text;
			SetSkipButtonShow(!string.IsNullOrEmpty(text));
		}

		private void SetSkipButtonShow(bool show)
		{
			m_SkipBtn.gameObject.SetActive(show);
		}

		private static void PlaySfx(string sfxId)
		{
			SoundMgr.PlaySfx2D(sfxId);
		}
	}
}
