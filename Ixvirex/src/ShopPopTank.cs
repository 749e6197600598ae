/*
 * Shows a purchase popup for a whole tank offer. It lists each part's name and price in fixed
 * rows, shows the tank's own price, discount and stars, and builds a 3D preview from the parts'
 * serials. The public Refresh fills the rows, collects the serials and reads the tank type from
 * the body part. It then calls the private Refresh with the Tank part, which stores mData and
 * mIsGold for onBuyEvent. The preview TankReplace is created on the first Refresh, reused
 * afterwards, and kept on the "Hide" layer until WaitTank sees its parts loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Networking;
using JsonFx.Json;

public class ShopPopTank : MonoBehaviour
{
    [SerializeField]
    public UISprite m_TankIcon;
    [SerializeField]
    public UILabel m_NameLabel;
    [SerializeField]
    public UILabel m_PriceLabel;
    [SerializeField]
    public UILabel m_OldPriceLabel;
    [SerializeField]
    public UILabel m_DiscoutLabel;
    [SerializeField]
    public Transform m_StartGrid;
    [SerializeField]
    public UIButton m_CancelButton;
    [SerializeField]
    public UIButton m_BuyButton;
    [SerializeField]
    public UISprite m_PriceIcon;
    [SerializeField]
    public UISprite m_OldPriceIcon;
    /// <summary>
    /// Holds one Param row per part slot, wired in the inspector and filled by vSetParam.
    /// </summary>
    [System.Serializable]
    public class TankShopParam
    {
        public Param Gun;
        public Param Turret;
        public Param Hull;
        public Param SubGun;
        public Param Paint;
        public Param Camouflag;
        public Param Decals;
    }

    /// <summary>
    /// Value and Icon may be left unassigned; vSetParam then fills only the widgets that exist.
    /// </summary>
    [System.Serializable]
    public class Param
    {
        public UILabel Title;
        public UILabel Value;
        public UISprite Icon;
    }

    public TankShopParam m_TankShopParam;

    private bool mIsGold = false;
    private StoreItemParts mData;

    /// <summary>
    /// Created on the first Refresh and parented to this object, so later refreshes only swap its
    /// parts.
    /// </summary>
    private TankReplace mTankReplace = null;

    void Start()
    {
        UIEventListener.Get(m_CancelButton.gameObject).onClick += vOnCancelEvent;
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
        UIEventListener.Get(m_CancelButton.gameObject).onClick -= vOnCancelEvent;
        UIEventListener.Get(m_BuyButton.gameObject).onClick -= onBuyEvent;
    }

    /// <summary>
    /// 刷新StoreItem
    /// </summary>
    public void Refresh(StoreItem data)
    {
        // The serials start empty, so a missing part reaches ReplacePart as an empty string; _type
        // stays Null unless the body part has EquipInfo.
        TankType _type = TankType.Null;
        StoreItemParts _part = null;
        string _cSerial = string.Empty;
        string _tSerial = string.Empty;
        string _gSerial = string.Empty;
        string _bSerial = string.Empty;
        string _pSerial = string.Empty;
        string _fSerial = string.Empty;


        // A missing part leaves its serial empty and clears its row.
        _part = data.GetParts(TankEquipmentType.Gun);
        vSetParam(m_TankShopParam.Gun, _part);
        if(_part != null)
        {
            _gSerial = _part.ItemSerial;
        }

        _part = data.GetParts(TankEquipmentType.Turret);
        vSetParam(m_TankShopParam.Turret, _part);
        if(_part != null)
        {
            _tSerial = _part.ItemSerial;
        }

        _part = data.GetParts(TankEquipmentType.Body);
        vSetParam(m_TankShopParam.Hull, _part);
        if(_part != null)
        {
            if (_part.EquipInfo != null)
            {
                _type = _part.EquipInfo.TankType;
            }
            _cSerial = _part.ItemSerial;
        }

        _part = data.GetParts(TankEquipmentType.SubWeapon);
        vSetParam(m_TankShopParam.SubGun, _part);
        if(_part != null)
        {
            _bSerial = _part.ItemSerial;
        }

        _part = data.GetParts(TankEquipmentType.Paint);
        vSetParam(m_TankShopParam.Paint, _part);
        if(_part != null)
        {
            _pSerial = _part.ItemSerial;
        }

        _part = data.GetParts(TankEquipmentType.Camouflage);
        vSetParam(m_TankShopParam.Camouflag, _part);
        if(_part != null)
        {
            _fSerial = _part.ItemSerial;
        }

        // The decal row is filled, but its serial is not collected, so ReplacePart gets an empty
        // string in that slot.
        _part = data.GetParts(TankEquipmentType.Decal);
        vSetParam(m_TankShopParam.Decals, _part);

        // The header and price come from the Tank part, the stars from the whole item and the icon
        // from the body's tank type.
        Refresh(data.GetParts(TankEquipmentType.Tank), data.GetStar(), _type);

        if (mTankReplace == null)
        {
            {
                // A new GameObject starts at scale 1, so the multiply below gives 0.2 on every
                // axis.
                GameObject go = new GameObject();
                go.transform.parent = transform;
                go.transform.localPosition = new Vector3(186.9852f, -175.8401f, -186.3022f);
                go.transform.localScale = go.transform.localScale * 0.2f;
                go.transform.localRotation = Quaternion.Euler(new Vector3(0, 218.57f, 0));
                mTankReplace = go.AddComponent<TankReplace>();
                mTankReplace.ReplacePart(_cSerial, _tSerial, _gSerial, _bSerial, _pSerial, _fSerial, string.Empty, false);
            }
        }
        else
        {
            mTankReplace.ReplacePart(_cSerial, _tSerial, _gSerial, _bSerial, _pSerial, _fSerial, string.Empty, false );
        }

        // The model stays on the Hide layer while parts load; WaitTank moves it once ReplaceDone
        // is true.
        NGUITools.SetLayer(mTankReplace.gameObject, LayerMask.NameToLayer("Hide"));
        StartCoroutine(WaitTank());
    }

    /// <summary>
    /// A null part blanks Title and Value. Otherwise Title gets the part name (empty without
    /// EquipInfo), Value the price and Icon the currency from PriceType, and each step stops when
    /// the next widget is unassigned.
    /// </summary>
    private void vSetParam(Param _param, StoreItemParts _data)
    {
        if (_data == null)
        {
            _param.Title.text = string.Empty;
            if (_param.Value != null)
            {
                _param.Value.text = string.Empty;
            }
            return;
        }

        _param.Title.text = _data.EquipInfo != null ? _data.EquipInfo.Name : string.Empty;

        if (_param.Value == null)
        {
            return;
        }

        _param.Value.text = _data.Price.ToString();

        if (_param.Icon == null)
        {
            return;
        }

        _param.Icon.spriteName = Utility.ConvertToInt16( _data.PriceType, 1) == 1 ? "icon_gold" : "icon_coin";
    }

    /// <summary>
    /// Checks ReplaceDone once before the first yield and then once per frame. When it is true, it
    /// freezes the model's animations, hides broken tracks and smoke, and moves the model to the
    /// Ignore Raycast layer.
    /// </summary>
    IEnumerator WaitTank()
    {
        bool bOver = false;
        while (bOver == false)
        {
            if (mTankReplace.ReplaceDone)
            {
                mTankReplace.StopAllTankAnimation (false);
                mTankReplace.HideBrokenTrackAndSmoke ();
                NGUITools.SetLayer(mTankReplace.gameObject, LayerMask.NameToLayer("Ignore Raycast"));
                bOver = true;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// 刷新StoreItemParts
    /// </summary>
    private void Refresh(StoreItemParts data, int star, TankType tankType)
    {
        mData = data;
        
        mIsGold = Utility.ConvertToInt16( data.PriceType, 1) == 1 ? true : false;

        //名稱
        m_NameLabel.text = Utility.ConvertToString(data.TankName, string.Empty);
        //價格
        m_PriceLabel.text = Utility.ConvertToString(data.Price, "--");
        // Gold prices get a fixed gold-tinted colour; coin prices are white.
        m_PriceLabel.color = mIsGold ? new Color(1.0f, 0.847f, 0) : Color.white;
        // DiscountHint 1 and 2 show fixed localized tags; 3 formats Discount into a localized
        // string and rebuilds the old price.
        switch (data.DiscountHint)
        {
        case 1://"Hot";
            m_DiscoutLabel.text = Localization2.instance.Get("dlg01231");
            break;
        case 2://"New";
            m_DiscoutLabel.text = Localization2.instance.Get("dlg01232");
            break;
        case 3://"{0}折";
            {
                m_DiscoutLabel.text = string.Format(Localization2.instance.Get("dlg01233"), data.Discount);

                float _discount = Utility.ConvertToFloat(data.Discount, 0);
                float _price = Utility.ConvertToFloat(data.Price, 0);
                // Discount is treated as a percentage off, so the old price is price / (1 -
                // discount/100), rounded up: a price of 75 at discount 30 gives 75 / 0.7 = 107.14,
                // shown as 108.
                _price = Utility.ConvertToFloat(System.Math.Ceiling(_price / (1 - _discount / 100)), 0);
                m_OldPriceLabel.text = _price.ToString();
                m_OldPriceIcon.spriteName = mIsGold ? "icon_gold" : "icon_coin";
            }
            break;
        default:
            m_DiscoutLabel.text = string.Empty;
            break;
        }
        // The old price is shown only when DiscountHint is 3 and Discount is above 0.
        m_OldPriceIcon.enabled = m_OldPriceLabel.enabled = data.DiscountHint == 3 && Utility.ConvertToFloat(data.Discount, 0) > 0;

        m_PriceIcon.spriteName = mIsGold ? "icon_gold" : "icon_coin";

        CommonTools.SetRatingStar(m_StartGrid, star, 16);

        m_TankIcon.spriteName = CommonTools.GetTankIconName(tankType);
    }

    //按下取消
    void vOnCancelEvent(GameObject go)
    {
        SoundEffectManager.ClickSound();
        MonoSingleton<ShopUI>.Instance.Mode = ShopUI.PageMode.Content;
    }

    //按下購買
    void onBuyEvent(GameObject go)
    {
        SoundEffectManager.ClickSound();
        // Sends the Tank part's SaleId as a one-element JSON array with the buy_tank command, or
        // opens in-app purchase for the matching currency when the check fails.
        if(ShopUI.CheckStoreItemPartBuyType(mData))
        {
            string _str;
            List<string> _buyList = new List<string>();
            _buyList.Add(mData.SaleId);
            _str = JsonWriter.Serialize(_buyList);
            NetworkManager.Instance.WriteSocket("buy_tank " + _str);
        }
        else
        {
            MonoSingleton<ShopUI>.Instance.OpenIAP(mIsGold);
        }
    }
}
