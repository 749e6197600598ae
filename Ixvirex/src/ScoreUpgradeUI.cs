/*
 * Lets the player spend driver score as experience on one driver. Open finds the driver by serial
 * id in LobbyData.AllDrivers, fills the panel from a copy of it, and returns Close for the caller
 * to invoke later. When no instance exists, the Instance getter adds the prefab to the lobby's
 * driver control host and relies on the new component's Awake to set Instance. Moving the slider
 * previews the level, experience bar and stat gains, and the button sends a grow_level_driver
 * socket command. The reply arrives through Client.OnGrowLevelDriver and either re-enables the
 * button or opens the experience-gain window, whose callback reopens this panel.
 */
using System;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.Driver;
using UnityEngine;

[NullCheckable]
public class ScoreUpgradeUI : MonoBehaviour
{
	[SerializeField]
	private dfPanel m_SelfPanel;

	[SerializeField]
	private dfPanel m_CompletePanel;

	[SerializeField]
	private dfLabel m_TitleLabel;

	[SerializeField]
	private dfLabel m_NameLabel;

	[SerializeField]
	private dfLabel m_LevelLabel;

	[SerializeField]
	private dfLabel m_CurrentExpLabel;

	[SerializeField]
	private dfLabel m_MaxCurrentExpLabel;

	[SerializeField]
	private dfLabel m_AddExpLabel;

	[SerializeField]
	private dfLabel m_ArmorTitle;

	[SerializeField]
	private dfLabel m_DamageTitle;

	[SerializeField]
	private dfLabel m_ArmorLabel;

	[SerializeField]
	private dfLabel m_DamageLabel;

	[SerializeField]
	private dfLabel m_ArmorUpLabel;

	[SerializeField]
	private dfLabel m_DamageUpLabel;

	[SerializeField]
	private dfLabel m_SliderScoreLabel;

	[SerializeField]
	private dfLabel m_MaxScoreLabel;

	[SerializeField]
	private dfSprite m_Background;

	[SerializeField]
	private dfSprite m_Middle;

	[SerializeField]
	private dfSprite m_Foreground;

	[SerializeField]
	private dfButton m_UpgradeButton;

	[SerializeField]
	private dfSprite[] m_StarSprite;

	[SerializeField]
	private LoadDriverFigure m_Avator;

	[SerializeField]
	private dfSlider m_Slider;

	[SerializeField]
	private dfTweenFloat m_MiddleTween;

	/// <summary>
	/// Copy of the lobby driver, set by Open and cleared when the panel is hidden. After a
	/// successful upgrade it holds the old values, while the lobby list holds the new ones.
	/// </summary>
	private Driver UpgradeDriver;

	/// <summary>
	/// Zero-based highest level, found as the element's LevelToMax plus the driver's LevelPlus.
	/// </summary>
	private int mDriverMaxLevel;

	/// <summary>
	/// Upper bound for the slider: the smaller of the session's DriverScore and the experience
	/// still missing to the max level.
	/// </summary>
	private int mMaxAvailableScore;

	private int mCurrentLevelMaxExp;

	private int mNextLevelMaxExp;

	/// <summary>
	/// Growth accumulated at the current level. UpdateLevelUpValue subtracts it so the preview
	/// shows only the gain.
	/// </summary>
	private int mDefaultAccumulateArmor;

	private int mDefaultAccumulateDamage;

	/// <summary>
	/// Score sent with the upgrade request, derived from the slider position.
	/// </summary>
	private int mUpgradeScore;

	private static ScoreUpgradeUI mInstance = null;

	public static ScoreUpgradeUI Instance
	{
		get
		{
			if (mInstance == null)
			{
				InstanceUpgradeUI();
			}
			return mInstance;
		}
		set
		{
			mInstance = value;
		}
	}

	private void Awake()
	{
		Instance = this;
		m_ArmorTitle.Text = dfGuiTools.GetLang("tnk001") + " /";
		m_DamageTitle.Text = dfGuiTools.GetLang("tnk002") + " /";
		m_Slider.ValueChanged += m_Slider_ValueChanged;
		m_UpgradeButton.Click += m_UpgradeButton_Click;
		Client.Instance.OnGrowLevelDriver += ReceiveUpgradeResult;
	}

	private void OnDestroy()
	{
		Instance = null;
		m_Slider.ValueChanged -= m_Slider_ValueChanged;
		m_UpgradeButton.Click -= m_UpgradeButton_Click;
		Client.Instance.OnGrowLevelDriver -= ReceiveUpgradeResult;
	}

	/// <summary>
	/// Returns null when there is no instance, the id is empty, or no lobby driver has that serial
	/// id.
	/// </summary>
	public static Func<bool> Open(string Id)
	{
		if (Instance != null && !string.IsNullOrEmpty(Id))
		{
			Driver driver = LobbyData.AllDrivers.Find((Driver d) => d.SerialId == Id);
			if (driver != null)
			{
				// Working on a copy leaves the lobby list's record untouched, so
				// ReceiveUpgradeResult can compare the old and new states.
				Instance.UpgradeDriver = new Driver(driver);
				Instance.UpdateDriverInfo();
				Instance.Show(isVisible: true);
				return Instance.Close;
			}
		}
		return null;
	}

	private bool Close()
	{
		Show(isVisible: false);
		return true;
	}

	private static void InstanceUpgradeUI()
	{
		IDFControlHost iDFControlHost = null;
		if (MonoSingleton<Lobby2>.Instance.Driver.Control != null)
		{
			iDFControlHost = MonoSingleton<Lobby2>.Instance.Driver.Control;
		}
		if (iDFControlHost != null)
		{
			GameObject gameObject = Resources.Load("Prefab/UI/ScoreUpgrade/ScoreUpgradeUI", typeof(GameObject)) as GameObject;
			if (!(gameObject == null))
			{
				iDFControlHost.AddPrefab(gameObject);
			}
		}
	}

	private void Show(bool isVisible)
	{
		m_SelfPanel.IsVisible = isVisible;
		if (!isVisible)
		{
			UpgradeDriver = null;
		}
	}

	/// <summary>
	/// SetButtonState(true) sets the normal text and hides the complete panel, but the button is
	/// then disabled until the slider moves above zero.
	/// </summary>
	private void SetDefaultValue()
	{
		UpdateProgressBar(0f, 0f, 0f);
		m_MaxScoreLabel.Text = mMaxAvailableScore.ToString();
		m_SliderScoreLabel.Text = "0";
		m_Slider.Value = 0f;
		mUpgradeScore = 0;
		SetButtonState(enable: true);
		m_UpgradeButton.Disable();
		m_Slider.Enable();
		m_ArmorUpLabel.Hide();
		m_DamageUpLabel.Hide();
		m_AddExpLabel.Hide();
	}

	private void UpdateDriverInfo()
	{
		if (UpgradeDriver != null && GameDataDownloader.DriverData != null && GameDataDownloader.GrowDriverExpData != null)
		{
			SetDefaultValue();
			mDriverMaxLevel = UpgradeDriver.Element.LevelToMax + UpgradeDriver.LevelPlus;
			m_Avator.LoadFigure(UpgradeDriver.Element.Id);
			for (int i = 0; i < m_StarSprite.Length; i++)
			{
				if (i < UpgradeDriver.Element.Rank)
				{
					m_StarSprite[i].FillAmount = 1f;
				}
				else
				{
					m_StarSprite[i].FillAmount = 0f;
				}
			}
			m_TitleLabel.Text = dfGuiTools.GetLang(UpgradeDriver.Element.Title);
			m_NameLabel.Text = dfGuiTools.GetLang(UpgradeDriver.Element.Id);
			m_LevelLabel.Text = "LV. " + (UpgradeDriver.Level + 1);
			GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, UpgradeDriver.Element.GrowArmor, UpgradeDriver.Level, out mDefaultAccumulateArmor);
			int armor = mDefaultAccumulateArmor + UpgradeDriver.Element.Armor;
			GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, UpgradeDriver.Element.GrowPower, UpgradeDriver.Level, out mDefaultAccumulateDamage);
			int damage = mDefaultAccumulateDamage + UpgradeDriver.Element.Power;
			m_ArmorLabel.Text = armor.ToString();
			m_DamageLabel.Text = damage.ToString();
			// At max level the button and slider stay disabled, and the expected-experience and
			// max-score steps are skipped.
			if (UpgradeDriver.Level >= mDriverMaxLevel)
			{
				SetMaxLevelState();
				return;
			}
			GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, UpgradeDriver.Element.GrowExp, UpgradeDriver.Level + 1, out mCurrentLevelMaxExp);
			// The requirement two levels up is read only while that level is within the max;
			// otherwise it is zero.
			if (UpgradeDriver.Level + 2 <= mDriverMaxLevel)
			{
				GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, UpgradeDriver.Element.GrowExp, UpgradeDriver.Level + 2, out mNextLevelMaxExp);
			}
			else
			{
				mNextLevelMaxExp = 0;
			}
			SetMiddleExp();
			SetMaxScore();
		}
	}

	private void SetMaxScore()
	{
		mMaxAvailableScore = Client.Instance.SessionInfo.DriverScore;
		// Experience accumulated up to mDriverMaxLevel + 1, minus the driver's Exp, is what is
		// still missing. With DriverScore 500, accumulate 1200 and Exp 1000, missing is 200, so
		// the slider offers at most 200. Zero or less disables the slider.
		GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverExpData, UpgradeDriver.Element.GrowExp, mDriverMaxLevel + 1, out float accumulate);
		int missingExp = (int)accumulate - UpgradeDriver.Exp;
		mMaxAvailableScore = ((missingExp > mMaxAvailableScore) ? mMaxAvailableScore : missingExp);
		m_MaxScoreLabel.Text = mMaxAvailableScore.ToString();
		if (mMaxAvailableScore <= 0)
		{
			m_Slider.Disable();
		}
	}

	private void SetMiddleExp()
	{
		int nextLevel = UpgradeDriver.Level + 1;
		if (nextLevel <= mDriverMaxLevel)
		{
			// GetExpSector splits the total Exp into progress within the current level and that
			// level's requirement. The max label is then moved to sit right after the current
			// label's width.
			DriverInfo.GetExpSector(UpgradeDriver.Element, GameDataDownloader.GrowDriverExpData, UpgradeDriver.Exp, out int currentExp, out int maxExp);
			m_MaxCurrentExpLabel.Text = "  /" + maxExp.ToString();
			m_CurrentExpLabel.Text = currentExp.ToString();
			m_MaxCurrentExpLabel.SetRelativePosition(m_CurrentExpLabel.RelativePosition.x + m_CurrentExpLabel.Width, m_MaxCurrentExpLabel.RelativePosition.y);
			float fill = (float)currentExp / (float)maxExp;
			m_Middle.FillAmount = fill;
		}
	}

	private void UpdateProgressBar(float background, float middle, float foreground)
	{
		m_Background.FillAmount = background;
		m_Middle.FillAmount = middle;
		m_Foreground.FillAmount = foreground;
	}

	private void SetButtonState(bool enable)
	{
		if (enable)
		{
			m_UpgradeButton.Text = dfGuiTools.GetLang("btn067");
			m_UpgradeButton.Enable();
			m_CompletePanel.Hide();
		}
		else
		{
			m_UpgradeButton.Text = dfGuiTools.GetLang("drv046");
			m_UpgradeButton.Disable();
			m_CompletePanel.Show();
		}
	}

	private void SetMaxLevelState()
	{
		m_UpgradeButton.Disable();
		m_Slider.Disable();
		DriverInfo.GetExpSector(UpgradeDriver.Element, GameDataDownloader.GrowDriverExpData, UpgradeDriver.Exp, out int currentExp, out int maxExp);
		m_MaxCurrentExpLabel.Text = "  /" + maxExp.ToString();
		m_CurrentExpLabel.Text = maxExp.ToString();
		m_Middle.FillAmount = 1f;
		mMaxAvailableScore = Client.Instance.SessionInfo.DriverScore;
		m_MaxScoreLabel.Text = mMaxAvailableScore.ToString();
	}

	/// <summary>
	/// The button is disabled and the complete panel shown before sending, so no second request
	/// goes out until a failed reply re-enables it. The score goes as a quoted string in the JSON
	/// array.
	/// </summary>
	private void m_UpgradeButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SetButtonState(enable: false);
		NetworkManager.Instance.WriteSocket($"grow_level_driver [\"{UpgradeDriver.SerialId}\", \"{mUpgradeScore}\"]");
	}

	private void ReceiveUpgradeResult(int result, string errMsg)
	{
		// A result of 0 is treated as failure: the error is reported and the button restored.
		if (result == 0)
		{
			LobbyAlert.AddSocketError(errMsg);
			SetButtonState(enable: true);
			return;
		}
		// If the panel was closed before the reply arrived, UpgradeDriver is null and the reply is
		// ignored.
		if (UpgradeDriver == null)
		{
			return;
		}
		Driver driver = LobbyData.AllDrivers.Find((Driver d) => d.SerialId == UpgradeDriver.SerialId);
		if (driver != null)
		{
			m_SelfPanel.Hide();
			// Passes the old copy and the refreshed lobby driver. The callback reopens this panel
			// by serial id.
			DriverDetail.Open_GetExpWindosw(UpgradeDriver, driver, delegate(string s)
			{
				Open(s);
			}, DriverDetail.FromPage.Upgrade, 1f);
		}
	}

	private void m_Slider_ValueChanged(dfControl control, float value)
	{
		if (UpgradeDriver != null)
		{
			m_UpgradeButton.IsEnabled = (value > 0f);
			// The slider value is read as a 0–100 percentage. For example, 50 with a max of 200
			// gives 100. The int cast truncates, so 33 with a max of 10 gives 3.
			float fraction = value / 100f;
			mUpgradeScore = (int)((float)mMaxAvailableScore * fraction);
			m_SliderScoreLabel.Text = mUpgradeScore.ToString();
			ProcessAddExp(mUpgradeScore);
		}
	}

	private void ProcessAddExp(int exp)
	{
		m_AddExpLabel.IsVisible = (exp > 0);
		m_AddExpLabel.Text = "+" + exp;
		int currentExp;
		int maxExp;
		// GetExpSector on Exp plus the added score returns the level that would be reached, along
		// with the progress within it.
		int level = DriverInfo.GetExpSector(UpgradeDriver.Element, GameDataDownloader.GrowDriverExpData, UpgradeDriver.Exp + exp, out currentExp, out maxExp);
		m_LevelLabel.Text = "LV. " + (level + 1);
		// At max level, both labels show that level's requirement and the bar is drawn full.
		if (level == mDriverMaxLevel)
		{
			GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, UpgradeDriver.Element.GrowExp, mDriverMaxLevel, out int value);
			m_CurrentExpLabel.Text = value.ToString();
			m_MaxCurrentExpLabel.Text = " /" + value;
		}
		else
		{
			m_CurrentExpLabel.Text = currentExp.ToString();
			m_MaxCurrentExpLabel.Text = " /" + maxExp;
		}
		float fill = (float)currentExp / (float)maxExp;
		if (level == mDriverMaxLevel)
		{
			m_Middle.FillAmount = 1f;
		}
		else
		{
			m_Middle.FillAmount = fill;
		}
		UpdateLevelUpValue(level);
	}

	private void UpdateLevelUpValue(int level)
	{
		// The gain labels are hidden when no level is gained. Otherwise each gain is the growth at
		// the preview level minus the growth now: 40 against 25 shows "+15".
		if (level == UpgradeDriver.Level)
		{
			m_ArmorUpLabel.Hide();
			m_DamageUpLabel.Hide();
			return;
		}
		GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, UpgradeDriver.Element.GrowArmor, level, out int accumulate);
		accumulate -= mDefaultAccumulateArmor;
		m_ArmorUpLabel.Text = "+" + accumulate;
		m_ArmorUpLabel.Show();
		GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, UpgradeDriver.Element.GrowPower, level, out int accumulate2);
		accumulate2 -= mDefaultAccumulateDamage;
		m_DamageUpLabel.Text = "+" + accumulate2;
		m_DamageUpLabel.Show();
	}
}
