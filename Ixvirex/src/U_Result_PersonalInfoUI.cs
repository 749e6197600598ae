/*
 * Singleton panel showing one player's profile, tank stats, crew and sub-weapons. It implements
 * the game-data table interfaces by returning GameDataDownloader's tables, and it passes itself to
 * a TankCalculator as every source. Refresh shows the panel, fills the text and icons, and asks
 * the calculator to build the tank from the player's skin, paint and drivers. It then writes the
 * calculator's combo and buff results, fills driver slots up to the tank's driver count, and sets
 * one UI slot per sub-weapon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class U_Result_PersonalInfoUI : UGUISingleton<U_Result_PersonalInfoUI>, IDriverComboCsv, IDriverCsv, IDriverEffectCsv, IGrowDriverCsv, IBuffCsv, IDecalCsv, IGrowCsv, ITankCsv
{
	[SerializeField]
	private Text m_NickNameText;
	[SerializeField]
	private Text m_BadgeText;
	[SerializeField]
	private Image m_BadgeIcon;
	[SerializeField]
	private Text m_RankText;
    [SerializeField]
    private RawImage m_TankIcon;
    [SerializeField]
    private Text m_TankName;
    [SerializeField]
    private Text m_TankArmor;
    [SerializeField]
    private Text m_TankPower;
    [SerializeField]
    private Text m_Reload;
    [SerializeField]
    private Text m_TankSpeed;
    [SerializeField]
    private U_DriverSimpleInfo m_DriverSimple;
    [SerializeField]
    private RectTransform m_DriverList;
    [SerializeField]
    private Text m_DriverBuffInfo;
    [SerializeField]
    private Button m_CloseBtn;
	[SerializeField]
	private List<U_Reslut_Personal_SPInfo> m_WeaponList = new List<U_Reslut_Personal_SPInfo>();
    private List<U_DriverSimpleInfo> mDriverList;
    private TankCalculator mCalculator;

    /// <summary>
    /// Each table property reads GameDataDownloader on every access, so the calculator always sees
    /// the currently loaded data.
    /// </summary>
    public Dictionary<string, TankDataElement> TankData { get { return GameDataDownloader.TankData; } }
    public Dictionary<string, GrowElement> GrowData { get { return GameDataDownloader.GrowData; } }
    public Dictionary<string, DecalElement> DecalData { get { return GameDataDownloader.DecalData; } }
    public Dictionary<string, DriverElement> DriverData { get { return GameDataDownloader.DriverData; } }
    public Dictionary<string, GrowElement> GrowDriverData { get { return GameDataDownloader.GrowDriverData; } }
    public Dictionary<string, DriverComboElement> DriverComboData { get { return GameDataDownloader.DriverComboData; } }
    public Dictionary<string, DriverEffectElement> DriverEffectData { get { return GameDataDownloader.DriverEffectData; } }
    public Dictionary<string, BuffElement> BuffData { get { return GameDataDownloader.BuffData; } }

    protected override void Awake()
	{
        base.Awake();
        mDriverList = new List<U_DriverSimpleInfo>();
        m_CloseBtn.onClick.AddListener(OnCloseClick);
        // The same object is passed for all eight table arguments, which makes the properties
        // above the calculator's only data source.
        mCalculator = new TankCalculator(this, this, this, this, this, this, this, this);
    }

	public void Refresh(PlayerInfo2 info)
	{
        Show();
		m_NickNameText.text = info.LegionShortName + info.Nickname;
		// The badge sprite name is built from the player's level plus ".png". SetNativeSize then
		// resizes the image to that sprite.
		UGUISpriteTool.ChangerSprite(m_BadgeIcon, Ixvirex.CommonTools.GetBadgeIcon(info.Level, string.Empty) + ".png");
		m_BadgeIcon.SetNativeSize();
		m_BadgeText.text = Ixvirex.CommonTools.GetBadgeLang(info.Level);
		m_RankText.text = info.Level.ToString();

        m_TankArmor.text = info.TankInfo.Armor.ToString();
        m_TankPower.text = info.TankInfo.Power.ToString();
        m_TankSpeed.text = info.TankInfo.Speed + " km/h";
        m_Reload.text = info.TankInfo.Reload + " s";

		uGUITools.UGuiLoadingIcon(m_TankIcon, info.TankInfo.Id, Vector2.one * 230f, null);
        // GetTank must run before UpdateDriverFigure, which reads DriverComboBuff and Buffs from
        // the calculator.
        mCalculator.GetTank(info.TankInfo.Id, 0, 0, 0, 0, info.TankInfo.SkinId, string.Empty, info.TankInfo.PaintId, info.Drivers, 0);
        UpdateDriverFigure();

        RefreshDriverList(info);
        RefreshGun2DesignateUI(info.SubWeapons);
	}

    private void OnCloseClick()
    {
        SoundMgr.ClickSound();
        Hide();
    }

    private void RefreshDriverList(PlayerInfo2 info)
    {
        if (info == null)
        {
            DebugHelper.LogError("沒有取得 PlayerInfo2");
            return;
        }

        for (int i = 0; i < mDriverList.Count; i++)
        {
            uGUITools.SetActive(mDriverList[i].Container, false);
            mDriverList[i].IsOpen = false;
        }
        // The slot count comes from the tank's DriverNum in TankData, not from how many drivers
        // the player has. For example, with three slots and two drivers, the third slot is
        // refreshed with null.
        for (int i = 0; i < GameDataDownloader.TankData[info.TankInfo.Id].DriverNum; i++)
        {
            // The first entry with IsOpen false is taken, and a prefab is instantiated when none
            // is free. Entries are reused across calls instead of being destroyed.
            U_DriverSimpleInfo driver = mDriverList.Find(d => { return !d.IsOpen; });
            if (driver == null)
            {
                driver = uGUITools.AddPrefab(m_DriverList, m_DriverSimple.gameObject).GetComponent<U_DriverSimpleInfo>();
                mDriverList.Add(driver);
            }

            // A driver slot's object is renamed to the driver's Id only when a driver exists.
            Driver target = (info.Drivers.Count > i ? info.Drivers[i] : null);
            if (target != null)
                driver.name = target.Id;
            driver.transform.localScale = Vector3.one;
            driver.Refresh(target);
        }
    }

	private void RefreshGun2DesignateUI(SubWeaponInfo2[] list)
	{
		for (int i = 0; i < m_WeaponList.Count; i++) {
			U_Reslut_Personal_SPInfo spInfo = m_WeaponList [i];
			// Each fixed UI slot is filled from the array entry at the same index. An Id of "0" is
			// treated the same as a missing entry, and the slot is blanked. Entries beyond the
			// number of UI slots are not shown.
			if (list.Length > i && list [i].Id != "0") {
				spInfo.SPIcon.enabled = true;
				uGUITools.UGuiLoadingIcon (spInfo.SPIcon, list [i].Id + "_s", Vector2.one * 72, null);
				spInfo.SPAtk.text = list [i].Power.ToString ();
				spInfo.SPName.text = Localization2.GetLang (list [i].Id);
			} else {
				spInfo.SPIcon.enabled = false;
				spInfo.SPAtk.text = string.Empty;
				spInfo.SPName.text = string.Empty;
			}
		}
	}

    /// <summary>
    /// Lists the crew combo bonus in green, then each buff in green when positive and red when zero
    /// or negative.
    /// </summary>
    private void UpdateDriverFigure()
    {
        // The combo line comes first, then the buff lines in the calculator's own enumeration
        // order, each on its own line.
        System.Text.StringBuilder txt = new System.Text.StringBuilder();
        string strFormat1 = "<color=#00ff00>{0}</color>";
        string strFormat2 = "<color=#ff0000>{0}</color>";

        if (!string.IsNullOrEmpty(mCalculator.DriverComboBuff))
        {
            txt.AppendLine(string.Format(strFormat1, Localization2.GetLang(mCalculator.DriverComboBuff)));
        }
        foreach (var item in mCalculator.Buffs)
        {
            string setColor = item.Value > 0 ? strFormat1 : strFormat2;
            txt.AppendLine(string.Format(setColor, Localization2.GetLang(item.Key)));
        }

        m_DriverBuffInfo.text = txt.ToString();
    }
}
