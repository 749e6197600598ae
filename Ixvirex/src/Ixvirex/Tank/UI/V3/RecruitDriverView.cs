/*
 * Shows a read-only detail panel for one driver id: name, title, rank, armor, damage, up to three
 * ability effects and a large portrait, all looked up from GameDataDownloader.DriverData. Like the
 * check dialog, it is a lazily created singleton, here instantiated under RecruitFlowMgrUGUI's
 * driver detail container, with Awake storing the instance. WaitForHide lets a coroutine open the
 * panel and wait until ClosePopUI switches off its UI canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
  public class RecruitDriverView : MonoBehaviour, IPopPanel
  {
    static RecruitDriverView mInstance;

    [SerializeField]
    Canvas m_UICanvas;

    [SerializeField]
    Canvas m_Canvas;

    [SerializeField]
    Text m_DesignationText;

    [SerializeField]
    Text m_NameText;

    [SerializeField]
    RatingBarUGUI m_RatingBar;

    [SerializeField]
    Text m_LvText;

    [SerializeField]
    Text m_ArmorValueText;

    [SerializeField]
    Text m_DamageValueText;

    [SerializeField]
    AbilityItem[] m_AbilityItems;

    [SerializeField]
    uGUILoadDriverFigure m_UGUILoadDriverFigure;

    [System.Serializable]
    public class AbilityItem
    {
      public Text NameText;
      public Text ValueText;
    }

    static string PREFAB_PATH = "Prefab/RecruitUI/RecruitDriverView";

    /// <summary>
    /// Reading this creates the panel on first use, and it returns null if the prefab cannot be
    /// loaded.
    /// </summary>
    public static RecruitDriverView Instance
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

    /// <summary>
    /// Whether the view was created, without creating it as Instance does.
    /// </summary>
    public static bool IsExist { get { return mInstance != null; } }

    static void InstanceUI()
    {
      var prefabObj = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;

      if (prefabObj == null)
      {
        return;
      }

      var uiRoot = RecruitFlowMgrUGUI.Instance.DriverDetailContainer;
      uGUITools.AddPrefab(uiRoot, prefabObj);
    }

    void OpenCanvas(bool enable)
    {
      m_UICanvas.enabled = enable;
    }

    public UIEnum.UI UID { get { return UIEnum.UI.RECRUIT_DRIVER_VIEW; } }

    /// <summary>
    /// args[0] must be the driver id string that OpenPopUI reads.
    /// </summary>
    public static void Open(string driverId)
    {
      UIPanelManager.Open(Instance, false, driverId);
    }

    public void OpenPopUI(bool isPush, params object[] args)
    {
      Refresh(args[0] as string);

      OpenCanvas(true);
    }

    public void ClosePopUI()
    {
      OpenCanvas(false);
    }

    /// <summary>
    /// Follows m_UICanvas, which OpenCanvas turns on when opening and off when closing.
    /// </summary>
    public bool IsVisible { get { return m_UICanvas.enabled; } }

    void Awake()
    {
      Instance = this;
    }

    void OnDestroy()
    {
      Instance = null;
    }

    /// <summary>
    /// Opens the view and yields each frame until m_UICanvas is disabled, so a recruit flow coroutine
    /// can wait for the player to close it.
    /// </summary>
    public static IEnumerator WaitForHide(string id)
    {
      Open(id);

      while (Instance.IsVisible)
      {
        yield return null;
      }
    }

    /// <summary>
    /// An id missing from the driver table leaves the previous driver's texts on screen. Armor and
    /// damage get a sign but no color.
    /// </summary>
    void Refresh(string driverId)
    {
      var driverObj = GameDataDownloader.DriverData;
      var driver = default(DriverElement);

      if (!driverObj.TryGetValue(driverId, out driver))
      {
        return;
      }

      m_DesignationText.text = dfGuiTools.GetLang(driver.Title);
      m_NameText.text = dfGuiTools.GetLang(driverId);

      m_RatingBar.SetRating(driver.Rank);

      var tempDriver = new Driver("0", driverId, 0d, 0, 0, 0, 0, 0, 0, null, false);

      m_ArmorValueText.text = GetFormatValue(driver.Armor, false);
      m_DamageValueText.text = GetFormatValue(driver.Power, false);

      // m_AbilityItems needs at least three entries, one per effect slot.
      SetAbilityItem(driver.Effect1Id, driver.Effect1Num, 0);
      SetAbilityItem(driver.Effect2Id, driver.Effect2Num, 1);
      SetAbilityItem(driver.Effect3Id, driver.Effect3Num, 2);

      m_UGUILoadDriverFigure.LoadFigure(driverId, uGUILoadDriverFigure.SIZE_500x640, null);
    }

    void SetAbilityItem(string id, int number, int index)
    {
      var item = m_AbilityItems[index];
      var nameText = item.NameText;
      var valueText = item.ValueText;

      // An empty effect id blanks both texts of the slot instead of hiding it.
      if (string.IsNullOrEmpty(id))
      {
        nameText.text = valueText.text = string.Empty;
      }
      else
      {
        nameText.text = dfGuiTools.GetLang(id);
        valueText.text = GetFormatValue(number, true);
      }
    }

    /// <summary>
    /// Non-negative values get a plus sign and, with tint, green rich-text color; negative values
    /// keep their own minus sign and turn red. For example, 5 gives
    /// &lt;color=#00ff00&gt;+5&lt;/color&gt;, -3 gives &lt;color=#ff0000&gt;-3&lt;/color&gt;, and 0
    /// without tint gives +0.
    /// </summary>
    public static string GetFormatValue(int n, bool useTint)
    {
      var isPositive = n >= 0;
      var symbol = isPositive ? "+" : string.Empty;
      var result = string.Empty;

      if (useTint)
      {
        var colorTint = isPositive ? "00ff00" : "ff0000";
        result = string.Format("<color=#{0}>{1}{2}</color>", colorTint, symbol, n);
      }
      else
      {
        result = string.Format("{0}{1}", symbol, n);
      }

      return result;
    }

  }

}
