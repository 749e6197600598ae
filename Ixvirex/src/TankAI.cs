/*
 * Drives a computer-controlled tank each frame: Update recomputes Behaviour from the current
 * attack target and the tank's HP, then PracticeBehaviour turns it into gun rotation, firing and
 * movement. Movement uses one of two modes chosen by NewControl: a NavMeshAgent that steers the
 * tank, or direct input to the tank's MoveBehaviour along MoveDir, with a coroutine that backs the
 * tank out when it stalls. Every three seconds CheckAIPattern asks the static AIAct strategy for a
 * pattern ID based on team scores, and SetTankAILevel copies that row's timing, accuracy, speed
 * and search settings into the fields the other methods read. Firing cadence is gated by
 * coroutines that set and clear flags. Damage events from the owned Tank feed aggro.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 行為腳本
/// </summary>
public class TankAI : AI
{
    /// <summary>
    /// While true, IsMoveToItem holds even without a live item, so a shot never sends the tank to
    /// an AI path point, and Move re-aims at any live target item every frame; the shown code never
    /// assigns it.
    /// </summary>
    public bool FirstRunToSceneItem = true;
    /// <summary>
    /// Filled from the AutoFind column (1 means on); while false, CanFindNextItem is false and
    /// items are searched only when the tank is not already heading to one.
    /// </summary>
    public bool AutoFindSceneItem = true;
    public string AIActID;
    public float SpFireTime = 3.0f;
    /// <summary>
    /// Chance out of 10000 for the special gun: CoRandomSpFire fires when SpFireRate &gt;=
    /// Random.Range(0, 10000), an integer in 0..9999, so 5000 passes for draws 0..5000, which is
    /// 5001 of 10000 cases.
    /// </summary>
    public float SpFireRate = 5000;
    public float HitRate;
    /// <summary>
    /// Radius handed to the item search in FindSceneItem.
    /// </summary>
    public float FindItemRadius = 50;
    /// <summary>
    /// Item ShowType values queued or skipped by the item search; Awake replaces both lists with
    /// empty ones, discarding any inspector values.
    /// </summary>
    public List<int> QueueFindItemType;
    public List<int>IgnoredItemType;
    private Tank mRefTank;
    /// <summary>
    /// AIAct表AI設定
    /// </summary>
    private Dictionary<string, AIAct2Element> mUseAIActElement = new Dictionary<string, AIAct2Element>();
    /// <summary>
    /// True while CoWaitMainGunFire waits GunFireTime seconds; while it is set, Accatk makes no
    /// main-gun decision, so at most one shot or chase order happens per wait.
    /// </summary>
    private bool mStartWaitMainGunFire;

    /// <summary>
    /// Set by the random roll in CoRandomSpFire and consumed by Accatk, which fires the special gun
    /// once and clears it.
    /// </summary>
    private bool mDoSPFire;
    private bool mStartRandomSpFire;
    private bool mFireStand;
    /// <summary>
    /// Stops Accatk from re-issuing the chase destination every frame; CoWaitFindTarget clears it
    /// 0.5 s after a chase starts, and a valid shot clears it at once.
    /// </summary>
    private bool mFindTarget;
    /// <summary>
    /// Records whether the previous Move ran under BuffSystem.Control, so a wander destination is
    /// chosen on entry and the real TargetPostion is restored exactly once on exit.
    /// </summary>
    private bool mControlBuffed;
    /// <summary>
    /// Ensures only one CoCheckJammedPostion runs at a time.
    /// </summary>
    private bool mCheckJammed;
    /// <summary>
    /// One strategy object shared by all TankAI instances; the first Awake creates it and OnDestroy
    /// releases it once no TankAI remains.
    /// </summary>
    private static GetAIAct AIAct = null;
    /// <summary>
    /// Captured from TankInfo in SetTankAILevel as the denominators of MoveSpeedRatio and
    /// RotaionSpeedRatio; until then they stay 0 and both ratios return 1. Example: TankInfo.Speed
    /// 10 with a current MaxSpeed of 12 gives a ratio of 1.2.
    /// </summary>
    private float mDefaultMaxSpeed;
    private float mDefaultMaxRatotionSpeed;
    /// <summary>
    /// Agent angular speed saved at that moment; Move scales it by RotaionSpeedRatio instead of
    /// reading the agent's current value back.
    /// </summary>
    private float mDefaultAIRatotionSpeed;

    /// <summary>
    /// Creates the shared strategy only if none exists, so later tanks reuse the first one.
    /// </summary>
    private static void InitAIAct()
    {
        string path = string.Empty;
        path = "tank_Data/AI_Act.dll";
        // The strategy plugin is built into the game here (stubs/Plugins/AIAct).
        if (AIAct == null)
            AIAct = new AIActStrategy();
    }

    #region Properties
    public Tank RefTank { get { return mRefTank; } }
    public Tank TargetTank { get { return mTargetTank; } }
    public bool IsDoSPFire { get { return mDoSPFire; } }
    public bool IsStartRandomSPFire { get { return mStartRandomSpFire; } }
    public bool IsSpGunIsFire { get { return mRefTank.SpFireBehaviour.FireCheck(); } }
    public SceneItem TargetItem { get { return mTargetSceneItem; } }
    #endregion
    #region 移動相關屬性
    public bool IsUpdatePath { get { return UpdateMovePostion; } }
    /// <summary>
    /// 方便取得移動到目標點(判斷到達用)
    /// </summary>
    public override float NextToDistance { get { return mNavMeshAgent.stoppingDistance; } }
    /// <summary>
    /// Get`NavMeshAgent
    /// </summary>
    public NavMeshAgent Agent { get { return mNavMeshAgent; } }
    /// <summary>
    /// 目前移動速度與預設值的比值
    /// 為了結合 Tank TankInfo face 屬性
    /// </summary>
    public float MoveSpeedRatio { get { return (null == mRefTank || mDefaultMaxSpeed <= 0) ? 1 : (mRefTank.MaxSpeed/mDefaultMaxSpeed); } }
    /// <summary>
    /// 目前旋轉速度與預設值的比值
    /// 為了結合TankInfo face 屬性
    /// </summary>
    public float RotaionSpeedRatio { get { return (null == mRefTank || mDefaultMaxRatotionSpeed <= 0) ? 1 : (mRefTank.BodyRotateSpeed)/mDefaultMaxRatotionSpeed; } }
    #endregion
    #region 行為判斷 相關屬性
    /// <summary>
    /// 尋找的目標道具
    /// </summary>
    private SceneItem mTargetSceneItem;
    /// <summary>
    /// 攻擊目標
    /// </summary>
    private Tank mTargetTank;
    private NavMeshAgent mNavMeshAgent;
    #endregion

    #region Method
    protected override void Awake()
    {
        base.Awake();
        InitAIAct();

        // CheckAIPattern first runs after 1 s, then every 3 s, and reselects the behaviour row for
        // the current scores.
        InvokeRepeating("CheckAIPattern", 1f, 3f);
        // With NewControl on, the SetNavAgent call below leaves the agent disabled; Move and
        // Accatk still set its stoppingDistance.
        NewControl = true;
        mRefTank = GetComponent<Tank>();
        QueueFindItemType = new List<int>();
        IgnoredItemType = new List<int>();
        AutoAttack = true;
        // The agent is created at runtime; in old control mode Move later overwrites its speed and
        // angular speed each frame.
        mNavMeshAgent = gameObject.AddComponent<NavMeshAgent>();
        mNavMeshAgent.radius = 2.5f;
        mNavMeshAgent.speed = 5.5f;
        mNavMeshAgent.acceleration = 4.5f;
        mNavMeshAgent.angularSpeed = 35f;
        mNavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
        mNavMeshAgent.avoidancePriority = 50;
        SetNavAgent(false);
        // Paired with RemoveListen in OnDestroy, so the Tank's OnAttacked event drops this handler
        // when the AI goes away.
        RegisterListen();
    }

    void Update()
    {
        if (!MainGame.GameStarted) return;
        if (MainGame.GameEnded) return;
        // Dead tanks skip both behaviour evaluation and acting until Revival sets Behaviour back
        // to Idle.
        if (Behaviour == AIBehaviour.Die) return;
        UpdateBehaviour();
        PracticeBehaviour();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RemoveListen();

        // AIAct is static and shared by every TankAI, so only the last of them to go clears it
        // (base.OnDestroy has taken this one out of AIList).
        if (!AIList.Exists(ai => ai is TankAI))
            AIAct = null;
    }
    #region Register / Remove
    private void RegisterListen()
    {
        if (mRefTank != null)
        {
            mRefTank.OnAttacked += mRefTank_OnAttacked;
        }
    }

    private void RemoveListen()
    {
        if (mRefTank != null)
        {
            mRefTank.OnAttacked -= mRefTank_OnAttacked;
        }
    }
    #endregion
    #region -------------- Function Public ---------------

    /// <summary>
    /// 加入準備尋找的目標道具類型
    /// </summary>
    /// <param name="itemType"></param>
    public void AddQueueFindItemType(int itemType)
    {
        QueueFindItemType.Add(itemType);
    }

    /// <summary>
    /// 加入忽略尋找的目標道具類型
    /// </summary>
    /// <param name="ignoreditem"></param>
    public void AddIgnoredItemType(int ignoreditem)
    {
        IgnoredItemType.Add(ignoreditem);
    }
    public void Revival()
    {
        // Re-enables the agent only in old control mode, and UpdateMovePostion makes the next Move
        // push a destination again; in new control mode the rigidbody returns to physics control.
        SetNavAgent(!NewControl);
        UpdateMovePostion = true;
        Behaviour = AIBehaviour.Idle;
        if (NewControl)
            mRefTank.Rigid.isKinematic = false;
    }

    public void SetTankGroup(string group)
    {
        int groupIndex = 0;

        // A numeric group replaces the rows wholesale: "2" keeps every AIAct2Data row with Group
        // 2, keyed by Id. A non-numeric group logs an error and leaves the previous rows in place.
        if(int.TryParse(group, out groupIndex))
        {
            mUseAIActElement = new Dictionary<string, AIAct2Element>();
            foreach(var item in GameDataDownloader.AIAct2Data)
            {
                if(item.Value.Group == groupIndex)
                {
                    mUseAIActElement[item.Value.Id] = item.Value;
                }
            }
        }
        else
        {
            Debug.LogErrorFormat("Group Is Error : {0}", group);
        }
    }

    public void SetTankAILevel(string actAIID)
    {
        // Empty IDs are ignored and unknown IDs only log an error, so in both cases the tank keeps
        // its last settings.
        if (string.IsNullOrEmpty(actAIID))
            return;

        AIAct2Element actAIElement;
        if (GameDataDownloader.AIAct2Data.TryGetValue(actAIID, out actAIElement))
        {
            AIActID = actAIID;
            GunFireTime = actAIElement.GunFireTime;
            HitRate = actAIElement.HitRate;
            SpFireTime = actAIElement.SpFireTime;
            SpFireRate = actAIElement.SpFireRate;
            MoveSpeed = actAIElement.MoveSpeed;
            LockAtkPlayerDistance = actAIElement.SearchEnemy;
            FindItemRadius = actAIElement.FindItemRadius;
            // Table flags: 1 enables, any other value disables.
            AutoFindSceneItem = actAIElement.AutoFind == 1;
            AutoAttack = actAIElement.AutoAccack == 1;
            // Defaults are re-read on every call, including the 3 s pattern checks, so the ratios
            // follow the TankInfo values at that moment.
            mDefaultMaxSpeed = mRefTank.TankInfo.Speed;
            mDefaultMaxRatotionSpeed = mRefTank.TankInfo.HullTurn;
            mDefaultAIRatotionSpeed = mNavMeshAgent.angularSpeed;
        }
        else
        {
            DebugHelper.FormatLogError("表上沒有該行為 ID {0} 請 PM 確認", actAIID);
        }
    }

    public void UseNewControl(bool enabel) { NewControl = enabel; }

    public void SetNavAgent(bool enabled)
    {
        if (mNavMeshAgent != null)
        {
            // The agent runs only when it is requested and the old control mode is active;
            // NewControl overrides any request.
            mNavMeshAgent.enabled = enabled && !NewControl;
        }
    }

    void CheckAIPattern()
    {
        if (MainGame.GameEnded)
            return;

        int curTeamScore = 0 , curEnemyScore = 0;
        curTeamScore = MonoSingleton<ScoreMgr>.Instance.GetScore(mRefTank.TeamID);
        // The enemy score comes from team 0 when this tank is on team 1, and from team 1 for any
        // other TeamID.
        curEnemyScore = MonoSingleton<ScoreMgr>.Instance.GetScore((mRefTank.TeamID == 1) ? 0 : 1);
        // Scores are read first; with no strategy, the pattern and settings stay as they are.
        if (AIAct == null)
            return;
        AIActID = AIAct.GetPattern_Clinet(mUseAIActElement, U_BattleInfoBase.TotalList, AI.TankList, this , curTeamScore , curEnemyScore);

        // The strategy's ID is applied right away; SetTankAILevel ignores an empty result.
        SetTankAILevel(AIActID);
    }
    #endregion
    #region --------------- 行為實作 ---------------------

    void PracticeBehaviour()
    {
        // In Move the gun turns along the move direction; the attack states aim at the target, and
        // StandingAttack does not call Move.
        switch (Behaviour)
        {
            case AIBehaviour.None:break;
            case AIBehaviour.Idle:break;
            case AIBehaviour.Move: 
                UpdateGunDir();
                Move();
                break;
            case AIBehaviour.MoveAttack:
                Accatk();
                Move();
                break;
            case AIBehaviour.StandingAttack:
                Accatk();
                break;
            case AIBehaviour.Cover:
                break;
            case AIBehaviour.Die: Die();break;
        }
    }
    void FindSceneItem()
    {
        // 收集附近道具物件到陣列中
        var sceneItemList = AITools.SeachAroundSceneItem(Trans, FindItemRadius, Layers.SceneItemMask);
        // An empty search leaves the current target item unchanged.
        if (sceneItemList.Count > 0)
        {
            float distance = float.PositiveInfinity;
            Vector3 itemVec = Vector3.zero;
            bool isIgnored = false;
            for (int index = 0; index < sceneItemList.Count; index++)
            {
                if (!sceneItemList[index].gameObject.activeInHierarchy)
                    return;

                // Items whose ShowType is in IgnoredItemType take no part in the nearest-item
                // choice.
                isIgnored = false;
                for(int ignoreIndex = 0; ignoreIndex < IgnoredItemType.Count; ignoreIndex++)
                {
                    if (sceneItemList[index].ShowType == IgnoredItemType[ignoreIndex])
                    {
                        isIgnored = true;
                        break;
                    }
                }

                if(!isIgnored)
                {
                    Vector3 itemPosition = sceneItemList[index].transform.position;
                    float d = Vector3.Distance(Trans.position, itemPosition);
                    // Together, the three conditional assignments keep the closest item: distances
                    // of 8, 5 and then 7 leave the 5-unit item as the target.
                    mTargetSceneItem = (distance > d) ? sceneItemList[index] : mTargetSceneItem;
                    itemVec = (distance > d) ? itemPosition : itemVec;
                    distance = (distance > d) ? d : distance;
                }
            }
        }
    }

    void UpdateGunDir()
    {
        mRefTank.GunBehaviour.RotateGun(MoveDir());
    }

    /// <summary>
    /// 檢查範圍內的攻擊目標
    /// </summary>
    /// <returns></returns>
    bool CheckAccatkTarget()
    {
        // The strategy picks the target from the aggro data; without a strategy the previous
        // target remains, and a dead target counts as none.
        if(AIAct != null)
            mTargetTank = AIAct.GetTargetTank(Aggro, AI.TankList,this);
        return mTargetTank != null && mTargetTank.IsAlive;
    }
    bool IsFixedPosAttack()
    {
        return IsFixedPostion || mFireStand;
    }

    bool IsMoveToItem()
    {
        return FirstRunToSceneItem || (mTargetSceneItem != null && mTargetSceneItem.gameObject.activeInHierarchy);
    }
    bool CanFindNextItem()
    {
        return AutoFindSceneItem && (mTargetSceneItem == null || !mTargetSceneItem.gameObject.activeInHierarchy);
    }
    bool CheckFireTarget(DamageBehaviour db)
    {
        // Fire only when the turret ray hits the target itself or any damageable on another team.
        return db != null && ((db.Trans == mTargetTank.Trans) || db.TeamID != mRefTank.TeamId);
    }
    /// <summary>
    /// 移動方式 面向移動方向自動轉身
    /// </summary>
    /// <returns></returns>
    float MoveRatio()
    {
        // Slows movement by the angle between the hull and the move direction: below 45 degrees
        // the factor is cos(angle), so 30 degrees gives about 0.87; from 45 degrees up it is fixed
        // at cos 75, about 0.26.
        float angle = Vector3.Angle(Trans.forward, MoveDir());

        angle = (angle >= 45) ? 75 : angle;

        return Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad));
    }
    private void mRefTank_OnAttacked(IFire fireTank, float damage,bool isGroup)
    {
        // Only Tank attackers produce aggro.
        Tank attaker = fireTank as Tank;
        if (null == attaker)
            return;

        // 群組仇恨
        if (isGroup)
        {
            // Group hits spread aggro with the full damage to every TankAI not on the attacker's
            // team, this one included.
            foreach (var target in AI.AIList)
            {
                TankAI ai = target as TankAI;
                if (ai != null && ai.RefTank.TeamID != attaker.TeamID)
                {
                    ai.AddTankAggro(attaker, damage);
                }
            }
        }
        else
        {
            if (this.RefTank.TeamID != attaker.TeamID)
            {
                AddTankAggro(attaker, damage);
            }
        }
    }
    #endregion

    #region # 控制方式

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();     

        // Three passes, each able to override the one before. A live target gives MoveAttack when
        // IsFixedPosAttack holds, otherwise StandingAttack, and no target gives Idle. A tank that
        // is not fixed in place may then switch to Move. HP at or below 0 forces Die last.
        Behaviour = CheckAccatkTarget() ? IsFixedPosAttack() ? AIBehaviour.MoveAttack : AIBehaviour.StandingAttack : AIBehaviour.Idle;

        Behaviour = (!IsFixedPostion && Behaviour.HasFlag(AIBehaviour.Idle)) ? AIBehaviour.Move : Behaviour;

        Behaviour = mRefTank.HP <= 0 ? AIBehaviour.Die : Behaviour;
    }

    protected override void Accatk()
    {
        base.Accatk();

        Vector3 dir = mTargetTank.Trans.position - mRefTank.Trans.position;
        mRefTank.GunBehaviour.RotateGun(dir);

        // Shots are considered only while the barrel is within 45 degrees of the line to the
        // target.
        float angle = Vector3.Angle(mRefTank.MainGunTrans.forward, dir);

        if (angle < 45)
        {
            // 開火判斷
            bool mainGunCanFire = mRefTank.FireBehaviour.FillComplete && mRefTank.FireBehaviour.FireCheck();
            bool spGunCanFire = mRefTank.SpFireBehaviour.CurAmmo > 0 && mRefTank.SpFireBehaviour.FillComplete && mRefTank.SpFireBehaviour.FireCheck();

            // 檢查開槍位置的命中目標
            bool canFire = false;
            DamageBehaviour hitDB = null;
            // The turret ray is cast only when a gun is ready, and both guns judge the same hit.
            if (mainGunCanFire || spGunCanFire)
            {
                hitDB = RayTools.HitCheck<DamageBehaviour>(mRefTank.TurretTrans.position, mRefTank.TurretTrans.forward, Layers.BulletHitMask);
            }


            // 主砲 
            if (mainGunCanFire)
            {
                // Each main-gun decision starts the GunFireTime wait first, so a blocked shot or a
                // chase order also waits a full period.
                if (!mStartWaitMainGunFire)
                {
                    StartCoroutine(CoWaitMainGunFire());

                    // 攻擊目標判斷
                    if (CheckFireTarget(hitDB))
                    {
                        canFire = !IsMoveToItem();
                        mRefTank.FireBehaviour.OnFire();

                        // 開火之後暫時停留在目標射道(如果始有目的地)
                        if (GameFlowMgr.Instance.Map.CanUseAIPath && !IsMoveToItem())
                        {
                            Vector3 movePostion = GameFlowMgr.Instance.Map.GetNearAIPath(mRefTank.Trans.position);
                            mNavMeshAgent.stoppingDistance = 6;
                            if (NewControl)
                                SetMoveTargetPostion(mNavMeshAgent, movePostion);
                            else
                                SetMoveTargetPostion(movePostion);
                        }
                        mFindTarget = false;
                    }
                    else
                    {
                        // When the ray hits nothing and the target is alive, chase the target's
                        // position and stop 10 units short, at most once per 0.5 s.
                        if (hitDB == null && mTargetTank && mTargetTank.IsAlive && (!IsMoveToItem()) && !mFindTarget)
                        {
                            mFindTarget = true;
                            StartCoroutine(CoWaitFindTarget());
                            mNavMeshAgent.stoppingDistance = 10;
                            if (NewControl)
                                SetMoveTargetPostion(mNavMeshAgent, mTargetTank.Trans.position);
                            else
                                SetMoveTargetPostion(mTargetTank.Trans.position);
                        }
                    }
                }
            }


            // 特殊砲
            if (spGunCanFire && CheckFireTarget(hitDB))
            {
                // Starts one timed roll if none is pending; a later frame consumes the roll's
                // result.
                if (!mStartRandomSpFire)
                {
                    StartCoroutine(CoRandomSpFire());
                }
                // 依照 SpFireTime 等待時間隨機開特殊砲
                if (mDoSPFire)
                {
                    mDoSPFire = false;
                    mRefTank.SpFireBehaviour.DoFire();
                }
            }
        }
    }

    protected override void Move()
    {
        base.Move();

        if (mNavMeshAgent == null) return;
        if (!NewControl)
        {
            // Under a control buff in old mode, the tank wanders instead of following its path,
            // and the speed updates below are skipped.
            if (mRefTank.BuffSystem.Control)
            {
                if (mControlBuffed)
                {
                    if (!mNavMeshAgent.pathPending)
                    {
                        if (mNavMeshAgent.remainingDistance <= mNavMeshAgent.stoppingDistance)
                        {
                            if (!mNavMeshAgent.hasPath || mNavMeshAgent.velocity.sqrMagnitude == 0f)
                            {
                                // Picks a point in a random heading from the target direction, one
                                // unit past the stopping distance: with stoppingDistance 6 the
                                // point lies 7 units away. A new point is drawn once the agent
                                // arrives and stops.
                                Vector3 movePos = TargetPostion - Trans.position;
                                movePos.Normalize();
                                movePos = Quaternion.AngleAxis(UnityEngine.Random.Range(-360f, 360f), Vector3.up) * movePos;
                                movePos = Trans.position + movePos * (mNavMeshAgent.stoppingDistance + 1);
                                mNavMeshAgent.SetDestination(movePos);
                            }
                        }
                    }
                }
                else
                {
                    mControlBuffed = true;
                    Vector3 movePos = TargetPostion - Trans.position;
                    movePos.Normalize();
                    movePos = Quaternion.AngleAxis(UnityEngine.Random.Range(-360f, 360f), Vector3.up) * movePos;
                    movePos = Trans.position + movePos * (mNavMeshAgent.stoppingDistance + 1);
                    mNavMeshAgent.SetDestination(movePos);
                }
                return;
            }
            else
            {
                if (mControlBuffed)
                {
                    // Leaving the buff restores the real destination once.
                    mNavMeshAgent.SetDestination(TargetPostion);
                    mControlBuffed = false;
                }
            }
            // Example: MoveSpeed 5.5, MoveRatio 0.87 and MoveSpeedRatio 1.2 give an agent speed of
            // about 5.74.
            mNavMeshAgent.speed = MoveSpeed * MoveRatio() * MoveSpeedRatio;
            mNavMeshAgent.angularSpeed = mDefaultAIRatotionSpeed * RotaionSpeedRatio;
        }
        // 尋找可拿取道具
        if (CanFindNextItem() || !IsMoveToItem())
        {
            FindSceneItem();
        }
        // A new destination is chosen when CheckNextToMovePos reports the point reached, or when
        // an enabled agent's path has at most one corner.
        if(CheckNextToMovePos || (mNavMeshAgent.enabled && mNavMeshAgent.path.corners.Length <= 1))
        {
            Quaternion spawnRot;
            Vector3 movePostion = Vector3.zero;

            if (null != GameFlowMgr.Instance.Map)
            {
                // Prefer the map's AI path points; when there are none, head for a spawn point of
                // the opposing team.
                if (GameFlowMgr.Instance.Map.MapStage.Positions.AIPathCount > 0)
                {
                    movePostion = GameFlowMgr.Instance.Map.GetAIPath();

                }
                else
                {
                    int NotTeamID = (mRefTank.TeamID == 0 ? 1 : 0);
                    movePostion = RespawnPoint.GetSpawnPoint(NotTeamID, -1, out spawnRot);
                }
            }
            mNavMeshAgent.stoppingDistance = 6;
            // A live target item overrides that choice with a closer stop.
            if(mTargetSceneItem != null && mTargetSceneItem.gameObject.activeInHierarchy)
            {
                mNavMeshAgent.stoppingDistance = 2;
                movePostion = mTargetSceneItem.transform.position;
            }
            // If nothing set a position, fall back to the first tank in TankList.
            if(movePostion == Vector3.zero && AI.TankList != null && AI.TankList.Count > 0)
            {
                movePostion = AI.TankList[0].Trans.position;
            }
            if (NewControl)
                SetMoveTargetPostion(mNavMeshAgent, movePostion);
            else
                SetMoveTargetPostion(movePostion);
        }

        // While FirstRunToSceneItem is set, the live target item is reissued as the destination
        // every frame.
        if (FirstRunToSceneItem && mTargetSceneItem != null && mTargetSceneItem.gameObject.activeInHierarchy)
        {
            mNavMeshAgent.stoppingDistance = 2;
            if (NewControl)
                SetMoveTargetPostion(mNavMeshAgent, mTargetSceneItem.transform.position);
            else
                SetMoveTargetPostion(mTargetSceneItem.transform.position);
        }

                

        // New control drives the tank directly along the x/z of MoveDir and starts the jam watcher
        // once; while the watcher backs the tank out, TestJammed skips the driving here.
        if (NewControl && MoveDir() != Vector3.zero)
        {
            if(!mCheckJammed)
            {
                mCheckJammed = true;
                StartCoroutine("CoCheckJammedPostion");
            }
            if (TestJammed)
                return;
            mRefTank.MoveBehaviour.MovePress(true);
            mRefTank.MoveBehaviour.Move(new Vector2(MoveDir().x, MoveDir().z).normalized);
            UpdateMovePostion = false;
        }
        else if (mNavMeshAgent.enabled && UpdateMovePostion)
        {
            UpdateMovePostion = false;
            mNavMeshAgent.SetDestination(TargetPostion);
        }
    }

    protected override void Die()
    {
        base.Die();
        if (NewControl)
        {
            // Stops the jam watcher and clears its flag so the next life can start a new one.
            mCheckJammed = false;
            StopCoroutine("CoCheckJammedPostion");
            MovePathPoint = 99;
        }
        else
            SetNavAgent(false);
    }
    #endregion
    #region 攻擊控制
    /// <summary>
    /// True while CoCheckJammedPostion is reversing; Move returns before issuing its own input.
    /// </summary>
    bool TestJammed = false;   //卡牆用

    IEnumerator CoWaitMainGunFire()
    {
        mStartWaitMainGunFire = true;

        // Holds the flag for GunFireTime as set by SetTankAILevel.
        yield return new WaitForSeconds(GunFireTime);

        mStartWaitMainGunFire = false;
    }

    /// <summary>
    /// 等待 N 秒後才隨機開特殊砲
    /// </summary>
    /// <returns></returns>
    IEnumerator CoRandomSpFire()
    {
        // The pending flag keeps Accatk from starting a second roll while this one waits.
        mStartRandomSpFire = true;

        yield return new WaitForSeconds(SpFireTime);

        // One roll per wait; a failed roll leaves mDoSPFire false until the next wait ends.
        mDoSPFire = SpFireRate >= UnityEngine.Random.Range(0, 10000);

        mStartRandomSpFire = false;
    }

    IEnumerator CoWaitFindTarget()
    {
        yield return new WaitForSeconds(0.5f);
        mFindTarget = false;
    }

    IEnumerator CoCheckJammedPostion()
    {
        // Speed is sampled every 0.75 s, and the count of slow samples (5 or less) never resets,
        // so any three slow samples trigger a reversal, in a row or not. Example: slow samples at
        // 0.75, 1.5 and 3 s start the reversal at 3 s.
        int overTimes = 0;

        do
        {
            yield return new WaitForSeconds(0.75f);
            if (mRefTank.MoveBehaviour.SpeedKM <= 5)
                overTimes++;

        } while (overTimes < 3);
        float time = 0;
        TestJammed = true;
        do
        {
            // Reverses along the hull's backward direction each frame for 1.5 s of accumulated
            // frame time.
            Vector3 dir = -RefTank.Trans.forward;
            mRefTank.MoveBehaviour.MovePress(true);
            mRefTank.MoveBehaviour.Move(new Vector2(dir.x, dir.z).normalized);
            time += Time.deltaTime;
            yield return null;
        } while (time < 1.5f);
        TestJammed = false;
        mRefTank.MoveBehaviour.MovePress(false);
        // Afterwards the input is released, the target position cleared and UpdateMovePostion
        // raised so Move picks a fresh route; clearing mCheckJammed lets Move start the next
        // watch.
        mTargetPostion = Vector3.zero;
        mCheckJammed = false;
        UpdateMovePostion = true;
    }
    #endregion
    #endregion
}
