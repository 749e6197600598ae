/*
 * Fills the ground-information panel for one battle point: reward text and tip button, mission
 * progress, the terrain bonus for the player's troop, and the bonus icon and terrain sprite.
 * RefreshByData sets all text at once, then starts two coroutines that load the images from asset
 * bundles. Each refresh stops the previous coroutine of the same kind, so only the latest data
 * writes an image. mLoadedIconName and mLoadedTerrainName skip the reload when the name has not
 * changed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UO = UnityEngine.Object;

[AddComponentMenu("Tactics/BattlePointInfo/Information/GroundInfoPanel")]
public class GroundInfoPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    private Image m_GroundIconImage;
    [SerializeField]
    private Text m_GroundMessageText;

    [SerializeField]
    private RawImage m_BonusIconRawImage;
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

    /// <summary>
    /// Name of the asset last fully applied; null while a load is running or after one was stopped
    /// midway.
    /// </summary>
    private string mLoadedIconName;
    private string mLoadedTerrainName;

    /// <summary>
    /// Handles of the running loads, kept so that a newer refresh can stop them before starting its
    /// own.
    /// </summary>
    private Coroutine mLoadIconCoroutine;
    private Coroutine mLoadTerrainCoroutine;

    #endregion

    #region Function

    public void RefreshByData(TacticsBattlePointData data)
    {
        m_BonusText.text = Localization2.instance.Get(data.Reward.RewardTip);

        // Reward type 11 alone enables the tip button and shows its icon.
        if (data.Reward.Type == 11)
        {
            m_TipButton.interactable = true;
            m_TipIconImage.enabled = true;
        }
        else
        {
            m_TipButton.interactable = false;
            m_TipIconImage.enabled = false;
        }

        if (data.Status == 1 || // In Battle
            data.Status == 2)   // Result
        {
            // Mission
            int score = data.Element.MissionType == 1 ? data.MissionJoinCount : data.MissionWinCount;
            // The score is the join count for mission type 1 and the win count otherwise. Reaching
            // the condition hides the slider and shows the completed text. Below it, e.g.
            // condition 10 and score 4, the label reads "4 / 10" and the slider sits at 4 of 10.
            if (score >= data.Element.MissionCondition)
            {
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
                m_BonusConditionProgressText.text = string.Format("{0} / <color=#00d8ff>{1}</color>", score, data.Element.MissionCondition);
                // maxValue is set before value so the slider does not clamp the score to the
                // previous maximum.
                m_BonusConditionProgress.maxValue = data.Element.MissionCondition;
                m_BonusConditionProgress.value = score;
            }            
        }
        else
        {
            // Outside statuses 1 and 2 no counts are shown, only the mission title and the
            // required count.
            m_BonusProgress.SetActive(false);
            m_BonusConditionTitleText.text = string.Format("{0}\n{1}", GetMissionTypeTitle(data.Element.MissionType), string.Format(Localization2.instance.Get("war114"), data.Element.MissionCondition));
        }
       
        UpdateTerrainText(data.Terrain, Tactics.Instance.Status.TroopName);

        // Stopping the old coroutine keeps a slow load for earlier data from overwriting the image
        // of the newer data.
        if (mLoadIconCoroutine != null)
        {
            StopCoroutine(mLoadIconCoroutine);
        }
        mLoadIconCoroutine = StartCoroutine(LoadBonusIcon(data.Reward.BigIcon));

        if(mLoadTerrainCoroutine != null)
        {
            StopCoroutine(mLoadTerrainCoroutine);
        }
        mLoadTerrainCoroutine = StartCoroutine(LoadTerrainSprite(data.Element.Terrain));
    }

    /// <summary>
    /// Finds the percentage bonus for the player's troop by checking Army1, Army2 and Army3 in that
    /// order, and the first match wins. A multiplier of 1.25 gives 125 − 100 = +25, and 0.8 gives
    /// −20. An empty troop or no match leaves 0, which shows the war091 text instead of a signed
    /// number.
    /// </summary>
    private void UpdateTerrainText(TacticsTerrainElement element, string troop)
    {
        int value = 0;
        if(!string.IsNullOrEmpty(troop))
        {
            if(string.Equals(troop, element.Army1))
            {
                value = Mathf.RoundToInt(element.ArmyUp1 * 100.0f) - 100;
            }
            else if(string.Equals(troop, element.Army2))
            {
                value = Mathf.RoundToInt(element.ArmyUp2 * 100.0f) - 100;
            }
            else if(string.Equals(troop, element.Army3))
            {
                value = Mathf.RoundToInt(element.ArmyUp3 * 100.0f) - 100;
            }
        }
        m_GroundMessageText.text = value == 0 ? Localization2.instance.Get("war091") : string.Format(Localization2.instance.Get("war090"), string.Format("{0}{1}", value < 0 ? string.Empty : "+", value));
    }

    IEnumerator LoadTerrainSprite(string terrain)
    {
    	AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, "TacticMapImage");

        // When the terrain equals the last completed one, nothing changes and the bundle is not
        // searched.
        if (!string.Equals(terrain, mLoadedTerrainName))
        {
            m_GroundIconImage.sprite = null;
            // Cleared before yielding, so a load stopped midway leaves no stale name and the next
            // request for this terrain loads again.
            mLoadedTerrainName = null;
            if (!string.IsNullOrEmpty(terrain) && unit != null)
            {
                if (!unit.IsDone)
                {
                    yield return StartCoroutine(unit.WaitForLoading());
                }
           
                AssetBundle packet;
                // The assignment inside the condition uses UnityEngine.Object's bool conversion,
                // which is false for a missing or destroyed bundle.
                if(packet = unit.Target)
                {
                    UnityEngine.Object[] sprites = packet.LoadAllAssets<Sprite>();
                    for(int i = 0; i < sprites.Length; ++i)
                    {
                        // Sprite names are lowercased before the compare but terrain is not, so
                        // only a lowercase terrain name can match; with no match the image stays
                        // empty.
                        if(string.Equals(sprites[i].name.ToLower(), terrain))
                        {
                            m_GroundIconImage.sprite = sprites[i] as Sprite;
                            break;
                        }
                    }
                }
            }
            // Recorded even when no sprite matched, so the same terrain is not searched again.
            mLoadedTerrainName = terrain;
        }
        yield break;
    }
    
    IEnumerator LoadBonusIcon(string icon)
    {
    	AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, string.Format("Icon_{0}", icon));

        if (!string.Equals(icon, mLoadedIconName))
        {
            m_BonusIconRawImage.texture = null;
            // Cleared for the same reason as the terrain name: an interrupted load is retried on
            // the next request.
            mLoadedIconName = null;
            if (!string.IsNullOrEmpty(icon) && unit != null)
            {
                if (!unit.IsDone)
                {
                    yield return StartCoroutine(unit.WaitForLoading());
                }

                AssetBundle packet;
                if (packet = unit.Target)
                {
                    // Loads the asset named after the bundle unit as a Texture2D and polls once
                    // per frame until it finishes.
                    AssetBundleRequest req = packet.LoadAsync(unit.Name, typeof(Texture2D));
                    while (!req.isDone)
                    {
                        yield return null;
                    }

                    m_BonusIconRawImage.texture = req.asset as Texture2D;
                }
            }
            mLoadedIconName = icon;
        }
        yield break;
    }

    /// <summary>
    /// Mission types 1 and 2 map to their titles; other types give an empty title.
    /// </summary>
    private static string GetMissionTypeTitle(int condition)
    {
        switch (condition)
        {
            case 1:
                return Localization2.instance.Get("war092");
            case 2:
                return Localization2.instance.Get("war093");
            default:
                return string.Empty;
        }
    }

    #endregion
}
