/*
 * Builds a scripted two-team battle whose outcome matches a predicted winner, for playback as a
 * queue of attack records. The constructor fixes the expected winner as the team with the highest
 * score. GetPerformScript then calls SimulateBattle again and again. Each run builds fresh teams,
 * splits each team's HP and damage over its units by level, shuffles attack order and alternates
 * single attacks until one team is empty. A run is kept only if the survivor is the expected
 * winner. Each retry lets that team attack first and raises its score by another 10%, up to
 * FAIL_TIME_MAX attempts.
 */
using UnityEngine;
using JsonFx.Json;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using CsvHelper;
using System;
using System.Xml.Serialization;

[AddComponentMenu("Tactics/TacticScriptParser")]
public class TacticScriptParser
{
    private const int FAIL_TIME_MAX = 50; //戰鬥模擬失敗上限
    /// <summary>
    /// Team HP total is score times this while the damage total is the plain score, so each unit's
    /// HP is exactly twice its own Damage.
    /// </summary>
    private const float HP_MULTIPLE = 2f; //戰力需乘上倍數才是血量

    //費時指標
    public static int OVERSTEP_TIME = 0; //次數
    /// <summary>
    /// Static like OVERSTEP_TIME, so both accumulate across every parser instance; this one keeps
    /// the highest attempt number GetPerformScript has reached.
    /// </summary>
    public static int OVERSTEP_TIME_MAX = 0; //最大次數
    private int mTeamNum = 0; //隊伍數量
    private int[] mScoreAry = new int[2]; //戰力資訊
    private int mExpectWinTeam = -1; //預期贏家
    private System.Random mRandom; //亂數產生器
    /// <summary>
    /// 1-based number of the current attempt; GetScore reads it to size the expected winner's
    /// bonus, so it must be set before SimulateBattle runs.
    /// </summary>
    private int mSimulateTime = 1; //計算次數

    //戰力值
    public TacticScriptParser(int seed, int[] scoreAry)
    {
        // Seeds only the starting-team pick and the per-attempt seeds; unit levels come from a
        // separate unseeded generator in GetTeamList, so the same seed need not reproduce the same
        // battle.
        mRandom = new System.Random(seed);
        // scoreAry must hold exactly two entries: indices 0 and 1 are read below, and the two-team
        // list from GetTeamList is indexed up to mTeamNum - 1.
        mScoreAry = scoreAry;
        mTeamNum = mScoreAry.Length;

        if (mScoreAry[0] == mScoreAry[1])
        {
            FlowLog("警告!! 戰鬥力相同 => {0}:{1}", mScoreAry[0], mScoreAry[1]);
        }

        // Ties resolve to the lower index, so with equal scores team 0 is the expected winner.
        mExpectWinTeam = GetExpectWinTeam(mScoreAry);
    }

    public static int FAIL_TIME = 0;

    /// <summary>
    /// Builds two teams of five units each, seated by GetSeatList, with levels from 1 to 9 because
    /// the upper bound of Next is exclusive; level is the only per-unit weight later used to split
    /// HP and damage.
    /// </summary>
    public static List<TeamData> GetTeamList()
    {
        List<TeamData> teamList = new List<TeamData>()
        {
            new TeamData(),
            new TeamData()
        };

        System.Random random = new System.Random();

        for (int i = 0; i < teamList.Count; i++)
        {
            List<int> seatList = GetSeatList(i);

            for (int j = 0; j < seatList.Count; j++)
            {
                AttackUnit atkUnit = new AttackUnit()
                {
                    Team = i,
                    Level = random.Next(1,10),
                    SeatId = seatList[j]
                };

                teamList[i].AttackList.Add(atkUnit);
            }
        }

        return teamList;
    }

    public static List<int> GetSeatList(int team)
    {
        // Teams 0 and 1 use different seat ids; any other team index throws
        // ArgumentOutOfRangeException.
        List<int> seatList = new List<int>() { 1, 3, 5, 7, 9 };
        List<int> seatList2 = new List<int>() { 0, 4, 7, 10, 14 };
        List<List<int>> seatAry = new List<List<int>>() { seatList, seatList2 };

        return seatAry[team];
    }

    //regin basic

    //預期勝利者
    public int ExpectWinTeam { get { return mExpectWinTeam; } }

    //regin perform

    //取得演出資訊
    public Queue<ScriptData> GetPerformScript()
    {
        // One queue is reused for every attempt and cleared at its start, so a returned queue
        // holds only the successful run.
        Queue<ScriptData> scripts = new Queue<ScriptData>();

        //模擬戰鬥結果 最多重新計算設定次數值
        for (int i = 0; i < FAIL_TIME_MAX; i++)
        {
            mSimulateTime = i + 1;

            // Counts attempts from the third onward, that is, runs that needed more than one
            // retry.
            if(mSimulateTime > 2)
            {
                OVERSTEP_TIME++;
            }

            OVERSTEP_TIME_MAX = Mathf.Max(OVERSTEP_TIME_MAX, mSimulateTime);

            scripts.Clear();

            //第一次為隨機挑選隊伍攻擊 後續為預估獲勝者攻擊
            int teamIndex = mSimulateTime == 1 ?
            mRandom.Next(0, mTeamNum) : mExpectWinTeam;

            // Each attempt gets its own seed from mRandom, so shuffles and target picks differ
            // between retries.
            if (SimulateBattle(scripts, teamIndex, mRandom.Next()))
            {
                FlowLog("完成時花費估計數:{0} scripts:{1}\n", mSimulateTime, scripts.Count);
                return scripts;
            }
        }

        FAIL_TIME++;

        FlowLog("超過計算上限，該回合無法演出:{0} ", FAIL_TIME);
        // Null means none of the FAIL_TIME_MAX attempts ended with the expected winner, so callers
        // must handle it.
        return null;
    }

    //模擬戰鬥
    private bool SimulateBattle(Queue<ScriptData> scripts
        ,int teamIndex, int seed)
    {
        System.Random random = new System.Random(seed);

        // Fresh units every attempt, so HP changes and list removals from a failed run never carry
        // over.
        List<TeamData> teamList = GetTeamList(); //模擬下兩隊隊伍資訊

        SetTeamData(teamList); //設定隊伍資訊
        FlowLog("\n新局開始 回合數:{0} 隊伍戰力 {1}:{2} 預估獲勝隊伍:{3} 優先攻擊隊伍:{4} ", mSimulateTime, teamList[0].Score, teamList[1].Score, mExpectWinTeam, teamIndex);

        // Runs after SetTeamData; shuffling only reorders the list, and HP and damage stay with
        // each unit.
        SetAttackerOrder(teamList, random); //排列攻擊順序

        BattleProcess(teamList, scripts, teamIndex, random); //戰鬥流程

        return VerifyWinTeam(teamList); //驗證勝利隊伍
    }

    //regin private methods

    private void SetTeamData(List<TeamData> teamList)
    {
        for (int i = 0; i < teamList.Count; i++)
        {
            TeamData team = teamList[i]; //取得隊伍

            team.Team = i; //設定隊伍值
            team.Score = GetScore(team); //取得隊伍戰力
            // Example: score 1000 with levels 2, 3, 5 (sum 10) gives total HP 2000, so units get
            // 400, 600 and 1000 HP and 200, 300 and 500 damage.
            AllocateBlood(team.AttackList, team.Score * HP_MULTIPLE); //分配血量
            AllocateDamage(team.AttackList, team.Score); //分配傷害值
        }
    }

    //取得戰力
    private int GetScore(TeamData teamData)
    {
        // Team doubles as the index into the constructor's score array, so SetTeamData must assign
        // it before calling here.
        int score = mScoreAry[teamData.Team];

        //加乘結果 不能單純將戰力加乘 會造成戰力中沒有蒙受加乘戰力無法贏對手
        if(mSimulateTime > 1 && teamData.Team == mExpectWinTeam)
        {
            //+10%
            float plusScore = (mSimulateTime - 1)*0.1f;

            //不會扣減
            plusScore = 1f+plusScore;

            // The bonus grows by 10% per retry: attempt 3 gives 1.2, so 1000 becomes 1200, and
            // attempt 50 reaches 5.9. Only the expected winner is scaled, while the other team
            // keeps its base score.
            int result = Mathf.RoundToInt(score*plusScore);
            FlowLog("模擬次數:{0} 加乘倍數:{1} {2} => {3} ", mSimulateTime, plusScore, score, result);

            return result;
        }

        return score;
    }

    //打亂攻擊者順位
    private void SetAttackerOrder(List<TeamData> teamList, System.Random random)
    {
        //洗牌
        for (int i = 0; i < mTeamNum; i++)
        {
            ShuffleAttackerOrder(teamList[i], random);
        }
    }

    //洗牌
    private static void ShuffleAttackerOrder(TeamData teamData, System.Random random)
    {
        List<AttackUnit> atkList = teamData.AttackList;

        int n = atkList.Count;
        // Fisher–Yates shuffle in place: each step swaps position n with a random index in 0..n,
        // so every order is equally likely for a given generator.
        while (n > 1)
        {
            n--;
            int k = random.Next(n + 1);
            var value = atkList[k];
            atkList[k] = atkList[n];
            atkList[n] = value;
        }
    }

    /// <summary>
    /// 戰鬥過程
    /// </summary>
    /// <param name="teamList">所有隊伍資訊</param>
    /// <param name="scripts">演出劇本(會修改列表)</param>
    /// <param name="teamIndex">當前攻擊隊伍索引(會修改值)</param>
    /// <param name="random">亂數產生器</param>
    private void BattleProcess(List<TeamData> teamList, Queue<ScriptData> scripts
        , int teamIndex, System.Random random)
    {
        //如果獲勝條件無法成立
        //持續進行攻擊流程
        //模擬獲勝結果將不會填入
        //將須重新模擬計算

        do
        {
            // teamIndex is a value parameter, so alternating it below steers only this loop and
            // leaves the caller's copy unchanged.
            int attackTeam = teamIndex;
            
            TeamData atkTeam = teamList[attackTeam];
            List<AttackUnit> atkList = atkTeam.AttackList;

            // With two teams this toggles between 0 and 1. The attacker is always the front of its
            // queue, and the target is a random unit still in the other team's list.
            int damageTeam = (attackTeam + 1) % mTeamNum;

            TeamData dmgTeam = teamList[damageTeam];
            List<AttackUnit> dmgList = dmgTeam.AttackList;

            //regin 攻擊過程

            //攻擊列隊取得攻擊者
            AttackUnit atkUnit = atkList[0];

            //隨機取得攻擊目標
            int dmgIndex = random.Next(0, dmgList.Count);

            AttackUnit dmgUnit = dmgList[dmgIndex];

            //施打傷害
            var lastHp = dmgUnit.HP;
            // HP is clamped at 0, so a kill records RemainHp 0, which IsDeath and IsDmgDeath both
            // treat as dead.
            dmgUnit.HP = Mathf.Max(0, dmgUnit.HP - atkUnit.Damage);

            if (dmgUnit.IsDeath)
            {
                // Removing dead units is what empties a list and ends the loop. Only the defending
                // team loses units, so the attacker's list is never empty when read.
                dmgList.Remove(dmgUnit); //序列中刪除被攻擊死亡者
            }

            //endregion

            //生成演出劇本
            ScriptData script = new ScriptData(attackTeam, damageTeam,
                atkUnit.SeatId, dmgUnit.SeatId, atkUnit.Damage, dmgUnit.HP);

            // Recorded after the removal, so a killing blow still appears in the script with
            // RemainHp 0.
            scripts.Enqueue(script);

            //攻擊者離隊
            atkList.RemoveAt(0);

            //重新加入列隊尾端
            atkList.Add(atkUnit);

            //修改下個攻擊隊伍
            teamIndex = damageTeam;

        } while (!BattleFinish(teamList));
    }

    //驗證勝利隊伍
    private bool VerifyWinTeam(List<TeamData> teamList)
    {
        //取得獲勝隊伍 -> 攻擊列隊 > 0
        var teamQuery = teamList.Where(t => t.AttackList.Count > 0);

        //勝利隊伍驗證
        if (teamQuery.Count() == 0)
        {
            FlowLog("沒有勝利隊伍 Count:{0}", teamQuery.Count());
            return false;
        }

        // Accepts only a single surviving team, and below only if it is the expected winner; any
        // false return makes GetPerformScript retry.
        if (teamQuery.Count() > 1)
        {
            FlowLog("超過一名勝利隊伍 Count:{0}", teamQuery.Count());
            return false;
        }

        TeamData winTeamData = teamQuery.FirstOrDefault();
        int winTeam = winTeamData.Team;

        if (winTeam != mExpectWinTeam)
        {
            FlowLog("結果不符 預期獲勝隊伍:{0} 實際獲勝隊伍:{1}",
                mExpectWinTeam, winTeam);

            return false;
        }

        FlowLog("結果相符 預期獲勝隊伍:{0} 實際獲勝隊伍:{1} 剩餘:{2}",
            mExpectWinTeam, winTeam, winTeamData.AttackList.Count);

        return true;
    }

    //戰鬥結束便是1小於總共者
    private static bool BattleFinish(List<TeamData> totalList)
    {
        int totalOutTeam = 0;

        foreach (TeamData team in totalList)
        {
            if (team.AttackList.Count == 0)
            {
                totalOutTeam++;
            }
        }

        // Finished when at most one team still has units; with two teams, that is as soon as
        // either list is empty.
        return totalOutTeam >= (totalList.Count - 1);
    }

    //取得預期勝者隊伍
    private static int GetExpectWinTeam(int[] scoreList)
    {
        //排序戰力
        var scores = scoreList.OrderByDescending(n => n).ToArray();

        //取得最高戰力值
        var maxScore = scores.FirstOrDefault();

        // Scans in index order, so the first index holding the maximum wins; an empty array yields
        // -1.
        for (int i = 0; i < scoreList.Length; i++)
        {
            if (maxScore == scoreList[i])
            {
                return i;
            }
        }

        return -1;
    }

    //分配血量
    private static void AllocateBlood(List<AttackUnit> attackList, float totalHp)
    {
        float avgHp = CalculateAvg(attackList, totalHp);

        foreach (AttackUnit atkUnit in attackList)
        {
            atkUnit.HP = atkUnit.Level * avgHp;
        }
    }

    //分配傷害值
    private static void AllocateDamage(List<AttackUnit> attackList, float damage)
    {
        float avgDamage = CalculateAvg(attackList, damage);

        foreach (AttackUnit atkUnit in attackList)
        {
            atkUnit.Damage = atkUnit.Level * avgDamage;
        }
    }

    //計算平均值
    private static float CalculateAvg(List<AttackUnit> attackList, float value)
    {
        // Levels are at least 1 from GetTeamList, so the sum is positive for a non-empty list, and
        // the shares Level * value / totalLv add back up to value.
        float totalLv = attackList.Sum(d => d.Level);
        float avgValue = value / totalLv;

        return avgValue;
    }

    //顯示隊伍資訊
    private static void ShowTeamInfo(List<TeamData> teamList, string msg)
    {
        foreach (TeamData tdata in teamList)
        {
            FlowLog("\n==== Team:{0} Msg:{1}", tdata.Team, msg);

            foreach (AttackUnit atkUnit in tdata.AttackList)
            {
                FlowLog("Name:{0} Level:{1} HP:{2} Damage:{3} ", atkUnit.Name, atkUnit.Level
                    , atkUnit.HP, atkUnit.Damage);
            }
        }
    }

    //顯示戰鬥過程攻擊資訊
    //["Name":"1000 ATK 1002 => 原本血量:10  - 傷害:10 剩餘血量:8 【陣亡】",]
    private static void ShowBattleProcess(AttackUnit atkUnit, AttackUnit dmgUnit
        , float lastHp)
    {
        BattleLog("{0} atk {1} => 原本血量:{2} - 傷害:{3} 剩餘血量:{4} {5}"
        , atkUnit.Name, dmgUnit.Name, lastHp, atkUnit.Damage
        , dmgUnit.HP, dmgUnit.IsDeath ? "陣亡" : string.Empty);
    }

    //endregion

    private static void FlowLog(string format, params object[] args)
    {
    }

    private static void BattleLog(string format, params object[] args)
    {
    }

    //regin inner class

    public class TeamData
    {
        public int Team = -1; //隊伍 0 或 1
        public int Score = 0; //戰力
        public List<AttackUnit> AttackList = new List<AttackUnit>(); //攻擊者列表
    }

    public class AttackUnit
    {
        public int Team = -1; //隊伍 0 or 1
        public int SeatId;
        public int Level; //等級
        public float HP; //血量
        public float Damage; //傷害值

        /// <summary>
        /// HP of exactly 0 counts as dead, matching the clamp in BattleProcess.
        /// </summary>
        public bool IsAlive { get { return HP > 0; } } //是否存活
        public bool IsDeath { get { return !IsAlive; } } //是否死了

        public string Name { get { return string.Format("[{0}]{1}", Team, SeatId); } }
    }

    public class ScriptData
    {
        public int AtkTeam = -1; //攻擊隊伍
        public int DmgTeam = -1; //被攻擊隊伍
        public int AtkId = -1; //攻擊方位Id
        public int DmgId = -1; //被攻擊方位Id
        public float Damage; //攻擊傷害
        public float RemainHp; //剩餘血量

        public ScriptData(int atkTeam, int dmgTeam, int atkId, int dmgId, float damage, float remainHp)
        {
            AtkTeam = atkTeam;
            DmgTeam = dmgTeam;
            AtkId = atkId;
            DmgId = dmgId;
            this.Damage = damage;
            this.RemainHp = remainHp;
            // ID combines the attacking team and seat, so it names the attacker rather than the
            // attack, and repeated attacks by one unit share an ID.
            this.ID = string.Format("{0}_{1}", AtkTeam, AtkId);
        }

        public string AtkName { get { return string.Format("[{0}]{1}", AtkTeam, AtkId); } }
        public string DmgName { get { return string.Format("[{0}]{1}", DmgTeam, DmgId); } }
        public bool IsDmgDeath { get { return RemainHp <= 0; } }
        public string ID { get; private set; }
    }

    //endregion
}
