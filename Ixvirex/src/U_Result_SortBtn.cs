/*
 * Column header button for result sorting: RefreshBtnStats swaps the background sprite and shows a
 * direction arrow while selected; U_Result_RankPanel selects and clears these buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_Result_SortBtn : UGUIContainer
{
    [SerializeField]
    private Sprite m_SelectImage;
    [SerializeField]
    private Sprite m_UnSelectImage;
    [SerializeField]
    private Image m_ArrowImage;
    [SerializeField]
    private Image m_ThisBG;
    public Button Btn;

    /// <summary>
    /// Flips the arrow upside down to mark reversed order.
    /// </summary>
    private Vector3 mReverse = new Vector3(1, -1, 1);

    private void Awake()
    {
        RefreshBtnStats(false);
    }

    /// <summary>
    /// 刷新按鈕狀態
    /// </summary>
    /// <param name="isOn">是否選擇</param>
    public void RefreshBtnStats(bool isOn, bool isReverse = false)
    {
        m_ThisBG.overrideSprite = isOn ? m_SelectImage : m_UnSelectImage;
        m_ArrowImage.enabled = isOn;

        // Scale is only set when selected; a cleared button just hides the arrow.
        if(isOn)
            m_ArrowImage.rectTransform.localScale = isReverse ? mReverse : Vector3.one;
    }

    public void ClearStats()
    {
        RefreshBtnStats(false ,false);
    }
}
