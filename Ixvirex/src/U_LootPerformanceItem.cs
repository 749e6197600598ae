/*
 * Shows one loot game mission row. Refresh picks the finished or unfinished icon and text color
 * from the mission's Completed flag. Completed missions also play the tween group, and when it
 * finishes the result screen's performance panel is notified if that screen exists.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;

public class U_LootPerformanceItem : UGUIContainer
{
    private const string FINISHED_IMG = "LootGame-icon_MissionClear_1";
    private const string UNFINISHED_IMG = "LootGame-icon_MissionClear_0";

    [SerializeField]
    private Image m_Icon;
    [SerializeField]
    private Text m_Text;
    [SerializeField]
    private TweenComponentGroup m_TweenGroup;
    public RectTransform BonusTargetTrans;

    private Color FINISHED_COLOR = new Color(0.65882355f, 1f, 0.0f);
    private Color UNFINISHED_COLOR = new Color(0.4392157f, 0.4392157f, 0.4392157f);

    protected override void Awake()
    {
        base.Awake();
        m_TweenGroup.TweenCompleted += M_SizeTween_TweenCompleted;
    }

    private void OnDestory()
    {
        m_TweenGroup.TweenCompleted -= M_SizeTween_TweenCompleted;
    }

    private void M_SizeTween_TweenCompleted(TweenPlayableComponent sender)
    {
        if (UGUISingleton<U_ResultComplete>.Instance != null)
        {
            UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.LootGamePerformanceTweenCompleted();
        }
    }

    public void Refresh(LootGameBattleMission i)
    {
        UGUISpriteTool.ChangerSprite(m_Icon, i.Completed ? FINISHED_IMG : UNFINISHED_IMG);
        // A positive Num is inserted into the localized format string; zero or less shows the
        // localized text as it is.
        m_Text.text = i.Num > 0 ? string.Format(Localization2.GetLang(i.Msg), i.Num) : Localization2.GetLang(i.Msg);
        m_Text.color = i.Completed ? FINISHED_COLOR : UNFINISHED_COLOR;
        if (i.Completed)
        {
            m_TweenGroup.Play();
        }
    }
}
