//可以用來做攻擊力 ,防禦力,血量增加或減少
using UnityEngine;

[System.Serializable]
public class BuffElement : Element {
    public int Type;           // 類型
    public int Offer1;         // 判定1
    public int Offer2;         // 判定2
    public int OfferMath1;     // 運算1
    public int OfferMath2;     // 運算2
    public float OfferValue1;  // 主要數值1
    public float OfferValue2;  // 主要數值2
    public int Interval;       // 每次buf效果此段
    public int EffectTime;     // 效果持續時間
    public int Group;          // 額外的特效效果編號
    public int GroupOrder;     // 額外效果的排序
    public int PileTime;       //  重复叠加次数
    public int PileEffect;     //次数类型 主要数值1 主要数值2 =0 ;
    public string Weaken;      //需要的减弱
    public string Sound;       // 聲音
    /// <summary>
    /// Only 0, 1 and 2 are listed as valid timings.
    /// </summary>
    public int ActionMoment;   // 使用時機(0常時,1施放,2受傷)
    public string EffectID;    // Buff使用後的特效
}
