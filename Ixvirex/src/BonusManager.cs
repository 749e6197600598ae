/*
 * Builds a weighted random draw over bonus entries. Bonus reads one entry's fields from a
 * string-keyed dictionary, falling back to an empty string or zero for missing keys.
 * BonusManager.Refresh stores each bonus by id and builds a table of running probability totals,
 * sorted in ascending order. GetBonus draws a number from 0 to 9999 and returns the first bonus
 * whose running total is above it. GetBonus returns null until Refresh has filled the tables, and
 * Reset empties both tables again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;//字典，表等
using Ixvirex;

public class Bonus
{
    string mId;// 商品ID
    int mBonusNum;// 獎勵數量
    BonusType mBonusType; // 獎勵類型
    int mProb; // 機率
    string mBuffId; // 物品ID

    public Bonus(Dictionary<string, object> dict)
    {
        mId = Utility.GetStringValue<string, object>(dict, "r_id", string.Empty);
        // A missing r_type key gives the enum value whose number is 0.
        mBonusType = (BonusType)Utility.GetIntValue<string, object>(dict, "r_type", 0);
        mBonusNum = Utility.GetIntValue<string, object>(dict, "num", 0);
        mProb = Utility.GetIntValue<string, object>(dict, "probability", 0);
        mBuffId = Utility.GetStringValue<string, object>(dict, "buff", string.Empty);
    }

    public string Id
    {
        get { return mId; }
    }
    public int BonusNum
    {
        get { return mBonusNum; }
    }
    public BonusType BonusType
    {
        get { return mBonusType; }
    }
    public int Prob
    {
        get { return mProb; }
    }
    public string BuffId
    {
        get { return mBuffId; }
    }
}
public class BonusManager
{
    class ProbSlot
    {
        public int Prob;
        public string Id;

        public ProbSlot(int prob, string id){
            this.Prob = prob;
            this.Id = id;
        }
        /// <summary>
        /// A null slot sorts before any other slot, and two nulls compare equal; otherwise slots
        /// sort by Prob in ascending order.
        /// </summary>
        static public int CompareProbSlot(ProbSlot a, ProbSlot b){
            if(a == null)
                return (b == null) ? 0 : -1;
            return (b == null) ? 1 : a.Prob.CompareTo(b.Prob);
        }
    }
    
    //商品表
    Dictionary<string, Bonus> mBonusTable;
    //機率表
    SortedList mProbTable;

    public BonusManager()
    {
        mBonusTable = new Dictionary<string, Bonus>();
        mProbTable = new SortedList();
    }

    // 更新商品資料
    public void Refresh(List<object> list)
    {
        Bonus bonus;
        List<ProbSlot> ProbSlots = new List<ProbSlot>();

        for(int i = 0; i < list.Count; i++){
            //取得Bonus結構
            bonus = new Bonus((Dictionary<string, object>)Utility.GetDictionaryValue<object>(list, i, new Dictionary<string, object>()));
            // An entry with an id already in the table replaces the earlier bonus. This table is
            // not cleared here, so bonuses from earlier Refresh calls stay until Reset runs.
            mBonusTable[bonus.Id] = bonus;
            ProbSlots.Add(new ProbSlot(bonus.Prob, bonus.Id));
        }

        //依照機率排列
        ProbSlots.Sort(ProbSlot.CompareProbSlot);
        mProbTable.Clear();
        int offset = 0;
        for(int i = 0; i < ProbSlots.Count; i++){
            if(ProbSlots[i].Prob <= 0)
                continue; // 機率是0的，不進入機率表
            // Example: sorted probabilities 0, 30 and 70 give keys 30 and 100; the slot with 0 is
            // skipped and can never be drawn.
            offset += ProbSlots[i].Prob;
            // Running totals strictly increase here, so each slot gets its own key.
            mProbTable[offset] = ProbSlots[i].Id;
        }
    }

    public void Reset()
    {
        mBonusTable.Clear();
        mProbTable.Clear();
    }

    public Bonus GetBonus()
    {
        // The upper bound is exclusive, so Prob runs from 0 to 9999. If the totals add up to less
        // than 10000, any draw at or above the last total finds no slot and returns null.
        int Prob = Random.Range(0, 10000);
        int currProb;
        Bonus ret = null;

        for (int i = 0; i < mProbTable.Count; i++){
            // Keys come back in ascending order, so the first key above the draw is the matching
            // slot. Example: with keys 30 and 100, a draw of 25 picks the first slot and 50 picks
            // the second.
            currProb = (int)mProbTable.GetKey(i);
            if (Prob < currProb){
                ret = mBonusTable[(string)mProbTable[currProb]];
                break;
            }
        }

        return ret;
    }
}
