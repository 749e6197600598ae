/*
 * Fills the shop's detail panel for a whole tank offer: ten aggregate stat rows, the tank's name,
 * price and discount tag, stars, lock state, one module entry per part, and a 3D preview. Refresh
 * does all of this in one pass from a StoreItem and keeps the item in mData, which the buy button
 * hands to ShopUI.OpenTankBox. Stat rows are pooled in mParamListGO and indexed by mPoint, while
 * module entries are destroyed and rebuilt on every call. The preview TankReplace is created once,
 * reused, and hidden until WaitTank sees its parts loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Networking;

public class ShopProductInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject m_TankParamGrid;
    [SerializeField]
    private GameObject m_TankParamPrefab;
    
    [SerializeField]
    private Transform m_TankStarGrid;
    [SerializeField]
    private UILabel m_TankNameLabel;
    [SerializeField]
    private UILabel m_TankPriceLabel;
    [SerializeField]
    private UISprite m_TankPriceIcon;
    [SerializeField]
    private UILabel m_TankDiscountLabel;
    [SerializeField]
    private Transform m_ModuleGrid;
    [SerializeField]
    private GameObject m_ModulePrefab;
    
    [SerializeField]
    private UIButton m_BuyButton;


    [SerializeField]
    private UISprite m_TankIcon;
    [SerializeField]
    private UISprite m_LockLevel;
    [SerializeField]
    private UILabel m_LockMessage;

    /// <summary>
    /// Created on the first Refresh; later calls only swap its parts.
    /// </summary>
    private TankReplace mTankReplace = null;

    private StoreItem mData;
    /// <summary>
    /// Index of the next stat row to fill; Refresh resets it to 0.
    /// </summary>
    private int mPoint;

    /// <summary>
    /// Stat rows, created on first use and then rewritten in place.
    /// </summary>
    private List<GameObject> mParamListGO = new List<GameObject>();

    void Start()
    {
        UIEventListener.Get(m_BuyButton.gameObject).onClick += onBuyTankClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(m_BuyButton.gameObject).onClick -= onBuyTankClick;
    }

    /// <summary>
    /// 購買戰車按鈕功能
    /// </summary>
    void onBuyTankClick(GameObject go)
    {
        // The click does not buy anything itself; it opens the tank box with the stored item, so
        // Refresh must have run first.
        SoundEffectManager.ClickSound();
        MonoSingleton<ShopUI>.Instance.OpenTankBox(mData);
    }

    public void Refresh(StoreItem data)
    {
        mData = data;
        // Ten rows are written in a fixed order on every call, so after the first Refresh the pool
        // holds ten rows and no more are added.
        mPoint = 0;
        putTankParam("dlg0124", System.Convert.ToString(data.GetHp()), 0);
        putTankParam("dlg0125", System.Convert.ToString(data.GetArmor()), 1);
        putTankParam("dlg0126", System.Convert.ToString(data.GetDamage()), 2);
        putTankParam("dlg0127", System.Convert.ToString(data.GetRange()) + " m", 3);
        putTankParam("dlg0128", System.Convert.ToString(data.GetAimTime()) + " s", 4);
        putTankParam("dlg0129", System.Convert.ToString(data.GetReloadTime()) + " s", 5);
        putTankParam("dlg0130", System.Convert.ToString(data.GetSpeedLimit()) + " km/h", 6);
        putTankParam("dlg0131", System.Convert.ToString(data.GetTurretTraverse()) + " d/s", 7);
        putTankParam("dlg0133", System.Convert.ToString(data.GetViewRange()) + " m", 8);
        putTankParam("dlg0132", System.Convert.ToString(data.GetTankTraverse()) + " d/s", 9);

        UIGrid _grid = m_TankParamGrid.GetComponent<UIGrid>();
        if (_grid != null)
        {
            _grid.Reposition();
        }


        // The Tank and Body parts are dereferenced without null checks, so the item must contain
        // both; the same holds for Turret, Gun and SubWeapon below, while Paint, Camouflage and
        // Decal may be absent.
        StoreItemParts _tankData = data.GetParts(TankEquipmentType.Tank);
        m_TankNameLabel.text = Utility.ConvertToString(_tankData.TankName, string.Empty);
        m_TankPriceLabel.text = Utility.ConvertToString(_tankData.Price, string.Empty);
        m_TankPriceIcon.spriteName = Utility.ConvertToInt16( _tankData.PriceType, 1) == 1 ? "icon_gold" : "icon_coin";

        // Same DiscountHint mapping as the tank popup, but this panel shows only the tag and no
        // old price.
        switch (_tankData.DiscountHint)
        {
        case 1://"Hot";
            m_TankDiscountLabel.text = Localization2.instance.Get("dlg01231");
            break;
        case 2://"New";
            m_TankDiscountLabel.text = Localization2.instance.Get("dlg01232");
            break;
        case 3://"{0}折";
            m_TankDiscountLabel.text = string.Format(Localization2.instance.Get("dlg01233"), _tankData.Discount);
            break;
        default:
            m_TankDiscountLabel.text = string.Empty;
            break;
        }

        CommonTools.SetRatingStar(m_TankStarGrid, data.GetStar(), 16);

        EquipmentData _bodyData = data.GetParts(TankEquipmentType.Body).EquipInfo;
        if(_bodyData != null)
        {
            m_TankIcon.spriteName = CommonTools.GetTankIconName(_bodyData.TankType);
        }

        // A locked tank disables the buy button and shows the unlock level as a sprite named with
        // two digits (UnlockLevel 5 gives "lv_05"), plus UnlockMessage placed between two
        // localized strings.
        if(_tankData.UnlockState == 1)
        {
            m_LockLevel.enabled = m_LockMessage.enabled = false;
            m_BuyButton.isEnabled = true;
        }
        else
        {
            m_BuyButton.isEnabled = false;
            m_LockLevel.enabled = m_LockMessage.enabled = true;
            m_LockLevel.spriteName = "lv_" + _tankData.UnlockLevel.ToString("00");
            m_LockMessage.text = Localization2.instance.Get("dlg00111") + " " + _tankData.UnlockMessage + " " + Localization2.instance.Get("dlg00112");
        }

        // Module entries are cleared and rebuilt, one for each part other than the Tank part, in
        // the dictionary's enumeration order.
        CommonTools.ClearChild(m_ModuleGrid);
        foreach (KeyValuePair<TankEquipmentType, StoreItemParts> _part in data.ItemParts)
        {
            if (_part.Key != TankEquipmentType.Tank)
            {
                // The prefab is moved to the grid's layer before cloning, so each entry and its
                // children draw on that layer.
                NGUITools.SetLayer(m_ModulePrefab, m_ModuleGrid.gameObject.layer);
                
                GameObject _module = NGUITools.AddChild(m_ModuleGrid.gameObject, m_ModulePrefab);
                ShopProductModule _script = _module.GetComponent<ShopProductModule>();
                _script.Refresh(_part.Value);
            }
        }

        UIGrid _grid1 = m_ModuleGrid.GetComponent<UIGrid>();
        if( _grid1 != null )
        {
            _grid1.Reposition();
        }
        // After the rebuild, the enclosing draggable panel is scrolled back to its start position.
        NGUITools.FindInParents<UIDraggablePanel>(_grid1.gameObject).ResetPosition();
        string _cSerial = data.GetParts(TankEquipmentType.Body).ItemSerial;
        string _tSerial = data.GetParts(TankEquipmentType.Turret).ItemSerial;
        string _gSerial = data.GetParts(TankEquipmentType.Gun).ItemSerial;
        string _sSerial = data.GetParts(TankEquipmentType.SubWeapon).ItemSerial;
        string _pSerial = string.Empty;
        string _fSerial = string.Empty;

        StoreItemParts _temp = null;
        _temp = data.GetParts(TankEquipmentType.Paint);
        if(_temp != null)
            _pSerial = _temp.ItemSerial;

        _temp = data.GetParts(TankEquipmentType.Camouflage);
        if(_temp != null)
            _fSerial = _temp.ItemSerial;

        // The decal part is looked up, but ReplacePart receives an empty string in its slot.
        _temp = data.GetParts(TankEquipmentType.Decal);

        if (mTankReplace == null)
        {
            {
                GameObject go = new GameObject();
                go.transform.parent = transform;
                go.transform.localPosition = new Vector3(-139.3909f, -61.51639f, -186.3022f);
                go.transform.localScale = go.transform.localScale * 0.2f;
                go.transform.localRotation = Quaternion.Euler(new Vector3(0, 218.57f, 0));
                mTankReplace = go.AddComponent<TankReplace>();
                mTankReplace.ReplacePart(_cSerial, _tSerial, _gSerial, _sSerial, _pSerial, _fSerial, string.Empty, false);
            }
        }
        else
        {
            mTankReplace.ReplacePart(_cSerial, _tSerial, _gSerial, _sSerial, _pSerial, _fSerial, string.Empty, false );
        }

        // The model stays hidden until WaitTank sees ReplaceDone, then moves to Ignore Raycast.
        NGUITools.SetLayer(mTankReplace.gameObject, LayerMask.NameToLayer("Hide"));
        StartCoroutine(WaitTank());


        // Turns off each collider under the model at the moment this line runs.
        Collider[] _cs = mTankReplace.GetComponentsInChildren<Collider>();
        foreach (Collider c in _cs)
        {
            c.enabled = false;
        }
    }

    /// <summary>
    /// Checks ReplaceDone once per frame; when it is true, it freezes the animations, hides broken
    /// tracks and smoke, and moves the model to Ignore Raycast.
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
    /// New rows are named after _sort, the stat's fixed position from 0 to 9; reused rows keep that
    /// name and only get new Title and Value text.
    /// </summary>
    private void putTankParam(string _key, string _value, int _sort)
    {
        GameObject tempGO;
        if (mPoint + 1 > mParamListGO.Count)
        {
            tempGO = NGUITools.AddChild(m_TankParamGrid, m_TankParamPrefab);
            tempGO.name = System.Convert.ToString(_sort);
            mParamListGO.Add(tempGO);
        }
        else
        {
            tempGO = mParamListGO[mPoint];
        }

        LocalizeTools.SetChildTextWithLocalize(tempGO.transform, "Title", _key);
        LocalizeTools.SetChildText(tempGO.transform, "Value", _value);

        mPoint++;
    }
}
