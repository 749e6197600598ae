/*
 * Fills the detail popup for one equipment item and runs its sell and repair requests.
 * SetPopupItemInfo is the entry point: it turns the item's stats into "title: value" lines and its
 * effects into a "name:info:icon,name:info:icon" string, which SetInvertoryItemInfo and
 * SetItemBuffInfo split back into UI fields. A confirmed sell or repair sends a command through
 * the base class's WriteSocket and records the request in mPopUPType. The reply then arrives in
 * the Success or Fail override, which acts on that request type and resets it to Null. After a
 * sale, ContinueClick closes the popup through GarageMgr.OnBack. After a repair, RepairDone
 * redraws the popup; both refresh the garage lists.
 */
using Ixvirex;
using UnityEngine;

public class GaragePopUPItem : GarageSocketMsg
{
    #region 基本元件

    public GameObject Btn_Repair;
    public GameObject Btn_Enhance;
    public GameObject Btn_Sell;
    public UILabel ItemName;
    public UITexture ItemIcon;
    public UISprite ItemTankType;
    public UILabel UpgradeLabel;
    public UISlider DurabilityBar;
    public UILabel DurabilityLabel;

    public UILabel[] SpecInfos;
    public UILabel[] SpecInfoTitle;
    public UISprite[] SpecIcon;
    public Transform StarGroup;

    public GameObject NormalBuffGroup;
    public UITexture NormalBuffIcon;
    public UILabel NormalBuffTitle;
    public UILabel NormalBuffDescription;

    public GameObject FinalBuffGroup;
    public UITexture FinalBuffIcon;
    public UILabel FinalBuffTitle;
    public UILabel FinalBuffDescription;

    #endregion

    #region 邏輯

    private EquipmentData mEquipData;
    /// <summary>
    /// The request in flight, which decides what Success and Fail do with the server reply; it is
    /// Null when no request is pending.
    /// </summary>
    private PopUPItemType mPopUPType;

    private enum PopUPItemType
    {
        Null = 0,
        Sell = 1,
        Repair = 2,
        Enhance = 3
    }

    #endregion

    #region 基礎function

    private void Start()
    {
        Funnel.Log(Funnel.Node.item_menu, false);
        // Only sell and repair get handlers; Btn_Enhance is not wired here.
        UIEventListener.Get(Btn_Sell).onClick = SellClick;
        UIEventListener.Get(Btn_Repair).onClick = RepairClick;
    }

    #endregion

    #region 上方按鈕功能

    private void RepairClick(GameObject go)
    {
        SoundEffectManager.ClickSound();

        // Hooks the parameterless RepairClick overload, so the repair command is sent only when
        // the player confirms the dialog.
        MessageUI.Instance.YesClickEvent += RepairClick;
        MessageUI.Show(
            Localization2.instance.Get("dlg0072"),
            string.Format(Localization2.instance.Get("dlg0073"), mEquipData.Name),
            Localization2.instance.Get("dlg0001"), // 確認
            Localization2.instance.Get("dlg0002"), // 取消
            0, mEquipData.RepairPrice, string.Empty);
    }

    /// <summary>
    /// Sends the repair command with the item serial, without the base system-message popup, and
    /// marks the pending reply as a repair.
    /// </summary>
    private void RepairClick()
    {
        //進行維修
        WriteSocket("repair_equip [" + mEquipData.Serial + "]", false);
        mPopUPType = PopUPItemType.Repair;
    }

    private void SellClick(GameObject go)
    {
        SoundEffectManager.ClickSound();

        // The price shown in the confirmation is the item's Price; the sale itself is sent only by
        // YesSell.
        MessageUI.Instance.YesClickEvent += YesSell;
        MessageUI.Show(
            Localization2.instance.Get("dlg0076"),
            string.Format(Localization2.instance.Get("dlg0077") + Localization2.instance.Get("dlg00771"), mEquipData.Name, mEquipData.Price),
            Localization2.instance.Get("dlg0001"), // 確認
            Localization2.instance.Get("dlg0002")); // 取消
    }

    private void YesSell()
    {
        //販賣
        WriteSocket("sell_equip [" + mEquipData.Serial + "]", false);
        mPopUPType = PopUPItemType.Sell;
    }

    /// <summary>
    /// Runs after a sell dialog: the back press closes the popup in PopUPItem mode, then the menu
    /// and inventory lists are rebuilt so the sold item disappears.
    /// </summary>
    private void ContinueClick()
    {
        MonoSingleton<GarageMgr>.Instance.OnBack(null);
        MonoSingleton<GarageMgr>.Instance.MainMenu.RefreshSubItem();
        MonoSingleton<GarageMgr>.Instance.Inventroy.OnSelectionChange();
    }

    #endregion

    #region 設定詳細資訊彈出視窗

    public void SetPopupItemInfo(EquipmentData eqData)
    {
        // Garage saves its pending part data, and the back button switches to popup mode so back
        // closes this window.
        MonoSingleton<Garage>.Instance.SavePartToSocket();
        mEquipData = eqData;
        MonoSingleton<GarageMgr>.Instance.BtnBackSetType(GarageMgr.BackType.PopUPItem);
        var _BuffDataA = string.Empty;
        var BuffDataB = string.Empty;

        switch (eqData.EquipmentType)
        {
            case TankEquipmentType.Gun:
                var gdata = eqData as GunData;
                #region
                // Each info line is "localized title: value". SetInvertoryItemInfo later splits on
                // ':', takes the text before it as the row title and uses that title to choose the
                // icon.
                SetInvertoryItemInfo(
                    gdata.Name,
                    gdata.Id,
                    gdata.Star,
                    gdata.Durability,
                    gdata.MaxDurability,
                    gdata.Strength,
                    gdata.MaxStrength,
                    gdata.TankType,
                    Localization2.instance.Get("dlg0126") + ": " + GarageMgr.GetItemHPStr(gdata.IsMar, gdata.MinPower, gdata.MaxPower),//傷害)
                          Localization2.instance.Get("dlg0127") + ": " + gdata.Range + " m",      //距離            
                          Localization2.instance.Get("dlg0128") + ": " + gdata.AimTime + " s",    //瞄準時間           
                    Localization2.instance.Get("dlg0141") + ": " + gdata.MinHit + " - " + gdata.MaxHit,
                          Localization2.instance.Get("dlg01271") + ": " + gdata.Times             //連射次數
                        );
                #endregion
                // Each effect becomes "name:info:icon", or an empty string when it is missing. The
                // pair is joined with a comma, so a gun with only a final effect sends
                // ",name:info:icon".
                _BuffDataA = gdata.NormalEffect == null ? string.Empty : string.Format("{0}:{1}:{2}", gdata.NormalEffect.Name, gdata.NormalEffect.StoreInfo, gdata.NormalEffect.Icon);
                BuffDataB = gdata.FinalEffect == null ? string.Empty : string.Format("{0}:{1}:{2}", gdata.FinalEffect.Name, gdata.FinalEffect.StoreInfo, gdata.FinalEffect.Icon);
                SetItemBuffInfo(string.Format("{0},{1}", _BuffDataA, BuffDataB));
                break;
            case TankEquipmentType.Turret:
                var tdata = eqData as TurretData;
                SetInvertoryItemInfo(
                  tdata.Name,
                  tdata.Id,
                    tdata.Star,
                    tdata.Durability,
                    tdata.MaxDurability,
                    tdata.Strength,
                    tdata.MaxStrength,
                    tdata.TankType,
                    Localization2.instance.Get("dlg0124") + ": " + GarageMgr.GetItemHPStr(eqData.IsMar, tdata.Hp),//生命
                          Localization2.instance.Get("dlg0125") + ": " + GarageMgr.GetItemHPStr(eqData.IsMar, tdata.Armor),//裝甲
                          Localization2.instance.Get("dlg0131") + ": " + GarageMgr.GetItemHPStr(eqData.IsMar, tdata.Turn) + " d/s",//轉速
                          Localization2.instance.Get("dlg0129") + ": " + tdata.ReloadTime + " s",//填彈時間
                    Localization2.instance.Get("dlg0133") + ": " + tdata.ViewRange + " m"//視距
                );
                // Turret and body items have no effects, so the empty string hides both buff
                // blocks.
                SetItemBuffInfo(string.Empty);
                break;
            case TankEquipmentType.Body:
                var b = eqData as BodyData;
                SetInvertoryItemInfo(
                   b.Name,
                   b.Id,
                     b.Star,
                     b.Durability,
                     b.MaxDurability,
                     b.Strength,
                     b.MaxStrength,
                     b.TankType,
                     Localization2.instance.Get("dlg0124") + ": " + GarageMgr.GetItemHPStr(b.IsMar, b.Hp),    //生命
                           Localization2.instance.Get("dlg0125") + ": " + GarageMgr.GetItemHPStr(b.IsMar, b.Armor),   //裝甲
                           Localization2.instance.Get("dlg0130") + ": " + b.Speed + " km/h",     //速度
                           Localization2.instance.Get("dlg0131") + ": " + GarageMgr.GetItemHPStr(b.IsMar, b.Turn) + " d/s",      //轉速
                     string.Empty
                 );
                SetItemBuffInfo(string.Empty);
                break;
            case TankEquipmentType.SubWeapon:
                var subdata = eqData as SubWeaponData;
                SetInvertoryItemInfo(
                    subdata.Name,
                    subdata.Id,
                    subdata.Star,
                    subdata.Durability,
                    subdata.MaxDurability,
                    subdata.Strength,
                    subdata.MaxStrength,
                    subdata.TankType,
                    Localization2.instance.Get("dlg0126") + ": " + GarageMgr.GetItemHPStr(eqData.IsMar, subdata.MinPower, subdata.MaxPower),  //傷害                          
                          Localization2.instance.Get("dlg0129") + ": " + subdata.ReloadTime + " s",         //填彈時間                  
                          Localization2.instance.Get("dlg0138") + ": " + subdata.Amount,         //裝填次數                          
                      string.Empty, string.Empty
                    );
                _BuffDataA = subdata.NormalEffect == null ? string.Empty : string.Format("{0}:{1}:{2}", subdata.NormalEffect.Name, subdata.NormalEffect.StoreInfo, subdata.NormalEffect.Icon);
                BuffDataB = subdata.FinalEffect == null ? string.Empty : string.Format("{0}:{1}:{2}", subdata.FinalEffect.Name, subdata.FinalEffect.StoreInfo, subdata.FinalEffect.Icon);
                SetItemBuffInfo(string.Format("{0},{1}", _BuffDataA, BuffDataB));
                break;
        }
    }

    protected override void Success()
    {
        base.Success();

        switch (mPopUPType)
        {
            case PopUPItemType.Null:
                break;
            case PopUPItemType.Sell:
                // The sold item is removed from the local garage data only after the server
                // confirms. The result text uses the server message as its format argument.
                Client.Instance.GarageInfo.RemoveItem(mEquipData);
                MessageUI.Instance.ContinueClickEvent += ContinueClick;
                MessageUI.Show(
                    Localization2.instance.Get("dlg0078"),
                    string.Format(Localization2.instance.Get("dlg0079") + Localization2.instance.Get("dlg0064"), mSocketMsg),
                    Localization2.instance.Get("dlg0001"));
                break;
            case PopUPItemType.Repair:
                // Repair updates the item's local durability; confirming the dialog calls
                // RepairDone, which redraws this popup with the new value.
                mEquipData.Repair();
                MessageUI.Instance.ContinueClickEvent += RepairDone;
                MessageUI.Show(
                    Localization2.instance.Get("dlg0074"),
                    Localization2.instance.Get("dlg0075"),
                    Localization2.instance.Get("dlg0001"));
                break;
        }
        // Reset so a later reply with no request pending does nothing here.
        mPopUPType = PopUPItemType.Null;
    }

    protected override void Fail()
    {
        base.Fail();
        switch (mPopUPType)
        {
            case PopUPItemType.Null:
                break;
            case PopUPItemType.Sell:
                // A failed sale still closes the popup on continue, while a failed repair shows
                // the server's localized message and leaves the popup open.
                MessageUI.Instance.ContinueClickEvent += ContinueClick;
                MessageUI.Show(
                    Localization2.instance.Get("dlg00991"),
                    Localization2.instance.Get(mSocketMsg),
                    Localization2.instance.Get("dlg0001"));
                break;
            case PopUPItemType.Repair:
                MessageUI.Show(
                    Localization2.instance.Get("dlg00991"),
                    Localization2.instance.Get(mSocketMsg),
                    Localization2.instance.Get("dlg0001"));
                break;
        }
        mPopUPType = PopUPItemType.Null;
    }

    private void RepairDone()
    {
        // Shows the same item again so the durability bar and repair button reflect the repair.
        SetPopupItemInfo(mEquipData);
        MonoSingleton<GarageMgr>.Instance.MainMenu.RefreshSubItem();
        MonoSingleton<GarageMgr>.Instance.Inventroy.OnSelectionChange();
    }

    private void OnDestroy()
    {
    }

    private void SetInvertoryItemInfo(string itemName, string imgUrl, int star, int durability, int maxDurability, int strength, int maxStrength, TankType tankType, params string[] itemInfos)
    {
        ///開啟畫面
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        ///鎖定2D場景
        if (MonoSingleton<CommonUI>.Instance != null)
        {
            // Pushes the common UI back to z -250 while the popup is open; ClosePopupItemWindows
            // in GarageMgr puts it back at 0.
            MonoSingleton<CommonUI>.Instance.transform.localPosition = new Vector3(MonoSingleton<CommonUI>.Instance.transform.localPosition.x, MonoSingleton<CommonUI>.Instance.transform.localPosition.y, -250);
        }
        ItemName.text = itemName;
        Ixvirex.CommonTools.AddIconTexture(ItemIcon, imgUrl);
        Ixvirex.CommonTools.SetRatingStar(StarGroup, star, 16f);
        // The cast happens before the division so the ratio is not integer-divided. Durability 30
        // of 60 gives 0.5, which enables Repair and keeps its label white; at 60 of 60 the ratio
        // is 1, so Repair is disabled and greyed.
        DurabilityBar.sliderValue = (float)durability / maxDurability;
        Btn_Repair.GetComponent<UIImageButton>().isEnabled = DurabilityBar.sliderValue < 1;
        Btn_Repair.GetComponentInChildren<UILabel>().color = DurabilityBar.sliderValue < 1 ? Color.white : Color.gray;
        // The current durability turns red at zero or below, e.g. "[ff0000]0[-]/60".
        DurabilityLabel.text = GarageMgr.GetItemHPStr(durability<= 0, durability) + "/" + maxDurability;
        ItemTankType.spriteName = CommonTools.GetTankIconName(tankType);
        UpgradeLabel.text = "+ " + strength;
        // At or above max strength the label gains a red "(Max)", e.g. "+ 10[ff0000](Max)".
        if (strength >= maxStrength)
        {
            UpgradeLabel.text += "[ff0000](Max)";
        }
        // Rows are driven by SpecInfoTitle's length, and each row reads the same position in
        // itemInfos. Every caller passes five entries.
        for (int i = 0; i < SpecInfoTitle.Length; i++)
        {
            if (itemInfos[i] != string.Empty)
            {
                // "Range: 300 m" splits into title "Range" and value " 300 m"; the title also
                // selects the row icon.
                var _SpecTitle = itemInfos[i].Split(':');
                SpecInfoTitle[i].text = _SpecTitle[0];
                SpecInfos[i].text = _SpecTitle[1];
                SpecIcon[i].enabled = true;
                SpecIcon[i].spriteName = GetIconSpriteName(_SpecTitle[0]);
            }
            else
            {
                SpecInfoTitle[i].text = string.Empty;
                SpecInfos[i].text = string.Empty;
                SpecIcon[i].enabled = false;
            }
        }
    }

    private string GetIconSpriteName(string info)
    {
        // The row title is matched against each localized spec name in turn, and the first match
        // gives the sprite. A title that matches none of them gets an empty sprite name.
        if (info == Localization2.instance.Get("dlg0124"))
        {
            return "Garage_Spec_HP";
        }

        if (info == Localization2.instance.Get("dlg0125"))
        {
            return "Garage_Spec_Armor";
        }
        if (info == Localization2.instance.Get("dlg0126"))
        {
            return "Garage_Spec_Dmg";
        }
        if (info == Localization2.instance.Get("dlg0127"))
        {
            return "Garage_Spec_Range";
        }

        if (info == Localization2.instance.Get("dlg01271"))
        {
            return "Garage_Spec_Repeated";
        }
        if (info == Localization2.instance.Get("dlg0128"))
        {
            return "Garage_Spec_Aim";
        }
        if (info == Localization2.instance.Get("dlg0129"))
        {
            return "Garage_Spec_Reload";
        }
        if (info == Localization2.instance.Get("dlg0130"))
        {
            return "Garage_Spec_Speed";
        }

        if (info == Localization2.instance.Get("dlg0131"))
        {
            return "Garage_Spec_Turret";
        }
        if (info == Localization2.instance.Get("dlg0132"))
        {
            return "Garage_Spec_Tank";
        }
        if (info == Localization2.instance.Get("dlg0133"))
        {
            return "Garage_Spec_View";
        }
        if (info == Localization2.instance.Get("dlg0138"))
        {
            return "Garage_Spec_volume";
        }
        if (info == Localization2.instance.Get("dlg0141"))
        {
            return "Garage_Spec_AccuracyRng";
        }
        return string.Empty;
    }

    /// <summary>
    /// 設定BUFF效果的道具彈出說明
    /// </summary>
    private void SetItemBuffInfo(string buffdatas)
    {
        // An empty string hides both effect blocks. Otherwise the text before the comma is the
        // normal effect and the text after it is the final effect. Each part splits on ':' into
        // name, description and icon.
        if (buffdatas != string.Empty)
        {
            var _flag = buffdatas.Split(',');
            var _A = _flag[0].Split(':');
            var _B = _flag[1].Split(':');
            // An empty half, as in ",name:info:icon", hides only that block.
            if (_flag[0] != string.Empty)
            {
                NormalBuffGroup.SetActive(true);
                NormalBuffTitle.text = _A[0];
                NormalBuffDescription.text = _A[1];
                /// Icon
                CommonTools.AddIconTexture(NormalBuffIcon, _A[2]);

            }
            else
            {
                ///關閉激發區塊
                NormalBuffGroup.SetActive(false);
            }

            if (_flag[1] != string.Empty)
            {
                FinalBuffGroup.SetActive(true);
                FinalBuffTitle.text = _B[0];
                FinalBuffDescription.text = _B[1];
                CommonTools.AddIconTexture(FinalBuffIcon, _B[2]);
            }
            else
            {
                ///關閉激發區塊
                FinalBuffGroup.SetActive(false);
            }
        }
        else
        {
            FinalBuffGroup.SetActive(false);
            NormalBuffGroup.SetActive(false);
        }
    }

    #endregion
}
