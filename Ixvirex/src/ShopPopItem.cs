/*
 * Fills a purchase popup for one tank part from a StoreItemParts record and turns a buy click into
 * a server request. Refresh sets the price, lock state, tank-type icon, buff panel, name, stars
 * and item picture. It then calls setParam, which picks a per-part-type routine that writes stat
 * rows through addParam. The rows are a pool in mParamGO indexed by mPoint: each routine resets
 * mPoint to 0 and fills rows in order, and overParam hides any rows left over from the previous
 * item. mData and mIsGold are set in Refresh and read later by the buy handler, so Refresh must
 * run before a purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Networking;
using JsonFx.Json;

public class ShopPopItem : MonoBehaviour
{
    /// <summary>
    /// Picks the icon and unit of a stat row; addParam builds the icon sprite name from the member
    /// name, so renaming a member changes which sprite is looked up.
    /// </summary>
    public enum ParamType
    {
        None, // 0
        /// <summary>
        /// 攻擊
        /// </summary>
        Dmg, // 1
        /// <summary>
        /// 射程
        /// </summary>
        Range, // 2
        /// <summary>
        /// AI時間
        /// </summary>
        Aim, // 3
        /// <summary>
        /// 命中量幅
        /// </summary>
        AccuracyRng, // 4

        HP, // 5
        Armor, // 6
        Reload, // 7
        View, // 8
        Speed, // 9
        Turret, // 10
        volume, // 11
        Repeated, // 12
    }

    [SerializeField]
    public UILabel m_NameLabel;
    [SerializeField]
    public UILabel m_PriceLabel;
    [SerializeField]
    public UISprite m_PriceIcon;
    [SerializeField]
    public Transform m_StartGrid;
    [SerializeField]
    public UISprite m_TankIcon;
    [SerializeField]
    public Transform m_ParamGrid;
    [SerializeField]
    public GameObject m_ParamPrefab;
    [SerializeField]
    public UIButton m_CancelButton;
    [SerializeField]
    public UIButton m_BuyButton;
    [SerializeField]
    public ShopPopBuff m_Buff;

    [SerializeField]
    private UITexture m_ItemIcon; // 道具本身
    //--------------

    // 資料物件
    private StoreItemParts mData;
    // 點位
    private int mPoint;

    /// <summary>
    /// True when PriceType is 1; it selects the gold icon here and is passed to OpenIAP when the
    /// buy check fails.
    /// </summary>
    private bool mIsGold;

    // 參數儲存清單
    private List<GameObject> mParamGO = new List<GameObject>();

    /// <summary>
    /// Sets the row prefab and all its children to the grid's layer before any row is cloned from
    /// it, so cloned rows draw on the grid's layer.
    /// </summary>
    private void Awake()
    {
        NGUITools.SetLayer(m_ParamPrefab, m_ParamGrid.gameObject.layer);
    }


    /// <summary>
    /// The cancel handler stays hooked from Start to OnDestroy, while the buy handler is hooked
    /// only while the object is enabled.
    /// </summary>
    void Start()
    {
        UIEventListener.Get(m_CancelButton.gameObject).onClick += onCancelEvent;
    }
    void OnEnable()
    {
        UIEventListener.Get(m_BuyButton.gameObject).onClick += onBuyEvent;
    }
    void OnDisable()
    {
        UIEventListener.Get(m_BuyButton.gameObject).onClick -= onBuyEvent;
    }

    void OnDestroy()
    {
        UIEventListener.Get(m_CancelButton.gameObject).onClick -= onCancelEvent;
        // Removing the buy handler a second time is harmless if OnDisable already removed it,
        // because removing a delegate that is not in the list has no effect.
        UIEventListener.Get(m_BuyButton.gameObject).onClick -= onBuyEvent;
    }

    /// <summary>
    /// 刷新StoreItemParts
    /// </summary>
    public void Refresh(StoreItemParts data)
    {
        mData = data;

        // PriceType 1 means gold; any other value means coin.
        mIsGold = Utility.ConvertToInt16( data.PriceType, 1) == 1 ? true : false;

        //價格
        m_PriceLabel.text = Utility.ConvertToString(data.Price, string.Empty);
        m_PriceIcon.spriteName = mIsGold? "icon_gold" : "icon_coin";

        // Only UnlockState 1 allows buying; otherwise the button's collider is turned off so it
        // gets no clicks, and its sprites are drawn at half alpha. onBuyEvent checks this again.
        if(data.UnlockState == 1)
        {
            m_BuyButton.collider.enabled = true;
            CommonTools.SetChildsSpriteAlpha(m_BuyButton.transform, 1.0f);
        }
        else
        {
            m_BuyButton.collider.enabled = false;
            CommonTools.SetChildsSpriteAlpha(m_BuyButton.transform, 0.5f);
        }

        if (data.EquipInfo != null)
        {
            if (data.EquipInfo.TankType == TankType.Null)
            {
                m_TankIcon.enabled = false;
            }
            else
            {
                m_TankIcon.enabled = true;
                m_TankIcon.spriteName = CommonTools.GetTankIconName(data.EquipInfo.TankType);
            }

            // The buff panel is shown only for a gun or sub-weapon whose CurrentEffect is set;
            // every other case hides it.
            GunData _item = data.EquipInfo as GunData;
            SubWeaponData _item1 = data.EquipInfo as SubWeaponData;

            if (_item != null && _item.CurrentEffect != null)
            {
                m_Buff.gameObject.SetActive(true);
                m_Buff.Refresh((_item as GunData).CurrentEffect);
            }
            else if (_item1 != null && _item1.CurrentEffect != null)
            {
                m_Buff.gameObject.SetActive(true);
                m_Buff.Refresh((_item1 as SubWeaponData).CurrentEffect);
            }
            else
            {
                m_Buff.gameObject.SetActive(false);
            }

            //名稱
            m_NameLabel.text = Utility.ConvertToString(data.EquipInfo.Name, string.Empty);
            //星等
            CommonTools.SetRatingStar(m_StartGrid, Utility.ConvertToUInt16(data.EquipInfo.Star, 0), 16);
        }
        else
        {
            // With no EquipInfo the price and picture are still shown, but the name, tank icon,
            // buff and stars are blanked.
            m_TankIcon.enabled = false;
            m_Buff.gameObject.SetActive(false);
            //名稱
            m_NameLabel.text = string.Empty;
            //星等
            CommonTools.SetRatingStar(m_StartGrid, 0, 16);
        }


        // 載入道具圖片
        Vector3 _v = new Vector3(150, 150, 1);
        // The picture is loaded from ItemSerial rather than EquipInfo, so it is set in both
        // branches above.
        CommonTools.AddIconTexture(m_ItemIcon, mData.ItemSerial, _v);

        // 設置參數
        setParam();
    }

    /// <summary>
    /// 設定參數UI內容
    /// </summary>
    private void setParam()
    {
        // Dispatches on ItemType, not on the runtime class of EquipInfo; each routine then casts
        // EquipInfo and returns early when the cast gives null. Part types with no routine hide
        // every row.
        switch (mData.ItemType)
        {
        case TankEquipmentType.Gun:
            showGunParam();
            break;

        case TankEquipmentType.Turret:
            showTurretParam();
            break;

        case TankEquipmentType.Body:
            showBodyParam();
            break;

        case TankEquipmentType.SubWeapon:
            showSubWeaponParam();
            break;

        default:
            vClearParam();
            break;
        }
    }

    /// <summary>
    /// 顯示主砲參數
    /// </summary>
    private void showGunParam()
    {
        GunData item = mData.EquipInfo as GunData;

        if( item == null )
        {
            return;
        }

        // Restarting the index makes this item's rows overwrite the previous item's rows, starting
        // from the first.
        mPoint = 0;

        //傷害
        addParam("dlg0126", item.MinPower + "~" + item.MaxPower, ParamType.Dmg);
        //射程
        addParam("dlg0127", Utility.ConvertToString(item.Range, string.Empty), ParamType.Range);
        //AI時間
        addParam("dlg0128", Utility.ConvertToString(item.AimTime, string.Empty), ParamType.Aim);
        //命中量幅
        addParam("dlg0141", item.MinHit + "~" + item.MaxHit, ParamType.AccuracyRng);
        //裝填
        addParam("dlg01271", item.Times.ToString(), ParamType.Repeated);

        // Hides any pooled rows past the five written above, then lays the grid out again.
        overParam();

        m_ParamGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 顯示砲塔參數
    /// </summary>
    private void showTurretParam()
    {
        TurretData item = mData.EquipInfo as TurretData;

        if( item == null )
        {
            return;
        }

        mPoint = 0;

        //生命
        addParam("dlg0124", Utility.ConvertToString(item.Hp, string.Empty), ParamType.HP);
        //裝甲
        addParam("dlg0125", Utility.ConvertToString(item.Armor, string.Empty), ParamType.Armor);
        //功能 砲塔
        addParam("dlg0131", Utility.ConvertToString(item.Turn, string.Empty), ParamType.Turret);
        //裝填
        addParam("dlg0129", Utility.ConvertToString(item.ReloadTime, string.Empty), ParamType.Reload);
        //視距
        addParam("dlg0133", Utility.ConvertToString(item.ViewRange, string.Empty), ParamType.View);

        overParam();

        m_ParamGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 顯示車體參數
    /// </summary>
    private void showBodyParam()
    {
        BodyData item = mData.EquipInfo as BodyData;

        if( item == null )
        {
            return;
        }

        // Four rows follow; the body's turn value is tagged ParamType.Turret, so it shares the
        // turret's icon and " d/s" unit.
        mPoint = 0;

        //生命
        addParam("dlg0124", Utility.ConvertToString(item.Hp, string.Empty), ParamType.HP);
        //裝甲
        addParam("dlg0125", Utility.ConvertToString(item.Armor, string.Empty), ParamType.Armor);
        //功能 旋向
        addParam("dlg0132", Utility.ConvertToString(item.Turn, string.Empty), ParamType.Turret);
        //移速
        addParam("dlg0130", Utility.ConvertToString(item.Speed, string.Empty), ParamType.Speed);

        overParam();

        m_ParamGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 顯示副砲參數
    /// </summary>
    private void showSubWeaponParam()
    {
        SubWeaponData item = mData.EquipInfo as SubWeaponData;

        if( item == null )
    {
            return;
        }

        mPoint = 0;

        //傷害
        addParam("dlg0126", item.MinPower + "~" + item.MaxPower, ParamType.Dmg);
        //裝填
        addParam("dlg0129", Utility.ConvertToString(item.ReloadTime, string.Empty), ParamType.Reload);
        //發射個數
        addParam("dlg0138", Utility.ConvertToString(item.Amount, string.Empty), ParamType.volume);

        // Only three rows are written here, so after a gun or turret with five rows, rows 3 and 4
        // are hidden.
        overParam();

        m_ParamGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 掃過隱藏參數
    /// </summary>
    private void overParam()
    {
        // Hides every pooled row from index mPoint to the end; rows are only hidden and later
        // reused, never destroyed.
        for (int i = mPoint; i < mParamGO.Count; i++)
        {
            mParamGO[i].SetActive(false);
        }
    }

    /// <summary>
    /// 加入新的攻防參數
    /// </summary>
    /// <param name="_value">對應值</param>
    private void addParam(string _key, string _value, ParamType _type)
    {
        // mPoint equals the pool size when a new row is needed. With three pooled rows, the call
        // with mPoint 3 clones the prefab under the grid, while calls with mPoint 0 to 2
        // reactivate an existing row.
        if (mPoint + 1 > mParamGO.Count)
        {
            GameObject tempGO = NGUITools.AddChild(m_ParamGrid.gameObject, m_ParamPrefab);
            mParamGO.Add(tempGO);
        }
        else
        {
            mParamGO[mPoint].SetActive(true);
        }

        LocalizeTools.SetChildTextWithLocalize(mParamGO[mPoint].transform, "Title", _key);
        // The unit from GetParamUINT is appended to the value; for example, a Range of 300 becomes
        // "300 m".
        LocalizeTools.SetChildText(mParamGO[mPoint].transform, "Value", _value + GetParamUINT(_type));

        UISprite _icon = mParamGO[mPoint].transform.FindChild ("Icon").GetComponent<UISprite>();
        // None hides the icon; any other type builds the sprite name from the member, so
        // ParamType.Dmg gives "Garage_Spec_Dmg".
        if (_type == ParamType.None)
        {
            _icon.enabled = false;
        }
        else 
        {
            _icon.enabled = true;
            _icon.spriteName = "Garage_Spec_" + _type.ToString ();
        }



        // Incrementing after the write keeps mPoint equal to the number of rows filled so far, and
        // overParam starts hiding from there.
        mPoint++;
    }

    /// <summary>
    /// 取得UI符號
    /// </summary>
    private string GetParamUINT(ParamType _type)
    {
        // Aim and Reload get " s", Range and View " m", Speed " km/h" and Turret " d/s"; every
        // other type, including Dmg and AccuracyRng, gets no suffix.
        switch (_type)
        {
            case ParamType.Aim:
            case ParamType.Reload:
                {
                    return " s";
                }

            case ParamType.Range:
            case ParamType.View:
                {
                    return " m";
                }

            case ParamType.Speed:
                {
                    return " km/h";
                }

            case ParamType.Turret:
                {
                    return " d/s";
                }

            default:
                {
                    return string.Empty;
                }
        }
    }

    /// <summary>
    /// 隱藏參數根節點下的所有子物件
    /// </summary>
    private void vClearParam()
    {
        // Used when ItemType has no stat routine; it hides every pooled row and leaves mPoint
        // unchanged.
        foreach (GameObject go in mParamGO)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// 設定Child物件的UILabel字串
    /// </summary>
    private bool setChildTxt(Transform _parent, string _objName, string _info)
    {
        // Returns true only when a child with that name exists and carries a UILabel; otherwise
        // nothing changes.
        Transform child = _parent.FindChild(_objName);

        if ( child != null )
        {
            UILabel _label = child.GetComponent<UILabel>();

            if (_label != null)
            {
                _label.text = _info;
                return true;
            }
        }

        return false;
    }

    //按下取消
    void onCancelEvent(GameObject go)
    {
        // Cancel switches the shop back to its content page instead of closing this object itself.
        MonoSingleton<ShopUI>.Instance.Mode = ShopUI.PageMode.Content;
        SoundEffectManager.ClickSound();
    }

    //按下購買
    void onBuyEvent(GameObject go)
    {
        SoundEffectManager.ClickSound();
        // Locked items do nothing beyond the click sound. Otherwise SaleId is wrapped in a
        // one-element JSON array and sent with the buy_component command, or in-app purchase opens
        // for the currency in mIsGold when CheckStoreItemPartBuyType fails.
        if(mData.UnlockState == 1)
        {
            if (ShopUI.CheckStoreItemPartBuyType(mData))
            {
                string _str;
                List<string> _buyList = new List<string>();
                _buyList.Add(mData.SaleId);
                _str = JsonWriter.Serialize(_buyList);
                NetworkManager.Instance.WriteSocket("buy_component " + _str);
            }
            else
            {
                MonoSingleton<ShopUI>.Instance.OpenIAP(mIsGold);
            }
        }
    }
}
