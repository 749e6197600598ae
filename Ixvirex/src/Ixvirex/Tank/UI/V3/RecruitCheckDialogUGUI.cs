/*
 * Shows a confirmation dialog before a recruit draw. Open hands a RecruitType and a callback to
 * UIPanelManager, and OpenPopUI fills the title, text, button label and cost from the matching
 * mRecruitDict entry, then shows the canvas. The dialog is a lazily created singleton: the
 * Instance getter loads the prefab under the lobby UI root, and the new object's Awake stores
 * itself as the instance. Pressing submit closes the dialog and then runs the callback. For elite
 * types, the recruit info container is hung under this dialog while it is open, and ClosePopUI
 * restores it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
  public class RecruitCheckDialogUGUI : MonoBehaviour, IPopPanel
  {
    static RecruitCheckDialogUGUI mInstance;

    [SerializeField]
    Canvas m_UICanvas;

    [SerializeField]
    Canvas m_Canvas;

    [SerializeField]
    LocalizeText m_TitleLocalize;

    [SerializeField]
    LocalizeText m_ContextLocalize;

    [SerializeField]
    LocalizeText m_SubmitLocalize;

    [SerializeField]
    Button m_SubmitBtn;

    [SerializeField]
    CardInfo m_CardInfo;

    [SerializeField]
    CostInfo m_CostInfo;

    [System.Serializable]
    public class CardInfo
    {
      public GameObject CardGo;
    }

    [System.Serializable]
    public class CostInfo
    {
      public Image Icon;
      public Text CostText;
    }

    Transform mTs;

    static string PREFAB_PATH = "Prefab/RecruitUI/RecruitCheckDialogUGUI";

    /// <summary>
    /// If the prefab fails to load, no Awake runs and this returns null.
    /// </summary>
    public static RecruitCheckDialogUGUI Instance
    {
      get
      {
        if (mInstance == null)
        {
          InstanceUI();
        }

        return mInstance;
      }
      private set
      {
        mInstance = value;
      }
    }

    static void InstanceUI()
    {
      var uiRoot = Lobby.Instance.UIRoot; // 目前在 Lobby 才有汽車徵召
      var prefabObj = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;

      if (prefabObj == null)
      {
        return;
      }

      uGUITools.AddPrefab(uiRoot, prefabObj);
    }

    void OpenCanvas(bool enable)
    {
      m_UICanvas.enabled = enable;
    }

    RecruitInfo RecruitInfo { get { return Lobby.Instance.Info.TopInfo.RecruitInfo; } }

    public UIEnum.UI UID { get { return UIEnum.UI.RECRUIT_CHECK_DIALOG; } }

    /// <summary>
    /// Keyed by single-flag types only, so a combined value such as Elite or Normal has no entry.
    /// Title, Content and SubmitText are localization keys. Costs are per draw type; for example,
    /// Normal_x10 costs 20000 against 2000 for Normal_x1.
    /// </summary>
    Dictionary<RecruitType, RecruitData> mRecruitDict = new Dictionary<RecruitType, RecruitData>
    {
      { RecruitType.Elite_x10, new RecruitData("drv082", "drv075", false, "icon_goldcoin.png", 990, "btn001") },
      { RecruitType.Elite_x1, new RecruitData("drv082", "drv075", false, "icon_goldcoin.png", 99, "btn001") },
      { RecruitType.Recruit_x1, new RecruitData("drv082", "drv074", false, "icon_recruit.png", 10, "btn001") },
      { RecruitType.Normal_x10, new RecruitData("drv083", "drv081", false, "icon_Tcoin.png", 20000, "btn001") },
      { RecruitType.Normal_x1, new RecruitData("drv083", "drv081", false, "icon_Tcoin.png", 2000, "btn001") },
    };

    /// <summary>
    /// Each member is one bit so Elite and Normal can group several draw types; Elite covers both
    /// elite draws and Recruit_x1.
    /// </summary>
    [System.Flags]
    public enum RecruitType
    {
      None = 0,
      Elite_x10 = 1 << 0,
      Elite_x1 = 1 << 1,
      Recruit_x1 = 1 << 2,
      Normal_x10 = 1 << 3,
      Normal_x1 = 1 << 4,
      Elite = Elite_x10 | Elite_x1 | Recruit_x1,
      Normal = Normal_x10 | Normal_x1,
    }

    public class RecruitData
    {
      public string Title = string.Empty;
      public string Content = string.Empty;
      public bool ShowCard;
      public string Icon = string.Empty;
      public int Cost;
      public string SubmitText = string.Empty;

      public RecruitData(string title, string content, bool showCard, string icon, int cost, string submitText)
      {
        Title = title;
        Content = content;
        ShowCard = showCard;
        Icon = icon;
        Cost = cost;
        SubmitText = submitText;
      }
    }

    /// <summary>
    /// The args order must match what OpenPopUI reads: args[0] is the type and args[1] is the
    /// callback.
    /// </summary>
    public static void Open(RecruitType recruitType, UnityEngine.Events.UnityAction callback)
    {
      UIPanelManager.Open(Instance, false, recruitType, callback);
    }

    public void OpenPopUI(bool isPush, params object[] args)
    {
      var recruitType = (RecruitType)args[0];
      var callback = args[1] as UnityEngine.Events.UnityAction;

      SetLayout(recruitType, callback);

      OpenCanvas(true);

      // Only elite types move the recruit info container under this dialog.
      if (IsElite(recruitType))
      {
        RecruitInfo.AssignContainerHang(mTs);
      }
    }

    /// <summary>
    /// RestoreContainerHang is called on every close, whether the type was elite or not.
    /// </summary>
    public void ClosePopUI()
    {
      OpenCanvas(false);
      RecruitInfo.RestoreContainerHang();
    }

    void Awake()
    {
      // Cached for AssignContainerHang in OpenPopUI.
      mTs = transform;

      Instance = this;
    }

    void OnDestroy()
    {
      Instance = null;
    }

    void SetLayout(RecruitType recruitType, UnityEngine.Events.UnityAction callback)
    {
      var data = default(RecruitData);

      // An unknown or combined type leaves the dialog showing whatever layout it had before.
      if (!mRecruitDict.TryGetValue(recruitType, out data))
      {
        return;
      }

      m_TitleLocalize.SetLangKey(data.Title);
      m_ContextLocalize.SetLangKey(data.Content);
      m_SubmitLocalize.SetLangKey(data.SubmitText);
      SetCardVisible(data.ShowCard);
      SetCostInfo(data.Icon, data.Cost);

      // The dialog is reused, so listeners from earlier openings are cleared to keep an old
      // callback from firing.
      m_SubmitBtn.onClick.RemoveAllListeners();
      m_SubmitBtn.onClick.AddListener(() =>
      {
        // Closes the dialog first, then runs the callback, which may be null.
        UIPanelManager.Close(this);

        if (callback != null)
        {
          callback();
        }
      });
    }

    void SetCardVisible(bool visible)
    {
      m_CardInfo.CardGo.SetActive(visible);
    }

    void SetCostInfo(string iconName, int cost)
    {
      // 沒有檢查有效 iconName，設定錯誤將看到無效圖示並理解錯誤
      UGUISpriteTool.ChangerSprite(m_CostInfo.Icon, iconName);
      m_CostInfo.CostText.text = cost.ToString();
    }

    /// <summary>
    /// Passes the combined Elite mask as the first argument to EnumExtensions.HasFlag, with the
    /// requested type second.
    /// </summary>
    bool IsElite(RecruitType recruitType)
    {
      return EnumExtensions.HasFlag(RecruitType.Elite, recruitType);
    }

  }

}
