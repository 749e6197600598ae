/*
 * Keeps one screen-space HP bar per damageable object and pools the floating damage, recovery and
 * countdown labels shown over the battle. Awake runs Initial, which builds the height curves that
 * AddHpBar gives to every bar it creates; RemoveHpBar destroys a bar, and Update sets each bar's
 * visibility every frame. HpDamage and HpRecovery filter combat events and pass them to the label
 * methods. Each label method reuses a finished HUD from its list or adds a new one under
 * DamageContainer. The static SetAccountPingTime reaches the bars' tanks through the singleton
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using DaikonForge.Tween.Components;

public class U_ScreenIconContainer : UGUISingleton<U_ScreenIconContainer>, I_BattleUIBase
{
    public GameObject HpUIGO;
    public GameObject DamagePrefab;
    public GameObject RecoveryPrefab;
    public GameObject CountdownPrefab;
    public RectTransform DamageContainer;

    /// <summary>
    /// Both curves are built once in Initial, and the same two curves are assigned to every bar.
    /// </summary>
    AnimationCurve mHpHeightCurve;
    AnimationCurve mPeriscopeHpHeightCurve;

    public float BaseHeight = 4;
    public float PeriscopeModeHeight = 2;

    public float UIShowTimer = 2;

    /// <summary>
    /// Holds at most one bar per damage behaviour. RemoveHpBar destroys the bar's GameObject and
    /// removes its entry.
    /// </summary>
    Dictionary<DamageBehaviour, GameObject> mHpDict = new Dictionary<DamageBehaviour, GameObject>();
    Dictionary<string, int> mPlayerPingTime = new Dictionary<string, int>();
    /// <summary>
    /// Label pools: entries are only ever added here, and a finished one is handed out again
    /// instead of creating another.
    /// </summary>
    List<DamageHUD> mDamages = new List<DamageHUD>();
    List<RecoveryHUD> mRecovery = new List<RecoveryHUD>();
    List<CountdownHUD> mCountdown = new List<CountdownHUD>();

    protected override void Awake()
    {
        base.Awake();

        Initial();
    }

    void Update()
    {
        // The whole container is hidden while the local tank's VisionMap buff flag is set.
        if (MainGame.RefTank != null)
        {
            IsVisible = !MainGame.RefTank.BuffSystem.VisionMap;
        }

        // 적군/아군 명찰은 보여야한다
        foreach (var iter in mHpDict)
        {
            if (iter.Key == MainGame.RefTank)
                continue;

            // Tank bars are forced active every frame whatever their visibility. Other damageables
            // follow their own IsVisible, and SetActive is called only when the state differs.
            if (iter.Key is TankDamage)
                iter.Value.SetActive(true);
            else if (iter.Key.IsVisible != iter.Value.activeSelf)
                iter.Value.SetActive(iter.Key.IsVisible);
        }
    }

    public void Initial()
    {
        // Straight lines through the origin: at x = 15000 the normal curve gives 4 and the
        // periscope curve gives 1.
        mHpHeightCurve = AnimationCurve.Linear(0.0f, 0.0f, 30000.0f, 8.0f);
        mPeriscopeHpHeightCurve = AnimationCurve.Linear(0.0f, 0.0f, 30000.0f, 2.0f);
    }

    /// <summary>
    /// The check for an existing bar and for the local tank's own behaviour runs only while a local
    /// tank exists.
    /// </summary>
    public void AddHpBar(DamageBehaviour db)
    {
        if (MainGame.RefTank != null)
        {
            // 이미 존재하거나 내 탱크이면
            if (mHpDict.ContainsKey(db) || (db == MainGame.RefTank.DamageBehaviour))
                return;
        }

        // 객체 생성
        GameObject obj = uGUITools.AddPrefab(RectTrans, HpUIGO);
        obj.name = db.gameObject.name;

        U_HPUICtrl hpUI = obj.GetComponent<U_HPUICtrl>();
        hpUI.HpHeightCurve = mHpHeightCurve;
        hpUI.PeriscopeHpHeightCurve = mPeriscopeHpHeightCurve;

        float OffBaseHeight = 0f;
        hpUI.BaseHeight = BaseHeight + OffBaseHeight;
        hpUI.PeriscopeModeHeight = PeriscopeModeHeight + OffBaseHeight;
        hpUI.OwnerDamageBehaviour = db;

        // The link goes both ways: the bar knows its owner, and the owner can reach its bar.
        db.HPUI = hpUI;

        hpUI.NameLabel.color = MainGame.GetTeamLabelColor(db.TeamID);

        mHpDict.Add(db, obj);

        // Tanks on the local team keep their name label, but the HP part of the bar is hidden.
        if (db.TeamID == MainGame.TeamID && db is TankDamage)
            hpUI.HPContainer.Hide();
    }

    /// <summary>
    /// Behaviours without a bar are ignored, so repeated calls do nothing.
    /// </summary>
    public void RemoveHpBar(DamageBehaviour db)
    {
        // 찾는다
        if (!mHpDict.ContainsKey(db))
            return;

        // object 파괴
        Destroy(mHpDict[db]);

        // 딕셔너리에서 제거
        mHpDict.Remove(db);
    }

    public void SetFlag(DamageBehaviour db)
    {
        if (mHpDict.ContainsKey(db))
            mHpDict[db].GetComponent<EnemyHPUICtrl>().SetFlag();
    }

    /// <summary>
    /// Only the local player's attacks count. Any positive damage raises the local tank's HitNum
    /// even if the target has no bar or is hidden. A label appears only for a visible enemy that
    /// has a bar, and zero damage still shows "0".
    /// </summary>
    public void HpDamage(DamageBehaviour db, int damage, bool isMyAttack)
    {
        if (!isMyAttack)
            return;

        if (damage > 0)
        {
            MainGame.RefTank.HitNum++;
        }

        // 체력 바를 가지고 있으면
        if (mHpDict.ContainsKey(db) && db.IsVisible)
        {
            GameObject obj = mHpDict[db];

            if (db.TeamID == MainGame.TeamID)
                return;

            AttactLabelShow(db.Trans.position, damage.ToString());
        }
    }

    /// <summary>
    /// A label appears only for a visible behaviour on the local team that has a bar.
    /// </summary>
    public void HpRecovery(DamageBehaviour db, int recovery, bool isMyAttack)
    {
        // 체력 바를 가지고 있으면
        if (mHpDict.ContainsKey(db) && db.IsVisible)
        {
            GameObject obj = mHpDict[db];

            if (db.TeamID != MainGame.TeamID)
                return;

            OnRecoveryLabelShow(db.Trans.position, recovery.ToString());
        }
    }

    /// <summary>
    /// Takes a finished label from mDamages or creates one and adds it. The panel is hidden first,
    /// and then AttactShow gets the position, text and duration.
    /// </summary>
    public void AttactLabelShow(Vector3 targetPos, string msg)
    {
        DamageHUD damageHUD = GetDamageHUD();
        if (damageHUD == null)
        {
            damageHUD = uGUITools.AddPrefab(UGUISingleton<U_ScreenIconContainer>.Instance.DamageContainer, DamagePrefab).GetComponent<DamageHUD>();
            mDamages.Add(damageHUD);
        }

        if (damageHUD != null && UGUISingleton<U_ScreenIconContainer>.Instance != null && UGUISingleton<U_ScreenIconContainer>.Instance.DamageContainer != null)
        {
            damageHUD.SelfPanel.IsVisible = false;
        }

        float timer;
        if (TankCamera.Instance != null && TankCamera.Instance.PeriscopeMode)
        {
            timer = 2f;
        }
        else
        {
            // The duration shrinks with distance: 2 − d/100, clamped to [1, 2]. For d = 50 it is
            // 1.5 s, and for d ≥ 100 it is 1 s. In periscope mode it stays at 2 s.
            float tempTimer = 2f - Vector3.Distance(MainGame.RefTank.Trans.position, targetPos) / 100f;
            timer = Mathf.Clamp(tempTimer, 1f, 2f);
        }

        damageHUD.name = string.Format("damageHUD:[{0}]", msg);
        damageHUD.AttactShow(targetPos, msg, timer);
    }

    public void OnRecoveryLabelShow(Vector3 targetPos, string msg)
    {
        RecoveryHUD recoveryHUD = GetRecoveryHUD();
        if (recoveryHUD == null)
        {
            recoveryHUD = uGUITools.AddPrefab(UGUISingleton<U_ScreenIconContainer>.Instance.DamageContainer, RecoveryPrefab).GetComponent<RecoveryHUD>();
            mRecovery.Add(recoveryHUD);
        }

        if (recoveryHUD != null && UGUISingleton<U_ScreenIconContainer>.Instance != null && UGUISingleton<U_ScreenIconContainer>.Instance.DamageContainer != null)
        {
            recoveryHUD.SelfPanel.IsVisible = false;
        }

        float timer;
        if (TankCamera.Instance != null && TankCamera.Instance.PeriscopeMode)
        {
            timer = 2f;
        }
        else
        {
            float tempTimer = 2f - Vector3.Distance(MainGame.RefTank.Trans.position, targetPos) / 100f;
            timer = Mathf.Clamp(tempTimer, 1f, 2f);
        }

        // The object name carries a "+" prefix, while AttachShow receives the bare number.
        recoveryHUD.name = string.Format("recoveryHUD:[{0}]", "+" + msg);
        recoveryHUD.AttachShow(targetPos, msg, timer);
    }

    /// <summary>
    /// Returns a pooled or new countdown HUD with its panel hidden but not started, so the caller
    /// drives it. fireTank is used only in the object name.
    /// </summary>
    public CountdownHUD GetCountdownHUD(string fireTank)
    {
        CountdownHUD countdownHUD = GetCountdownHUD();
        if (countdownHUD == null)
        {
            countdownHUD = uGUITools.AddPrefab(UGUISingleton<U_ScreenIconContainer>.Instance.DamageContainer, CountdownPrefab).GetComponent<CountdownHUD>();
            mCountdown.Add(countdownHUD);
        }

        if (countdownHUD != null && UGUISingleton<U_ScreenIconContainer>.Instance != null && UGUISingleton<U_ScreenIconContainer>.Instance.DamageContainer != null)
        {
            countdownHUD.SelfPanel.IsVisible = false;
        }

        countdownHUD.name = string.Format("countdownHUD:[{0}]", fireTank);
        return countdownHUD;
    }

    /// <summary>
    /// Does nothing until the singleton exists. Each player entry is checked against every tank
    /// bar, matched by account, so the cost is players × bars.
    /// </summary>
    public static void SetAccountPingTime(List<U_BattleInfoInGame.PlayerData> date)
    {
        if (UGUISingleton<U_ScreenIconContainer>.Instance != null)
        {
            var hpDict = UGUISingleton<U_ScreenIconContainer>.Instance.mHpDict;

            foreach (var data in date)
            {
                foreach (var iter in hpDict)
                {
                    TankDamage instance = iter.Key as TankDamage;

                    if (instance != null)
                    {
                        if (instance.TankBehaviour.Account == data.Account)
                        {
                            instance.UpdatePingTime(data.PingTime);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first finished label in list order, or null when the list is empty or every
    /// label is still playing, which makes the caller create a new one.
    /// </summary>
    DamageHUD GetDamageHUD()
    {
        for (int i = 0; i < mDamages.Count; ++i)
        {
            if (mDamages[i].IsDone)
                return mDamages[i];
        }
        return null;
    }

    RecoveryHUD GetRecoveryHUD()
    {
        for (int i = 0; i < mRecovery.Count; ++i)
        {
            if (mRecovery[i].isDone)
                return mRecovery[i];
        }
        return null;
    }

    CountdownHUD GetCountdownHUD()
    {
        for (int i = 0; i < mCountdown.Count; ++i)
        {
            if (mCountdown[i].isDone)
                return mCountdown[i];
        }
        return null;
    }
}
