/*
 * Keeps a screen-space HP bar above one DamageBehaviour. The owner is assigned through
 * OwnerDamageBehaviour, and Start hides the bar and fills in the legion tag, name and country
 * flag. Each LateUpdate, while the owner is alive, projects a point above it to the screen, scales
 * the bar by distance to the player's tank and hides it when the point is behind the camera. In
 * BloodyBattle it also hides enemy bars that fail a line-of-sight ray. ShowBuff adds buff icons
 * from a pool under ShowBuffIconPanel, one per buff id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 投射2D物件
/// </summary>
public class U_HPUICtrl : UGUIContainer
{
    public UGUIContainer HPContainer;
    public Text HpLabel;
    public Slider HpBar;
    public Image HPBarImage;
    public Text NameLabel;
    public UGUIContainer SignalIcon;
    public GameObject BuffIconGOPrefab;
    public RectTransform ShowBuffIconPanel;
    /// <summary>
    /// GetBuffIcon still adds an icon when the pool holds exactly this many, so up to six icons can
    /// be created.
    /// </summary>
    private int mMaxBuffIcon = 5;
    public Image Flag;
    #region 參數

    private float mPosRatio = 1f;
    /// <summary> 血條位置比例 </summary>
    public float PosRatio { get { return mPosRatio; } set { mPosRatio = value; } }
    /// <summary> 平常的血條高低 </summary>
    public float BaseHeight { get; set; }
    /// <summary> 潛望鏡模式的血條高低 </summary>
    public float PeriscopeModeHeight { get; set; }
    /// <summary> 潛望鏡模式的高低比例曲線 </summary>
    public AnimationCurve PeriscopeHpHeightCurve { get; set; }
    /// <summary> 高低比例曲線 </summary>
    public AnimationCurve HpHeightCurve { get; set; }

    DamageBehaviour mDamageBehaviour;
    bool mIsTank;
    List<BuffIcon> mShowBuffIconPool = new List<BuffIcon>();

    /// <summary>
    /// Read from TankCamera on every access rather than cached.
    /// </summary>
    public UnityEngine.Camera MainCamera { get { return TankCamera.Instance.MainCamera; } }
    /// <summary>
    /// The setter also records whether the owner is a TankDamage.
    /// </summary>
    public DamageBehaviour OwnerDamageBehaviour
    {
        get { return mDamageBehaviour; }
        set
        {
            mDamageBehaviour = value;
            mIsTank = (value is TankDamage) ? true : false;
        }
    }
    #endregion

    private void Start()
    {
        // Starts hidden; LateUpdate decides visibility once it has an owner and a camera.
        Hide();
        if (mDamageBehaviour != null)
        {
            // A non-empty legion tag goes on its own line above the object name.
            var labelDisplayText = string.IsNullOrEmpty(mDamageBehaviour.LegionTag) ? string.Empty : mDamageBehaviour.LegionTag + "\n";
            labelDisplayText += mDamageBehaviour.ObjectName;
            NameLabel.text = labelDisplayText;
            SetFlag();
        }
    }

    /// <summary>
    /// 計算血條要顯示的位置與数量
    /// </summary>
    private void LateUpdate()
    {
        // Nothing is updated, and visibility stays as it was, until the bar, owner and camera all
        // exist.
        if (HpBar == null || mDamageBehaviour == null || MainCamera == null)
        {
            return;
        }

        if (mDamageBehaviour.HP > 0)
		{
            // The height above the target depends on whether the camera is in periscope mode.
            float tempHei = TankCamera.Instance.PeriscopeMode ? PeriscopeModeHeight : BaseHeight;
            HpBar.maxValue = mDamageBehaviour.MaxHP;
            HpBar.value = mDamageBehaviour.HP;
            HpLabel.enabled = false;
            Vector3 targetPos = mDamageBehaviour.Trans.position;
            float offsetValue = -1f;
            RectTrans.localScale = Vector3.one;

            if (MainGame.RefTank != null && UGUISingleton<U_TankInput>.Instance != null && !UGUISingleton<U_TankInput>.Instance.PeriscopeOpen)
            {
                // Scale is |1 − distance/325| clamped to 0.6–1. For example 65 units gives 0.8 and
                // 200 gives 0.385, clamped to 0.6. Because of the absolute value, 650 units gives
                // 1 again.
                RectTrans.localScale = Vector3.one * Mathf.Clamp(Mathf.Abs(1f - Vector3.Distance(targetPos, MainGame.RefTank.BodyTrans.position) / 325f), 0.6f, 1f);
                // Maps scale 0.6 to an offset of −3 and scale 1 to 0, so 0.8 gives −1.5. Without a
                // player tank, or with the periscope open, the offset stays −1 at scale 1.
                offsetValue = Mathf.Lerp(-3f, 0f, Mathf.InverseLerp(0.6f, 1f, RectTrans.localScale.y));
            }
            // Subtracting the offset raises smaller bars; at scale 0.6 the bar sits 3 units
            // higher.
            targetPos.y += tempHei - offsetValue;
            uGUITools.SetWorldToScreenPos(targetPos, RectTrans, RectParnet);
            Vector3 downViewPos = MainCamera.WorldToScreenPoint(targetPos);
            // A negative z means the point is behind the camera, so the bar is hidden.
            IsVisible = downViewPos.z < 0 ? false : true;
            SetSignal();
        }
        else
        {
            IsVisible = false;
        }

        if (IsVisible && MainGame.InGameMode == GameMode.BloodyBattle)
        {
            if (MainGame.RefTank != null)
            {
                // Both ray ends are lifted 1.2 units above the detect points.
                Vector3 playerDetectPos = MainGame.RefTank.DamageBehaviour.DetectPoint + Vector3.up * 1.2f;
                Vector3 tarDetectPos = mDamageBehaviour.DetectPoint + Vector3.up * 1.2f;
                Vector3 rayDir = tarDetectPos - playerDetectPos;
                bool mIsOpps = RayTools.HitCheck<DamageBehaviour>(playerDetectPos, rayDir, Layers.BulletHitMask) != null ? true : false;

                bool mIsAlive = mDamageBehaviour.HP > 0 && mIsOpps ? true : false;
                // Only enemy bars are hidden by this check; teammates keep the visibility set
                // above.
                if (mDamageBehaviour.TeamID != MainGame.TeamID)
                {
                
                    this.IsVisible = mIsAlive;
                }
            }
        }
        // The HP part follows the owner's HP every frame, independent of the container's
        // visibility.
        HPContainer.IsVisible = mDamageBehaviour.HP > 0;
        // The bar's color is reapplied from the owner's team every frame.
        HPBarImage.color =  MainGame.GetTeamIconColor(mDamageBehaviour.TeamID);
    }

    private void OnDestroy()
    {
        // DamageHUD objects under the bar are hidden, not destroyed.
        RemoveChildren();
    }

    /// <summary>
    /// 設定信號強度
    /// </summary>
    public void SetSignal()
    {
        int value = mDamageBehaviour.PingTime;
        // The icon shows for an unknown ping (−1) or for 150 ms and above; 149 keeps it hidden.
        SignalIcon.IsVisible = value == -1 || value >= 150;
    }

    /// <summary>
    /// 設定玩家國籍
    /// </summary>
    public void SetFlag()
    {
        // The country value is used directly as the sprite name.
        UGUISpriteTool.ChangerSprite(this.Flag, mDamageBehaviour.UserCountry);
    }

    /// <summary>
    /// 移除血條掛在下面的物件
    /// </summary>
    private void RemoveChildren()
    {
        DamageHUD[] hudArry = RectTrans.GetComponentsInChildren<DamageHUD>();

        foreach (DamageHUD hud in hudArry)
        {
            hud.Hide();
        }
    }

    /// <summary>
    /// Shows the buff's icon ("icon_" + buff id) on the bar; a buff already shown keeps its icon,
    /// and none is added once the panel is full.
    /// </summary>
    public void ShowBuff(Buff buff)
    {
        BuffIcon icon = GetBuffIcon(buff.RefBuff.Id, mShowBuffIconPool, ShowBuffIconPanel.gameObject);
        // Null means the pool is full and no icon matched this buff, so the buff is not shown.
        if (icon == null)
            return;
        icon.BuffID = buff.RefBuff.Id;
        icon.gameObject.SetActive(true);
        // The sprite is loaded by a coroutine running on the icon's own behaviour.
        icon.StartCoroutine(U_BuffIconMgr.GetBuffIcon(icon.Icon, "icon_" + buff.RefBuff.Id));
    }

    private BuffIcon GetBuffIcon(string buffID, List<BuffIcon> buffList, GameObject countrerPoint)
    {
        // Matches on BuffID; a newly created icon has none until ShowBuff sets it after this
        // returns.
        BuffIcon result = buffList.Find((b) => { return b.BuffID == buffID; });
        if (result == null)
        {
            if (buffList.Count <= mMaxBuffIcon)
            {
                // Creates the prefab as a child of the panel and keeps it in the pool for reuse.
                GameObject obj = NGUITools.AddChild(countrerPoint, BuffIconGOPrefab);
                result = obj.GetComponent<BuffIcon>();
                buffList.Add(result);
            }
        }
        return result;
    }
}
