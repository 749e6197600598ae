/*
 * Shows a battle point's reward: its localized text, a tip button enabled only for person rewards,
 * a mission condition title, a progress bar and the reward icon. For points in battle or occupy
 * status it compares the mission's current count with its condition and shows either progress or a
 * completed title. Other statuses get a plain condition title without progress. The icon is loaded
 * by a coroutine that each refresh restarts, so only the latest request sets the texture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/PointBattleInfo/PointBonusInfoPanel")]
public class PointBonusInfoPanel : MonoBehaviour
{
    [SerializeField]
    private RawImage m_BonusIconImage;

    [SerializeField]
    private Text m_BonusText;

    [SerializeField]
    private Text m_BonusConditionTitleText;

    [SerializeField]
    private GameObject m_BonusProgress;

    [SerializeField]
    private Slider m_BonusConditionProgress;

    [SerializeField]
    private Text m_BonusConditionProgressText;

    [SerializeField]
    private Image m_TipIconImage;

    [SerializeField]
    private Button m_TipButton;

    private string mLoadedIconName;

    private Coroutine mLoadIconCoroutine;

    private void Awake()
    {
        m_BonusConditionProgress.minValue = 0f;
    }

    public void RefreshByData(TacticsBattlePointData data)
    {
        m_BonusText.text = Localization2.instance.Get(data.Reward.RewardTip);

        if (data.Reward.Type == TacticsBattlePointData.BONUS_TYPE_PERSON)
        {
            m_TipButton.interactable = true;
            m_TipIconImage.enabled = true;
        }
        else
        {
            m_TipButton.interactable = false;
            m_TipIconImage.enabled = false;
        }

        if (data.Status == TacticsBattlePointData.STATUS_BATTLE || data.Status == TacticsBattlePointData.STATUS_OCCUPY)
        {
            // Battle point related
            int current = data.Element.MissionType == 1 ? data.MissionJoinCount : data.MissionWinCount;

            // For example, a condition of 5 with a count of 3 shows "3 / 5" and a slider at 3 of
            // 5, while a count of 5 or more shows the completed title instead.
            if (current >= data.Element.MissionCondition)
            {
                // Complete
                m_BonusProgress.SetActive(false);

                m_BonusConditionTitleText.text = string.Format("<color=#a8ff00>{0}\n{1}</color>\n<color=#00d2ff>{2}</color>",
                    GetMissionTypeTitle(data.Element.MissionType),
                    string.Format(Localization2.instance.Get("war113"), data.Element.MissionCondition),
                    Localization2.instance.Get("war112"));
            }
            else
            {
                m_BonusProgress.SetActive(true);
                m_BonusConditionTitleText.text = GetMissionTypeTitle(data.Element.MissionType);

                m_BonusConditionProgressText.text = string.Format("{0} / <color=#00d8ff>{1}</color>", current, data.Element.MissionCondition);
                m_BonusConditionProgress.maxValue = data.Element.MissionCondition;
                m_BonusConditionProgress.value = current;
            }
        }
        else
        {
            // Previous battle point

            m_BonusProgress.SetActive(false);
            m_BonusConditionTitleText.text = string.Format("{0}\n{1}",
                GetMissionTypeTitle(data.Element.MissionType),
                string.Format(Localization2.instance.Get("war114"), data.Element.MissionCondition));
        }

        // Stopping the previous load keeps a slower, earlier icon from overwriting the newer one.
        if (mLoadIconCoroutine != null) StopCoroutine(mLoadIconCoroutine);
        mLoadIconCoroutine = StartCoroutine(LoadBonusIcon(data.Reward.BigIcon));
    }

    private IEnumerator LoadBonusIcon(string icon)
    {
        AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, "Icon_" + icon);
        
        // The same icon as last time keeps its current texture and skips loading.
        if (!string.Equals(icon, mLoadedIconName))
        {
            m_BonusIconImage.texture = null;
            // Clearing the name before waiting means a load stopped midway leaves no recorded
            // icon, so the next refresh loads it again.
            mLoadedIconName = null;
            if (!string.IsNullOrEmpty(icon) && unit != null)
            {
                if(!unit.IsDone)
                {
                    yield return StartCoroutine(unit.WaitForLoading());
                }
                AssetBundle bundle;
                // Unity's object-to-bool conversion makes this false when the bundle is missing.
                if (bundle = unit.Target)
                {
                    AssetBundleRequest req = bundle.LoadAsync(unit.Name, typeof(Texture2D));
                    // Polls once per frame until the texture request finishes.
                    while (!req.isDone)
                    {
                        yield return null;
                    }
                    m_BonusIconImage.texture = req.asset as Texture2D;
                }
            }

            mLoadedIconName = icon;
        }
    }

    private static string GetMissionTypeTitle(int condition)
    {
        switch (condition)
        {
            case 1:
                return Localization2.instance.Get("war092");
            case 2:
                return Localization2.instance.Get("war093");
        }

        // Mission types other than 1 and 2 get no title text.
        return string.Empty;
    }
}
