/*
 * Holds one serializable row of AI behaviour settings: hit rates, special-attack timing, chase and
 * avoid distances, aggro decay, movement speed, item search radius, start-up flags and enemy
 * search distance, plus a one-line text dump.
 */
using System;

[Serializable]
//AIAct專屬，不要動！！
public class AIActElement : Element {
    public float HitRate;                   // 命中率
    // 職．遠距離攻擊
    public float SpFireTime;                // 特技攻擊間隔
    public float SpFireRate;                // 特技命中率
    // END-職．遠距離攻擊
    public float ChaseDistance;             // 追縱距離
    public float AvoidDistance;             // 遠離距離
    public float AggroDecreasing;           // 仇恨值減少量
    public float MoveSpeed;                 // 移動速度
    public float FindItemRadius;            // 尋找物品範圍
    public int AutoAccack;                  // 是否要自動攻擊
    public int FirstRun;                    // 開始是不是處在跑步狀態
    public int AutoFind;                    // 啟動銀符的時候要不要尋路
    public float SearchEnemy;               // 尋找新目標的距離

    /// <summary>
    /// Builds one line of "Name : value" pairs joined by " | ", using the default number-to-string
    /// conversion for each value.
    /// </summary>
    public override string ToString() {
        return "HitRate : " + HitRate + " | SpFireTime : " + SpFireTime + 
            " | ChaseDistance : " + ChaseDistance + " | AvoidDistance : " + AvoidDistance + 
            " | AggroDecreasing : " + AggroDecreasing + " | MoveSpeed : " + MoveSpeed + 
            " | FindItemRadius : " + FindItemRadius + " | AutoAccack : " + AutoAccack +
            " | FirstRun : " + FirstRun + " | AutoFind : " + AutoFind + 
            " | SearchEnemy : " + SearchEnemy;
    }
}
