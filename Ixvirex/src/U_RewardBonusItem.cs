using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// [描述：虛擬貨幣獲得欄位Item(結算畫面超出基本值後獲得分數)]
/// </summary>
public class U_RewardBonusItem : UGUIContainer
{
    /// <summary> 虛擬貨幣icon </summary>
    [AutoReference]
    public UnityEngine.UI.Image Icon;
    /// <summary> 獲得虛擬貨幣值 </summary>
    [AutoReference]
    public UnityEngine.UI.Text Text;

    /// <summary>賦予新數值重新渲染出獲得虛擬貨幣值欄</summary>
    public void Refresh(string num)
    {
        // The value is shown as given, so callers format the number.
        Text.text = num;
    }
}
