/// <summary>
/// Builds the ordered loot game tutorial steps. The steps point at the crystal zone, the point zone
/// and the left zone of the result performance panel, and finally at the quit battle button. Only
/// that last step has a button check, an arrow and the save key SaveTutorialLootGameBattle, which
/// is the prefix U_NewResultComplete.Open checks before hooking the tutorial. Returns an empty list
/// when no U_ResultComplete instance exists.
/// </summary>
public class U_LootGameTutorialData
{
    public static System.Collections.Generic.List<U_BattleTutorialItem> GetLootGameTutorialData()
    {
        System.Collections.Generic.List<U_BattleTutorialItem> items = new System.Collections.Generic.List<U_BattleTutorialItem>();
        if (UGUISingleton<U_ResultComplete>.Instance != null)
        {
            items.Add(new U_BattleTutorialItem
            {
                RectTrans = UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.LootGamePanel.CrystalZone.RectTrans,
                Msg = "tour018"
            });
            items.Add(new U_BattleTutorialItem
            {
                RectTrans = UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.LootGamePanel.PointZone.RectTrans,
                Msg = "tour019"
            });
            items.Add(new U_BattleTutorialItem
            {
                RectTrans = UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.LootGamePanel.LeftZone,
                Msg = "tour020"
            });
            items.Add(new U_BattleTutorialItem
            {
                RectTrans = UGUISingleton<U_ResultComplete>.Instance.QuitBattleBtn.transform as UnityEngine.RectTransform,
                Msg = "tour021",
                IsButtonCheck = true,
                SaveInEnd = "SaveTutorialLootGameBattle",
                HasArrow = true
            });
        }
        return items;
    }
}
