/*
 * Runs the screen-space battle HUD: an HP bar per DamageBehaviour kept in mHpDict, camp icons, and
 * pooled floating damage, recovery and countdown widgets under DamagePanel. Awake sets the static
 * Instance and builds two linear height curves that every HP bar shares. Update hides the whole
 * icon panel while the player's tank has the VisionMap buff. It also keeps each bar's active state
 * in step: tank bars stay on, others follow IsVisible, and the player's own entry is skipped.
 * Floating labels reuse a pooled widget marked done, or else instantiate a new one and add it to
 * its pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenIconMgr : TankUIBase
{
	public dfPanel ScreenIconPanel;

	public GameObject HpUIGO;

	public GameObject CampIconGO;

	public GameObject CampUIGO;

	public GameObject DamagePrefab;

	public GameObject RecoveryPrefab;

	public GameObject CountdownPrefab;

	public dfPanel DamagePanel;

	private static ScreenIconMgr mInstance;

	public dfPivotPoint Anchor = dfPivotPoint.MiddleCenter;

	public float BaseHeight = 4f;

	public float PeriscopeModeHeight = 2f;

	public float UIShowTimer = 2f;

	/// <summary>
	/// One bar per DamageBehaviour. AddHpBar adds entries and RemoveHpBar destroys the bar and
	/// drops its entry.
	/// </summary>
	private Dictionary<DamageBehaviour, GameObject> mHpDict = new Dictionary<DamageBehaviour, GameObject>();

	private Dictionary<string, int> mPlayerPingTime = new Dictionary<string, int>();

	private List<DamageHUD> mDamages = new List<DamageHUD>();

	private List<RecoveryHUD> mRecovery = new List<RecoveryHUD>();

	private List<CountdownHUD> mCountdown = new List<CountdownHUD>();

	private AnimationCurve mHpHeightCurve;

	private AnimationCurve mPeriscopeHpHeightCurve;

	private dfGUIManager mDFGUIManager;

	private float mStandarThresholdDPI = 25f;

	private float mStandardDragThreshold = 1f;

	private float mStandardClickThreshold = 1f;

	public static ScreenIconMgr Instance => mInstance;

	private void Awake()
	{
		mDFGUIManager = DamagePanel.GUIManager;
		mInstance = this;
		Initial();
	}

	private void Update()
	{
		if (MainGame.RefTank != null)
		{
			ScreenIconPanel.IsVisible = !MainGame.RefTank.BuffSystem.VisionMap;
		}
		foreach (KeyValuePair<DamageBehaviour, GameObject> item in mHpDict)
		{
			if (item.Key == MainGame.RefTank)
			{
				continue;
			}
			if (item.Key is TankDamage)
			{
				item.Value.SetActive(value: true);
			}
			else if (item.Key.IsVisible != item.Value.activeSelf)
			{
				item.Value.SetActive(item.Key.IsVisible);
			}
		}
	}

	public override void Initial()
	{
		// The curves map inputs from 0 to 30000 onto 0 to 8 and 0 to 2, so an input of 15000 gives
		// 4 on the first curve and 1 on the second.
		mHpHeightCurve = AnimationCurve.Linear(0f, 0f, 30000f, 8f);
		mPeriscopeHpHeightCurve = AnimationCurve.Linear(0f, 0f, 30000f, 2f);
		CampIconGO.gameObject.SetActive(value: false);
	}

	public void AddHpBar(DamageBehaviour db)
	{
		// Duplicates and the player's own tank are skipped only while a player tank exists.
		if (MainGame.RefTank != null && (mHpDict.ContainsKey(db) || db == MainGame.RefTank.DamageBehaviour))
		{
			return;
		}
		GameObject gameObject = ScreenIconPanel.AddPrefab(HpUIGO).gameObject;
		gameObject.name = db.gameObject.name;
		EnemyHPUICtrl component = gameObject.GetComponent<EnemyHPUICtrl>();
		component.HpHeightCurve = mHpHeightCurve;
		component.PeriscopeHpHeightCurve = mPeriscopeHpHeightCurve;
		float num = 0f;
		component.BaseHeight = BaseHeight + num;
		component.PeriscopeModeHeight = PeriscopeModeHeight + num;
		component.OwnerDamageBehaviour = db;
		component.NameLabel.Color = MainGame.GetTeamLabelColor(db.TeamID);
		mHpDict.Add(db, gameObject);
		// Allied tanks show only a name in the team colour; the bar, HP text and background are
		// disabled.
		if (db.TeamID == MainGame.TeamID && db is TankDamage)
		{
			component.HpBar.enabled = false;
			component.HpLabel.enabled = false;
			component.HPBackground.enabled = false;
		}
	}

	/// <summary>
	/// A copy of the hidden camp icon that follows the camp on screen (CampIconCtrl).
	/// </summary>
	public void AddCampIcon(Camp camp)
	{
		GameObject icon = ScreenIconPanel.AddPrefab(CampIconGO).gameObject;
		icon.name = camp.gameObject.name;
		CampIconCtrl ctrl = icon.GetComponent<CampIconCtrl>() ?? icon.AddComponent<CampIconCtrl>();
		ctrl.RefTrans = camp.transform;
		icon.SetActive(true);
	}

	public void RemoveHpBar(DamageBehaviour db)
	{
		if (mHpDict.ContainsKey(db))
		{
			Object.Destroy(mHpDict[db]);
			mHpDict.Remove(db);
		}
	}

	public void SetFlag(DamageBehaviour db)
	{
		if (mHpDict.ContainsKey(db))
		{
			mHpDict[db].GetComponent<EnemyHPUICtrl>().SetFlag();
		}
	}

	public void HpDamage(DamageBehaviour db, int damage, bool isMyAttack)
	{
		// Only the player's own attacks count. Positive damage raises HitNum even when the target
		// has no bar or is hidden. The number is shown only for visible enemies that have a bar.
		if (!isMyAttack)
		{
			return;
		}
		if (damage > 0)
		{
			MainGame.RefTank.HitNum++;
		}
		if (mHpDict.ContainsKey(db) && db.IsVisible)
		{
			if (db.TeamID != MainGame.TeamID)
			{
				AttactLabelShow(db.Trans.position, damage.ToString());
			}
		}
	}

	public void HpRecovery(DamageBehaviour db, int recovery, bool isMyAttack)
	{
		// isMyAttack is not checked; a heal number appears for any visible ally with a bar.
		if (mHpDict.ContainsKey(db) && db.IsVisible)
		{
			if (db.TeamID == MainGame.TeamID)
			{
				OnRecoveryLabelShow(db.Trans.position, recovery.ToString());
			}
		}
	}

	public void AttactLabelShow(Vector3 targetPos, string msg)
	{
		DamageHUD damageHUD = GetDamageHUD();
		if (damageHUD == null)
		{
			damageHUD = Instance.DamagePanel.AddPrefab(DamagePrefab).GetComponent<DamageHUD>();
			mDamages.Add(damageHUD);
		}
		if (damageHUD != null && Instance != null && Instance.DamagePanel != null)
		{
			// The reused or new widget is reset to hidden before AttactShow receives the new
			// position and text.
			damageHUD.SelfPanel.IsVisible = false;
		}
		float scale;
		if (TankCamera.Instance != null && TankCamera.Instance.PeriscopeMode)
		{
			scale = 2f;
		}
		else
		{
			// Scale is 2 minus distance/100, clamped to the range 1 to 2. At distance 0 it is 2,
			// at 50 it is 1.5, and at 100 or more it is 1. Periscope mode always uses 2.
			float value = 2f - Vector3.Distance(MainGame.RefTank.Trans.position, targetPos) / 100f;
			scale = Mathf.Clamp(value, 1f, 2f);
		}
		damageHUD.name = $"damageHUD:[{msg}]";
		damageHUD.AttactShow(targetPos, msg, scale);
	}

	public void OnRecoveryLabelShow(Vector3 targetPos, string msg)
	{
		RecoveryHUD recoveryHUD = GetRecoveryHUD();
		if (recoveryHUD == null)
		{
			recoveryHUD = Instance.DamagePanel.AddPrefab(RecoveryPrefab).GetComponent<RecoveryHUD>();
			mRecovery.Add(recoveryHUD);
		}
		if (recoveryHUD != null && Instance != null && Instance.DamagePanel != null)
		{
			recoveryHUD.SelfPanel.IsVisible = false;
		}
		float scale;
		if (TankCamera.Instance != null && TankCamera.Instance.PeriscopeMode)
		{
			scale = 2f;
		}
		else
		{
			// Same distance scaling as damage labels: 2 up close, down to 1 at 100 units or more.
			float value = 2f - Vector3.Distance(MainGame.RefTank.Trans.position, targetPos) / 100f;
			scale = Mathf.Clamp(value, 1f, 2f);
		}
		recoveryHUD.name = $"recoveryHUD:[{"+" + msg}]";
		recoveryHUD.AttachShow(targetPos, msg, scale);
	}

	/// <summary>
	/// Returns a pooled or new countdown widget, hidden and named after fireTank. The caller is
	/// left to show and drive it.
	/// </summary>
	public CountdownHUD GetCountdownHUD(string fireTank)
	{
		CountdownHUD countdownHUD = GetCountdownHUD();
		if (countdownHUD == null)
		{
			countdownHUD = Instance.DamagePanel.AddPrefab(CountdownPrefab).GetComponent<CountdownHUD>();
			mCountdown.Add(countdownHUD);
		}
		if (countdownHUD != null && Instance != null && Instance.DamagePanel != null)
		{
			countdownHUD.SelfPanel.IsVisible = false;
		}
		countdownHUD.name = $"countdownHUD:[{fireTank}]";
		return countdownHUD;
	}

	/// <summary>
	/// Does nothing without an instance. For each player entry, it scans every bar and updates the
	/// ping of tank entries whose account matches, so the cost is players times bars.
	/// </summary>
	public static void SetAccountPingTime(List<BattleInfoInGame.PlayerData> date)
	{
		if (!(Instance != null))
		{
			return;
		}
		Dictionary<DamageBehaviour, GameObject> dictionary = Instance.mHpDict;
		foreach (BattleInfoInGame.PlayerData item in date)
		{
			foreach (KeyValuePair<DamageBehaviour, GameObject> item2 in dictionary)
			{
				TankDamage tankDamage = item2.Key as TankDamage;
				if (tankDamage != null && tankDamage.TankBehaviour.Account == item.Account)
				{
					tankDamage.UpdatePingTime(item.PingTime);
				}
			}
		}
	}

	/// <summary>
	/// Linear scan returning the first finished widget, or null so the caller instantiates a new
	/// one.
	/// </summary>
	private DamageHUD GetDamageHUD()
	{
		for (int i = 0; i < mDamages.Count; i++)
		{
			if (mDamages[i].IsDone)
			{
				return mDamages[i];
			}
		}
		return null;
	}

	private RecoveryHUD GetRecoveryHUD()
	{
		for (int i = 0; i < mRecovery.Count; i++)
		{
			if (mRecovery[i].isDone)
			{
				return mRecovery[i];
			}
		}
		return null;
	}

	private CountdownHUD GetCountdownHUD()
	{
		for (int i = 0; i < mCountdown.Count; i++)
		{
			if (mCountdown[i].isDone)
			{
				return mCountdown[i];
			}
		}
		return null;
	}
}
