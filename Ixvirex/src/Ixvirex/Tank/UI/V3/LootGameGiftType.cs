namespace Ixvirex.Tank.UI.V3
{
    //禮物種類
    public enum LootGameGiftType
    {
        //透過Rank決定獎勵數量
        Rank,
        //透過Range決定獎勵數量
        Range,
        //百分比
        Percent,
    }
}
