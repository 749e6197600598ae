/*
 * Plays back a scripted two-team tank battle and then hands control back to Tactics. Awake resets
 * the camera animator triggers, opens the battle UI, loads the script queue, spawns every tank and
 * starts RunBattleScript. That coroutine goes through team 0's intro, team 1's intro, the battle
 * phase, one final exchange and the result step, firing a camera trigger at each step. The shared
 * mSkip flag cuts waits short: SkipStep sets it from the UI skip button or when an intro area
 * animation completes, and StopSkip clears it. mScripts is consumed in turn: the battle phase
 * dequeues all but the last script, SetDriverFinalUI drains any leftovers, and the final exchange
 * plays the last one.
 */
using Ixvirex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Tactics/Perform/TacticPerformManager")]
public class TacticPerformManager : MonoSingleton<TacticPerformManager>
{
    /// <summary>
    /// Camera animator trigger hashes; SetBattleStep fires one of these when each step begins.
    /// </summary>
    private static readonly int HASH_AREA_0 = Animator.StringToHash("Camera1");
    private static readonly int HASH_AREA_1 = Animator.StringToHash("Camera2");
    private static readonly int HASH_AREA_BATTLE = Animator.StringToHash("Camera3");
    private static readonly int HASH_AREA_WIN = Animator.StringToHash("Camera4");

    private static readonly int HASH_CAMERA_FIGHT = Animator.StringToHash("Camera3Fight");

    /// <summary>
    /// Voice clips indexed by team; PlayOS picks one entry of the team's row at random.
    /// </summary>
    private static readonly string[][] OS_ARRAY = new string[][]
    {
        new string[] {"OS_battleStations", "OS_promationToFire"},
        new string[] {"OS_forReady", "OS_promationToFire2"}
    };
    /// <summary>
    /// Seconds between consecutive scripts in PlayBattleScript, unless a skip ends the wait early.
    /// </summary>
    private const float SCRIPT_INTERVAL = 0.5f;
    private const string BG_MUSIC_ID = "TacticBattle_OGG";

    [SerializeField]
    private SituationManager m_SituationMgr;

    /// <summary>
    /// Index 0 and 1 are the teams, and each dictionary is keyed by the tank's SeatId; script data
    /// addresses tanks through this pair.
    /// </summary>
    private List<Dictionary<int, TankUnit>> mTankList;
    public List<Dictionary<int, TankUnit>> TankList { get { return mTankList; } }
    /// <summary>
    /// Flat list of every spawned tank in both teams, used for bulk resets and alive checks.
    /// </summary>
    private List<TankUnit> mTanks;
    /// <summary>
    /// Must be filled before InitTanks, because SpawnTank copies each tank's own scripts out of
    /// this queue.
    /// </summary>
    private Queue<TacticsPerformDatabase.ScriptData> mScripts;

    private Animator mAni;
    private TacticBattleUIManager mBattleUIMgr;
    /// <summary>
    /// Set by SkipStep, read by WaitSeconds, WaitForCheckPoint and the AnimStep loops, and cleared
    /// by StopSkip.
    /// </summary>
    private bool mSkip;
    private BattleStep mBattleStep;

    private bool BattleEnd { get { return mBattleStep == BattleStep.Result; } }

    private GameObject mTankContainer;
    private TacticStage mTacticStage;
    public TacticStage TacticStageMgr
    {
        get
        {
            // Found lazily by scene search; the first access is in Awake when subscribing to
            // AreaAnimComplete.
            if (mTacticStage == null)
            {
                mTacticStage = FindObjectOfType<TacticStage>();
            }
            return mTacticStage;
        }
    }

    private Camera mMainCam;
    public Camera MainCam
    {
        get
        {
            if (mMainCam == null)
            {
                // Takes the first Camera under TacticStage and strips the DfGUIMask layers from
                // its culling mask, only on first access.
                mMainCam = TacticStageMgr.GetComponentInChildren<Camera>();
                mMainCam.cullingMask = Layers.ExcludeLayer(mMainCam.cullingMask, Layers.DfGUIMask);
            }
            return mMainCam;
        }
    }

    #region UnityBehavior
    protected override void Awake()
    {
        base.Awake();

        EffectMaker.SetLoader(new ResourcesLoader());
        TacticBulletFactory.InitFactory();
        // Subscribed before BattleInit so the intro area animations can end WaitForCheckPoint
        // through OnAreaAnimComplete.
        TacticStageMgr.AreaAnimComplete += OnAreaAnimComplete;

        BattleInit();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    #endregion

    #region Init
    private void BattleInit()
    {
        mAni = TacticStageMgr.CamAni;
        // Clears leftover triggers so no stale trigger fires a camera transition before
        // SetBattleStep sets the intended one.
        mAni.ResetTrigger(HASH_AREA_0);
        mAni.ResetTrigger(HASH_AREA_1);
        mAni.ResetTrigger(HASH_AREA_BATTLE);
        mAni.ResetTrigger(HASH_AREA_WIN);
        mAni.ResetTrigger(HASH_CAMERA_FIGHT);

        PlayMusic();
        mBattleUIMgr = InstanceBattleUI();
        // Routes the UI skip button to SkipStep, which acts according to the current mBattleStep.
        mBattleUIMgr.SkipEvent += SkipStep;
        mBattleUIMgr.Open();
        // The button stays hidden until a step calls ShowSkipBtn.
        HideSkipBtn();
        mScripts = TacticsPerformDatabase.GetBattleScripts();

        InitTanks();
        // The situation manager receives the flat tank list after both teams are spawned.
        m_SituationMgr.SetParam(mTanks);
        StartCoroutine(RunBattleScript());
    }

    private static TacticBattleUIManager InstanceBattleUI()
    {
        // Instantiates the PerformCanvas prefab from Resources and returns its
        // TacticBattleUIManager component.
        GameObject uiGo = Instantiate(Resources.Load("Tactics/Prefabs/PerformCanvas")) as GameObject;
        return uiGo.GetComponent<TacticBattleUIManager>();
    }

    private void InitTanks()
    {
        mTankContainer = new GameObject("TankContainer");
        mTankList = new List<Dictionary<int, TankUnit>>();
        mTankList.Add(new Dictionary<int, TankUnit>());
        mTankList.Add(new Dictionary<int, TankUnit>());

        mTanks = new List<TankUnit>();

        // Exactly two teams, 0 and 1, each read from TacticsPerformDatabase.
        for (int team = 0; team < 2; team++)
        {
            TacticsPerformDatabase.TeamData teamData = TacticsPerformDatabase.GetTeamData(team);
            foreach (TacticsPerformDatabase.TacticTankInfo tankInfo in teamData.TankInfos)
            {
                TankUnit tankUnit = SpawnTank(tankInfo);
                tankUnit.OnDamaged += OnTankDamaged;
                // Dictionary.Add throws if two tanks in one team share a SeatId.
                mTankList[team].Add(tankInfo.SeatId, tankUnit);
                mTanks.Add(tankUnit);
            }
        }
    }
    #endregion
    #region Event
    /// <summary>
    /// Runs for every damage event. The blood bar always refreshes, the shake flag controls both
    /// the damage number and the HUD shake, and a dead tank instead loses its HUD and gets driver
    /// noise.
    /// </summary>
    private void OnTankDamaged(TankUnit tankUnit, bool shake, int damage)
    {
        TacticsPerformDatabase.TacticTankInfo tankInfo = tankUnit.TankInfo;
        int team = tankInfo.Team;
        int seat = tankInfo.SeatId;
        TankBloodUpdate(team, seat);
        if (shake)
        {
            ShowDamage(tankUnit.AimedPoint, damage);
        }
        if (tankUnit.IsAlive)
        {
            if (shake) PlayDamageShake(team, seat);
        }
        else
        {
            RemoveTankHUD(team, seat);
            SetDriverNoise(team, seat);
        }
    }

    /// <summary>
    /// Areas 0 and 1 are the team intros; their animation finishing acts like a skip and ends
    /// WaitForCheckPoint. Other area IDs are ignored.
    /// </summary>
    private void OnAreaAnimComplete(int areaID)
    {
        if (areaID == 0 || areaID == 1)
        {
            SkipStep();
        }
    }
    #endregion

    /// <summary>
    /// Polls each frame until mSkip is set, then clears it so the next step does not start out
    /// skipped. A team intro ends only through this.
    /// </summary>
    private IEnumerator WaitForCheckPoint()
    {
        while (!mSkip)
        {
            yield return null;
        }

        StopSkip();
    }

    #region Performance
    private IEnumerator RunBattleScript()
    {
        // 準備戰場
        yield return StartCoroutine(WaitSceneReady());
        //0隊入場
        yield return StartCoroutine(WaitTeamIntro(0, 0, HASH_AREA_0));
        //1隊入場
        yield return StartCoroutine(WaitTeamIntro(1, 1, HASH_AREA_1));
        //戰鬥動畫
        yield return StartCoroutine(WaitForBattle(2));
        // Runs after WaitForBattle has cleared mSkip, so a skip during the battle does not also
        // skip the final exchange.
        yield return StartCoroutine(PlayLastBattleScript());
        yield return StartCoroutine(WaitProcessEnd());
    }

    /// <summary>
    /// Plays scripts while more than one remains, so the last is kept for PlayLastBattleScript. For
    /// example, 5 queued scripts play 4 times at 0.5 s intervals and leave 1. A skip stops the
    /// loop, and SetDriverFinalUI handles the leftovers.
    /// </summary>
    private IEnumerator PlayBattleScript()
    {
        SetFightAnimatorStep();
        while (mScripts.Count > 1 && !mSkip)
        {
            PlaySingleBattleScript(mScripts.Dequeue());
            yield return StartCoroutine(WaitSeconds(SCRIPT_INTERVAL));
        }
        if (!mSkip)
        {
            // The short tail pause only happens when the loop ran to completion.
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Ends the battle and plays the last queued script as a close-up exchange, then shows the
    /// result.
    /// </summary>
    private IEnumerator PlayLastBattleScript()
    {
        SetBattleStep(BattleStep.LastBattle, HASH_AREA_WIN);
        ShowSkipBtn();
        RemoveBathArrangeEffect();
        RemoveUseDamageHUD();
        StopDamaged();
        // Drains the queue down to one script without firing, so HUD life values reflect every
        // skipped hit.
        SetDriverFinalUI();
        SetFinalPower();
        //奇怪的戰鬥跳過
        if (mScripts.Count == 0)
        {
            // With no script left, the method returns here and the result tween never plays.
            yield break;
        }
        TacticsPerformDatabase.ScriptData scriptData = mScripts.Dequeue();
        // The indexer throws if the script names a team or seat with no tank, unlike the
        // TryGetValue lookups elsewhere.
        TankUnit atkTank = mTankList[scriptData.AtkTeam][scriptData.AtkId];
        TankUnit dmgTank = mTankList[scriptData.DmgTeam][scriptData.DmgId];
        TacticsPerformDatabase.TacticBattleResultInfo resultInfo = TacticsPerformDatabase.GetResultInfo();
        int resultType = resultInfo.ResultType;
        // Both tanks use area 3 seat 0, but SetTankSeat picks spawn points by each tank's own
        // team, so they go to different points.
        int area = 3;
        int seat = 0;
        SetTankSeat(area, seat, atkTank);
        SetTankSeat(area, seat, dmgTank);
        atkTank.ResetGun();
        dmgTank.ResetGun();
        atkTank.SetAimTarget(dmgTank);
        dmgTank.SetAimTarget(atkTank);

        // Step timeline: fire at 2 s, result UI 1 s later, then a 2 s hold. A skip stops the loop
        // before any remaining action runs.
        List<AnimStep> funcList = new List<AnimStep>();
        AnimStep finalAniStep = new AnimStep
        {
            DelayTime = 2f,
            ExecuteFunc = () => PlaySingleBattleScript(scriptData)
        };
        AnimStep resultAniStep = new AnimStep
        {
            DelayTime = 1f,
            ExecuteFunc = PlayTeamInfoTweenOut
        };
        // Multicast delegate: the team info tween-out, result tween-in and both HUD removals run
        // in the order they were added.
        resultAniStep.ExecuteFunc += () => PlayResultTweenIn(resultType);
        resultAniStep.ExecuteFunc += RemoveAllTankHUD;
        resultAniStep.ExecuteFunc += RemoveUseDamageHUD;

        // Has no action and only holds the result on screen for its delay.
        AnimStep babylonAniStep = new AnimStep
        {
            DelayTime = 2f
        };
        funcList.Add(finalAniStep);
        funcList.Add(resultAniStep);
        funcList.Add(babylonAniStep);

        foreach (AnimStep step in funcList)
        {
            yield return StartCoroutine(WaitSeconds(step.DelayTime));

            if (mSkip)
            {
                break;
            }

            if (step.ExecuteFunc != null)
            {
                step.ExecuteFunc();
            }
        }
    }

    /// <summary>
    /// One timed step: wait DelayTime (cut short by a skip), then run ExecuteFunc if it is not
    /// null.
    /// </summary>
    public class AnimStep
    {
        public System.Action ExecuteFunc;
        public float DelayTime;
    }

    /// <summary>
    /// Does nothing if either tank is missing from its team dictionary. Otherwise the attacker
    /// fires, and the target gets the script's remaining HP, its damage and the distance between
    /// the two tanks.
    /// </summary>
    private void PlaySingleBattleScript(TacticsPerformDatabase.ScriptData scriptData)
    {
        int atkTeam = scriptData.AtkTeam;
        int dmgTeam = scriptData.DmgTeam;
        int atkId = scriptData.AtkId;
        int dmgId = scriptData.DmgId;

        TankUnit atkTank;
        if (!mTankList[atkTeam].TryGetValue(atkId, out atkTank))
        {
            return;
        }

        TankUnit dmgTank;
        if (!mTankList[dmgTeam].TryGetValue(dmgId, out dmgTank))
        {
            return;
        }

        atkTank.Fire(dmgTank);
        dmgTank.Damaged(scriptData.RemainHp, scriptData.Damage, Vector3.Distance(atkTank.TankTs.position, dmgTank.TankTs.position));
    }

    /// <summary>
    /// Returns at once if the Result step was already reached; otherwise it shows the loading
    /// panel, waits 1 s, releases the held map bundles and restarts Tactics.
    /// </summary>
    private IEnumerator WaitProcessEnd()
    {
        if (BattleEnd)
        {
            yield break;
        }

        SetBattleStep(BattleStep.Result);
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.Show(Localization2.GetLang("cnt001"), false);
        yield return new WaitForSeconds(1f);
        TacticSceneLoader.RemoveBundleList();
        MonoSingleton<Tactics>.Instance.Begin();
    }
    #endregion
    #region Wait State
    /// <summary>
    /// Waits 3 s, then hides the loading panel that TacticSceneLoader showed while loading the map.
    /// </summary>
    private IEnumerator WaitSceneReady()
    {
        //轉場緩衝時間
        yield return new WaitForSeconds(3f);
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.Hide();
    }

    /// <summary>
    /// Places the team's tanks in the given area, plays its intro tween and a voice line, then
    /// waits for a skip or for the area animation to finish.
    /// </summary>
    private IEnumerator WaitTeamIntro(int area, int team, int hash)
    {
        SetBattleStep(team == 0 ? BattleStep.TeamIntro0 : BattleStep.TeamIntro1, hash);
        SetTeamIntroSeat(area, team);
        PlayIntroTween(team, true);
        PlayOS(team);

        // Short delay so the driver HUD tweens in after the intro tween has started.
        yield return new WaitForSeconds(0.1f);
        PlayTankDriverHUD(team, true);
        ShowSkipBtn();

        yield return StartCoroutine(WaitForCheckPoint());
    }

    private IEnumerator WaitForBattle(int area)
    {
        SetBattleStep(BattleStep.Battle, HASH_AREA_BATTLE);
        SetBathTankSeat(area);
        CreateAllTankHUD();
        ShowSkipBtn();
        yield return StartCoroutine(WaitAnimationUI());
        yield return StartCoroutine(PlayBattleScript());
        // Clears any skip left by WaitAnimationUI or PlayBattleScript before PlayLastBattleScript
        // starts waiting.
        StopSkip();
    }

    /// <summary>
    /// Moves each tank to the spawn point at its own SeatId in the given area.
    /// </summary>
    private void SetBathTankSeat(int area)
    {
        for (int team = 0; team < mTankList.Count; team++)
        {
            Dictionary<int, TankUnit> tankDict = GetTeamDict(team);
            foreach (TankUnit tankUnit in tankDict.Values)
            {
                TacticsPerformDatabase.TacticTankInfo tankInfo = tankUnit.TankInfo;
                int seatId = tankInfo.SeatId;
                SetTankSeat(area, seatId, tankUnit);
            }
        }
    }

    /// <summary>
    /// Actions fire at 0, 1.5, 3.5 and 4.5 s, and the phase ends at 6.5 s. A skip here leaves mSkip
    /// set, so PlayBattleScript then plays no scripts.
    /// </summary>
    private IEnumerator WaitAnimationUI()
    {
        List<AnimStep> funcList = new List<AnimStep>
        {
            new AnimStep {ExecuteFunc = PlayTeamInfoTweenIn},
            new AnimStep {DelayTime = 1.5f, ExecuteFunc = PlayBathArrangeEffect},
            new AnimStep {DelayTime = 2f, ExecuteFunc = PlayBothDriverAdditionTween},
            new AnimStep {DelayTime = 1f, ExecuteFunc = AllTankAimTarget},
            new AnimStep {DelayTime = 2f}
        };

        foreach (AnimStep step in funcList)
        {
            yield return StartCoroutine(WaitSeconds(step.DelayTime));
            if (mSkip)
            {
                break;
            }

            if (step.ExecuteFunc != null)
            {
                step.ExecuteFunc();
            }
        }
    }

    /// <summary>
    /// Every step change resets all tanks and hides the skip button; a hash of -1 (the default)
    /// fires no camera trigger.
    /// </summary>
    private void SetBattleStep(BattleStep step, int hash = -1)
    {
        mBattleStep = step;
        SetAllTankStopFollow();
        HideSkipBtn();
        if (hash != -1)
        {
            mAni.SetTrigger(hash);
        }
    }

    /// <summary>
    /// Listed in playback order; None is the value until the first SetBattleStep.
    /// </summary>
    public enum BattleStep
    {
        None,
        TeamIntro0,
        TeamIntro1,
        Battle,
        LastBattle,
        Result
    }

    private void SetFightAnimatorStep()
    {
        mAni.SetTrigger(HASH_CAMERA_FIGHT);
    }

    /// <summary>
    /// Seats are numbered 0, 1, 2… in the dictionary's enumeration order, not by SeatId.
    /// </summary>
    private void SetTeamIntroSeat(int area, int team)
    {
        Dictionary<int, TankUnit> tankDict = GetTeamDict(team);
        int seat = 0;
        foreach (TankUnit tankUnit in tankDict.Values)
        {
            SetTankSeat(area, seat, tankUnit);
            seat++;
        }
    }

    private void SetAllTankStopFollow()
    {
        foreach (TankUnit tank in mTanks)
        {
            tank.ResetTank();
        }
    }

    /// <summary>
    /// Applies each drained script's remaining HP and damage to its target without playing the
    /// shot. Missing tanks are skipped, and exactly one script is left when the queue had any.
    /// </summary>
    private void SetDriverFinalUI()
    {
        while (mScripts.Count > 1)
        {
            TacticsPerformDatabase.ScriptData scriptData = mScripts.Dequeue();

            TankUnit tankUnit;
            if (mTankList[scriptData.DmgTeam].TryGetValue(scriptData.DmgId, out tankUnit))
            {
                tankUnit.RefreshRemainLife(scriptData.RemainHp, scriptData.Damage);
            }
        }
    }

    /// <summary>
    /// A seat beyond the area's spawn points leaves the tank's follow target unchanged.
    /// </summary>
    private void SetTankSeat(int area, int seat, TankUnit tankUnit)
    {
        TacticsPerformDatabase.TacticTankInfo tankInfo = tankUnit.TankInfo;
        int team = tankInfo.Team;
        Transform[] spawns = TacticStageMgr.Area[area].TeamSpawns[team].SpawnPoints;
        if (seat < spawns.Length)
        {
            tankUnit.AssignFollow(spawns[seat]);
        }
    }
    #endregion
    #region UI Event
    /// <summary>
    /// This and the following methods forward to the battle UI manager.
    /// </summary>
    private void CreateAllTankHUD()
    {
        mBattleUIMgr.CreateAllTankHUD();
    }

    private void TankBloodUpdate(int team, int seat)
    {
        mBattleUIMgr.TankBloodUpdate(team, seat);
    }

    private void RemoveTankHUD(int team, int seat)
    {
        mBattleUIMgr.RemoveTankHUD(team, seat);
    }

    private void RemoveAllTankHUD()
    {
        mBattleUIMgr.RemoveAllTankHUD();
    }

    private void PlayTankDriverHUD(int team, bool tweenIn)
    {
        mBattleUIMgr.PlayTankDriverHUD(team, tweenIn);
    }

    private void PlayIntroTween(int team, bool tweenIn)
    {
        mBattleUIMgr.PlayIntroTween(team, tweenIn);
    }

    private void RemoveTerrainEffect(int team)
    {
        mBattleUIMgr.RemoveTerrainEffect(team);
    }

    private void PlayBathArrangeEffect()
    {
        mBattleUIMgr.PlayBathArrangeEffect();
    }

    private void RemoveBathArrangeEffect()
    {
        mBattleUIMgr.RemoveBathArrangeEffect();
    }

    private void RemoveUseDamageHUD()
    {
        mBattleUIMgr.RemoveUseDamageHUD();
    }

    private void PlayTeamInfoTweenIn()
    {
        mBattleUIMgr.PlayTeamInfoTweenIn(true);
    }

    private void PlayTeamInfoTweenOut()
    {
        mBattleUIMgr.PlayTeamInfoTweenOut();
    }

    private void PlayBothDriverAdditionTween()
    {
        mBattleUIMgr.PlayBothDriverAdditionTweenIn();
    }

    private void PlayResultTweenIn(int resultType)
    {
        mBattleUIMgr.PlayResultTweenIn(resultType);
    }

    private void PlayDamageShake(int team, int seat)
    {
        mBattleUIMgr.PlayDamageShake(team, seat);
    }

    private void SetDriverNoise(int team, int seat)
    {
        mBattleUIMgr.SetDriverNoise(team, seat);
    }

    private void SetFinalPower()
    {
        mBattleUIMgr.SetBothDriverFinalPower();
    }

    private void ShowDamage(Vector3 wPos, int damage)
    {
        mBattleUIMgr.ShowDamage(wPos, damage);
    }
    #endregion
    #region Skip

    #region Skip Items

    /// <summary>
    /// Tears down the current step's UI; mSkip is set for every step, including ones with no
    /// teardown.
    /// </summary>
    private void SkipStep()
    {
        switch (mBattleStep)
        {
            case BattleStep.TeamIntro0:
                SkipTeamIntro(0);
                break;
            case BattleStep.TeamIntro1:
                SkipTeamIntro(1);
                break;
            case BattleStep.Battle:
                SkipBattle();
                break;
        }

        mSkip = true;
    }

    private void SkipTeamIntro(int team)
    {
        PlayTankDriverHUD(team, false);
        PlayIntroTween(team, false);
        RemoveTerrainEffect(team);
    }

    private void SkipBattle()
    {
        mBattleUIMgr.PlayTeamInfoTweenIn(false);
    }

    /// <summary>
    /// Shows the button from a coroutine after the delay; a SetBattleStep in between hides it only
    /// until that coroutine runs.
    /// </summary>
    private void ShowSkipBtn(float delay = 0f)
    {
        StartCoroutine(DelayShowSkipBtn(delay));
    }

    private IEnumerator DelayShowSkipBtn(float delay)
    {
        yield return new WaitForSeconds(delay);
        mBattleUIMgr.SetSkipBtnDisplay(true);
    }

    private void HideSkipBtn()
    {
        mBattleUIMgr.SetSkipBtnDisplay(false);
    }

    private void StopDamaged()
    {
        foreach (TankUnit tank in mTanks)
        {
            tank.StopDamaged();
        }
    }
    #endregion

    private void StopSkip()
    {
        mSkip = false;
    }

    /// <summary>
    /// Uses scaled Time.time and returns early when mSkip is set, without clearing it.
    /// </summary>
    private IEnumerator WaitSeconds(float seconds)
    {
        float startTime = Time.time;
        while (!mSkip && Time.time - startTime < seconds)
        {
            yield return null;
        }
    }
    #endregion
    #region Tank
    /// <summary>
    /// Only living tanks choose a new target.
    /// </summary>
    private void AllTankAimTarget()
    {
        List<TankUnit> tankList = GetAliveTankList();
        foreach (TankUnit tank in tankList)
        {
            tank.SetNextTarget();
        }
    }
    #endregion
    #region Data
    private Dictionary<int, TankUnit> GetTeamDict(int team)
    {
        return mTankList[team];
    }

    /// <summary>
    /// The tank gets the opposite team's dictionary as its pool of targets.
    /// </summary>
    private Dictionary<int, TankUnit> GetAnotherTeamDict(int team)
    {
        return mTankList[TacticsPerformDatabase.GetAnotherTeam(team)];
    }

    /// <summary>
    /// Creates an empty GameObject under TankContainer, adds a TankUnit, hands it its own scripts
    /// and the enemy team, then moves it to its waiting point.
    /// </summary>
    private TankUnit SpawnTank(TacticsPerformDatabase.TacticTankInfo tankInfo)
    {
        Queue<TacticsPerformDatabase.ScriptData> ownAttackScript = GetOwnAttackScript(tankInfo);
        int team = tankInfo.Team;
        int seatId = tankInfo.SeatId;
        GameObject tankGo = new GameObject("unknow tank");
        GameObjectTools.AddChild(mTankContainer, tankGo, true, true);
        TankUnit tankUnit = tankGo.AddComponent<TankUnit>();
        tankUnit.SetParam(tankInfo, ownAttackScript, GetAnotherTeamDict(tankInfo.Team));
        tankUnit.MoveAwaitPoint();
        return tankUnit;
    }

    /// <summary>
    /// Copies scripts whose ID matches the tank's ID, in queue order; mScripts itself is left
    /// unchanged.
    /// </summary>
    private Queue<TacticsPerformDatabase.ScriptData> GetOwnAttackScript(TacticsPerformDatabase.TacticTankInfo tankInfo)
    {
        Queue<TacticsPerformDatabase.ScriptData> ownAttackScript = new Queue<TacticsPerformDatabase.ScriptData>();
        foreach (TacticsPerformDatabase.ScriptData scriptData in mScripts)
        {
            if (scriptData.ID == tankInfo.ID)
            {
                ownAttackScript.Enqueue(scriptData);
            }
        }
        return ownAttackScript;
    }

    private List<TankUnit> GetAliveTankList()
    {
        List<TankUnit> aliveList = new List<TankUnit>();
        foreach (TankUnit tankUnit in mTanks)
        {
            if (tankUnit.IsAlive)
            {
                aliveList.Add(tankUnit);
            }
        }
        return aliveList;
    }
    #endregion
    #region Sound
    private static void PlayOS(int team)
    {
        string[] OSs = OS_ARRAY[team];
        // Random.Range with ints excludes the upper bound, so every index of the row can be
        // picked.
        string os = OSs[Random.Range(0, OSs.Length)];
        SoundMgr.PlaySfx2D(os);
    }

    private void PlayMusic()
    {
        SoundMgr.PlayMusicFadeIn(BG_MUSIC_ID, true, 0.75f);
    }
    #endregion
}
