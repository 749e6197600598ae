/*
 * Runs the garage screen: it steps through the player's garage slots, shows the selected tank or
 * an empty slot, turns the scene camera on drag, and routes the back button by the current window
 * mode. GarageInital resets the camera and the slot index and then calls NextTankClick, so the
 * first slot is shown through the same path that later clicks use. Each slot change goes through
 * ToggleSwitchTankButtons and SetTankUIInfo, which read the session's garage counts and the tank
 * list. Closing sub-windows hands control back through BtnBackSetType, and tank or decoration
 * edits are sent to the server as text socket commands.
 */
#region


using System;
using Ixvirex;
using Ixvirex.Networking;
using JsonFx.Json;
using UnityEngine;

#endregion

public class GarageMgr : MonoSingleton<GarageMgr>
{
    /// <summary>
    /// Mode of the shared back button; OnBack dispatches on it, and BtnBackSetType also picks the
    /// button sprite from it.
    /// </summary>
    public enum BackType
    {
        Null = 0,
        DecoBack = 1,
        InventoryBack = 2,
        ToLobby = 3,
        PopUPItem = 4,
    }

    /// <summary>
    /// Current back-button mode; CloseInventoryWindows, CloseDecoWindows and BtnBackSetType reset
    /// it to ToLobby.
    /// </summary>
    public BackType BtnBackType = BackType.ToLobby;
    /// <summary>
    /// Mode that ClosePopupItemWindows restores when the item popup closes, so the back button
    /// returns to the window beneath the popup.
    /// </summary>
    public BackType PreviousBackType = BackType.ToLobby;

    #region 坦克場景

    public GameObject Garage3DScene;

    #endregion

    #region 2DUI介面

    #region UI基本元件

    public GarageSpecGroup SpecGroup;
    public GarageInventory Inventroy;
    public GarageMainMenu MainMenu;
    public GaragePopUPItem PopupItem;
    public GarageDeco Deco;
    public GarageLocked Locked;
    public GarageEditName EditName;
    public TweenPosition LeftPannelTweenPos;
    public TweenPosition RightPannelTweenPos;
    public GameObject BtnBack;
    public UISprite BtnBackImg;
    public GameObject BackToModule;
    public GameObject BtnShop;
    public UILabel NowTankNum;
    /// <summary>
    /// Scene object that carries the Garage component; it is looked up and given that component on
    /// the first GarageInital only.
    /// </summary>
    private GameObject mRebron;

    #endregion

    #region 坦克坦克場景相機

    public Camera SceneCamera; //坦克場景相機

    public TweenPosition SceneCamTWPos; //場景鏡頭

    public TweenRotation SceneCamTWRot;

    #endregion

    #region 切換坦克

    public GameObject PreviousTank;
    public GameObject NextTank;

    #endregion

    #endregion

    public GameObject DragCamera;

    /// <summary>
    /// Zero-based garage slot on show, or -1 before GarageInital steps to the first slot; slots at
    /// or beyond the tank list count are empty slots.
    /// </summary>
    private int index = -1;

    #region MonoBehaviour func .

    protected override void Awake()
    {
        base.Awake();
        index = -1;
        // Subscribed for this object's lifetime, so a successful decoration reply updates the
        // local tank record even while the garage is hidden.
        Client.Instance.OnReplaceDecoration += OnReplaceDecoration;
    }

    private void Start()
    {
        BtnBackSetType(BackType.ToLobby);
        // The back buttons add OnBack with +=, while the tank, drag and shop handlers replace any
        // earlier handler with =.
        UIEventListener.Get(BtnBack).onClick += OnBack;
        UIEventListener.Get(BackToModule).onClick += OnBack;
        UIEventListener.Get(PreviousTank).onClick = PreviousTankClick;
        UIEventListener.Get(NextTank).onClick = NextTankClick;
        UIEventListener.Get(DragCamera).onDrag = DragCameraDrag; //拖移相機
        UIEventListener.Get(BtnShop).onClick = ShopClick; //商店
    }

    private void OnDisable()
    {
        // Removes the escape handler that GarageInital installs, so escape no longer calls OnBack
        // while the garage is disabled.
        LobbyRoot.OnEscapeClick = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

    #region 換裝換彈更新資訊

    /// <summary>
    /// Finds the tank in the client's tank list by the Tid of Garage's current tank and copies the
    /// displayed camouflage, decal and paint into it; if no tank matches, nothing changes.
    /// </summary>
    private void UpdateGarageInfoByCurrentOutfit()
    {
        var _TankInfo = Client.Instance.GarageInfo.AllTanks.Find(t => t.Tid == Garage.Instance.CurrentTankInfo.Tid);
        if (_TankInfo != null)
        {
            _TankInfo.ReplaceDecoration(Garage.Instance.DisplayCamouflage, Garage.Instance.DisplayDecal, Garage.Instance.DisplayPaint);
        }
    }

    private void OnReplaceDecoration(int result, params string[] messages)
    {
        // Only a success result touches local data; any other result leaves the tank record as it
        // was.
        if (result == SocketResult.Success)
        {
            UpdateGarageInfoByCurrentOutfit();
        }
        else
        {
        }
    }

    #endregion

    #region UI基本元件

    #region 切換坦克

    /// <summary>
    /// 上一台 
    /// </summary>
    private void PreviousTankClick(GameObject go)
    {
        // The first slot is index 0, so at 0 the click does nothing.
        if (index > 0)
        {
            index--;
            ToggleSwitchTankButtons();
            SetTankUIInfo();
        }
    }

    /// <summary>
    ///  下一台
    /// </summary>
    private void NextTankClick(GameObject go)
    {
        // At level 1 the usable limit is one below GarageMaxCount. With GarageMaxCount 5, the
        // limit is 4, so index can rise to 4, which is the fifth slot.
        var garageMaxCount = (int) (Client.Instance.SessionInfo.Level > 1 ? Client.Instance.SessionInfo.GarageMaxCount : Client.Instance.SessionInfo.GarageMaxCount - 1);
        if (index < garageMaxCount)
        {
            index++;
            ToggleSwitchTankButtons();
            SetTankUIInfo();
        }
    }

    /// <summary>
    /// 設定坦克ui info
    /// </summary>
    private void SetTankUIInfo()
    {
        // Shows a one-based slot number over the garage count, e.g. index 2 with GarageCount 4
        // gives "3/4"; the label is hidden on an empty slot.
        NowTankNum.text = index + 1 + "/" + Client.Instance.SessionInfo.GarageCount;
        NowTankNum.enabled = (index + 1) <= Client.Instance.GarageInfo.AllTanks.Count;
        // Garage saves its pending part data before the display changes to another slot.
        Garage.Instance.SavePartToSocket();
        // Empty-slot branch: with 3 tanks, index 3 gives slot 4 > 3, so the spec panel slides
        // shut, every tank model is hidden and the tank info is unlocked.
        if ((index + 1) > Client.Instance.GarageInfo.AllTanks.Count)
        {
            if (!SpecGroup.Close)
            {
                SpecGroup.Close = true;
                SpecGroup.TweenPos.Play(true);
            }
            Garage.Instance.CloseAllTank();
            MonoSingleton<GarageMgr>.Instance.MainMenu.SetTankInfoLock(false);
        }
        else
        {
            if (SpecGroup.Close)
            {
                SpecGroup.Close = false;
                SpecGroup.TweenPos.Play(false);
            }
            // Owned slot: reopens the spec panel if it was closed, then shows this index's tank in
            // the scene and the menu.
            RefreshTank();
            MonoSingleton<GarageMgr>.Instance.MainMenu.SetTankInfo(Client.Instance.GarageInfo.AllTanks[index]);
            MonoSingleton<GarageMgr>.Instance.MainMenu.SetTankInfoLock(true);
        }
        MainMenu.RefreshSubItem();
    }

    #endregion

    #region 右上按鈕

    private void ShopClick(GameObject go)
    {
        SoundEffectManager.ClickSound();
        // Garage saves its pending parts before CloseGarage removes the tanks.
        Garage.Instance.SavePartToSocket();
        CloseGarage();
        MonoSingleton<LobbyRoot>.Instance.OpenShopUI();
    }

    /// <summary>
    /// 關閉車場
    /// </summary>
    private void CloseGarage()
    {
        // Both singletons are checked for null before use, so this can run during teardown.
        if (MonoSingleton<GarageMgr>.Instance != null)
        {
            MonoSingleton<GarageMgr>.Instance.gameObject.SetActive(false);
        }
        if (Garage.Instance != null)
        {
            Garage.Instance.RemoveAllTank();
        }
    }

    #endregion

    /// <summary>
    /// 上一台下一台按鈕 
    /// </summary>
    public void ToggleSwitchTankButtons()
    {
        var garageMaxCount = (int) (Client.Instance.SessionInfo.Level > 1 ? Client.Instance.SessionInfo.GarageMaxCount : Client.Instance.SessionInfo.GarageMaxCount - 1);
        // Next stays usable while slots remain to unlock or the index is before the last owned
        // tank. With 3 tanks, GarageCount 3 and limit 3, index 2 gives 3<3 false and 2<2 false, so
        // Next is hidden.
        var nextButtonEnable = (Client.Instance.SessionInfo.GarageCount < garageMaxCount) || (index < (Client.Instance.GarageInfo.AllTanks.Count - 1));
        // Next is also hidden on any empty slot, since index must be below the tank count.
        NextTank.gameObject.SetActive(index < Client.Instance.GarageInfo.AllTanks.Count && nextButtonEnable);
        PreviousTank.gameObject.SetActive(index > 0);
    }

    /// <summary>
    /// 拖移相機
    /// </summary>
    /// <param name="go"></param>
    /// <param name="drag"></param>
    private void DragCameraDrag(GameObject go, Vector2 drag)
    {
        Transform cameraT = SceneCamera.transform;
        // Horizontal drag orbits the camera around Garage's target about the world up axis, at one
        // degree per 5 drag units.
        cameraT.RotateAround(Garage.Instance.Target, Vector3.up, drag.x / 5.0f);
        // Pitch measure: 90 when the camera looks level, above 90 when it looks down.
        float angle = Vector3.Angle(cameraT.forward, Vector3.up);
        // Pitch is kept between 85 and 130. From angle 100, a drag.y of 140 would give 100 - 20 =
        // 80, which is below 85, so the pitch step is skipped and only the yaw applies.
        if (drag.y > 0 && (angle + -drag.y / 7f) < 85) return;
        if (drag.y < 0 && (angle + -drag.y / 7f) > 130) return;
        // Pitch turns about the camera's own right axis through a point one unit above the target,
        // at one degree per 7 drag units.
        cameraT.RotateAround(Garage.Instance.Target + Vector3.up, cameraT.right, -drag.y / 7.0f);
    }

    /// <summary>
    /// 回大廳
    /// </summary>
    /// <param name="go"></param>
    public void OnBack(GameObject go)
    {
        SoundEffectManager.ClickSound();
        // Same entry for both back buttons and for escape (go is null then); Null mode ignores the
        // press.
        switch (BtnBackType)
        {
            case BackType.Null:
                break;
            case BackType.DecoBack:
                CloseDecoWindows();
                break;
            case BackType.InventoryBack:
                CloseInventoryWindows();
                break;
            case BackType.ToLobby:
                BackLobby();
                break;
            case BackType.PopUPItem:
                ClosePopupItemWindows();
                break;
            default:
                break;
        }
    }

    #endregion

    #region 關閉視窗

    /// <summary>
    /// 回大廳
    /// </summary>
    private void BackLobby()
    {
        // The drag collider is turned off so drags cannot turn the camera while the garage closes.
        DragCamera.collider.enabled = false;
        CloseGarage();
        if (MonoSingleton<LobbyRoot>.Instance != null)
        {
            MonoSingleton<LobbyRoot>.Instance.OpenLobbyUI();
        }
    }

    /// <summary>
    /// 關閉背包
    /// </summary>
    private void CloseInventoryWindows()
    {
        BtnBackType = BackType.ToLobby;
        Inventroy.gameObject.SetActive(false);
        BtnBackSetType(BackType.ToLobby);
    }

    /// <summary>
    /// 關閉購買視窗
    /// </summary>
    private void ClosePopupItemWindows()
    {
        if (MonoSingleton<CommonUI>.Instance != null)
        {
            // Puts the common UI back at depth z 0, undoing the -250 that GaragePopUPItem sets
            // when the popup opens.
            MonoSingleton<CommonUI>.Instance.transform.localPosition = new Vector3(MonoSingleton<CommonUI>.Instance.transform.localPosition.x, MonoSingleton<CommonUI>.Instance.transform.localPosition.y, 0);
        }
        PopupItem.gameObject.SetActive(false);
        BtnBackSetType(PreviousBackType);
    }

    /// <summary>
    /// 關閉塗裝頁面
    /// </summary>
    public void CloseDecoWindows()
    {
        // Over 0.5 s, the camera tweens back to the pose GarageInital sets: position (-2.5, 2.5,
        // 9), rotation (0, 180, 0).
        TweenRotation.Begin(SceneCamera.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 180, 0)));
        DragCamera.collider.enabled = false;
        // Dragging stays off until the position tween ends, so a drag cannot turn the camera
        // mid-tween.
        TweenPosition.Begin(SceneCamera.gameObject, 0.5f, new Vector3(-2.5f, 2.5f, 9f)).onFinished = (e) => { DragCamera.collider.enabled = true; };
        BtnBackSetType(BackType.ToLobby);
        LeftPannelTweenPos.Play(false);
        RightPannelTweenPos.Play(false);
        MainMenu.ExpandBtn.SetActive(true);
        Deco.GetComponent<TweenPosition>().Play(false);
        Deco.GetComponent<TweenAlpha>().Play(false);
        MainMenu.CloseDecalToGarage();
    }

    #endregion

    #region 儲存坦克相關資料

    /// <summary>
    ///  儲存塗層相關設定
    /// </summary>
    /// <param name="tid"></param>
    /// <param name="paintSerial"></param>
    /// <param name="camouflageSerial"></param>
    /// <param name="decalSerial"></param>
    public void SaveTankDecoration(int tid, string paintSerial, string camouflageSerial, string decalSerial)
    {
        // Sends "replace_decoration" followed by a JSON object whose values are all quoted
        // strings; the serials go in as given, with no escaping.
        NetworkManager.Instance.WriteSocket("replace_decoration {" + string.Format("\"tank\":\"{0}\",\"paint\":\"{1}\",\"camouflage\":\"{2}\",\"decal\":\"{3}\"", tid, paintSerial, camouflageSerial, decalSerial) + "}");
    }

    /// <summary>
    /// 儲存坦克配置
    /// </summary>
    public void SaveTankInfo(int tid, string gunSerial, string turretSerial, string bodySerial, string gun2Serial)
    {
        // Same form as SaveTankDecoration: "replace_equip" followed by gun, turret, hull and gun2
        // serials as strings.
        NetworkManager.Instance.WriteSocket("replace_equip {" + string.Format("\"tank\":\"{0}\",\"gun\":\"{1}\",\"turret\":\"{2}\",\"hull\":\"{3}\",\"gun2\":\"{4}\"", tid.ToString(), gunSerial, turretSerial, bodySerial, gun2Serial) + "}");
    }

    #endregion

    #region init
    /// <summary>
    /// 初始化UI
    /// </summary>
    public void GarageInital()
    {
        DragCamera.collider.enabled = true;
        // Routes escape to OnBack until OnDisable clears it.
        LobbyRoot.OnEscapeClick = () => { OnBack(null); };

        MainMenu.ResetALLBtn();

        // The Garage component is added on the first call only; later calls reuse the cached
        // object.
        if (mRebron == null)
        {
            mRebron = TankTools.FindGameObjectS(Garage3DScene, "Rebron");
            mRebron.AddComponent<Garage>();
        }

        SceneCamTWPos = SceneCamera.GetComponent<TweenPosition>();
        if (SceneCamTWPos == null)
        {
            SceneCamTWPos = SceneCamera.gameObject.AddComponent<TweenPosition>();
        }

        SceneCamTWRot = SceneCamera.GetComponent<TweenRotation>();
        if (SceneCamTWRot == null)
        {
            SceneCamTWRot = SceneCamera.gameObject.AddComponent<TweenRotation>();
        }

        // The camera's tween components are switched off so a leftover tween cannot move the
        // camera after the pose is reset below.
        SceneCamTWRot.enabled = false;
        SceneCamTWPos.enabled = false;

        // Reset to -1 so the NextTankClick below steps to slot 0.
        index = -1;
        SceneCamera.transform.position = new Vector3(-2.5f, 2.5f, 9f);
        SceneCamera.transform.eulerAngles = new Vector3(0, 180, 0);

        if (MonoSingleton<CommonUI>.Instance != null)
        {
            CommonTools.SetGameObjectPaneldepth(MonoSingleton<CommonUI>.Instance.gameObject, 0);
        }

        // With a null sender, the normal slot-change path runs: buttons, label and tank display.
        NextTankClick(null);
    }

    /// <summary>
    /// 設定返回按鈕型態
    /// </summary>
    /// <param name="backType"></param>
    public void BtnBackSetType(BackType backType)
    {
        BtnBackType = backType;
        // Null mode stores the mode but leaves the sprite unchanged; every sub-window mode shares
        // the back sprite.
        switch (backType)
        {
            case BackType.Null:
                break;
            case BackType.DecoBack:
            case BackType.InventoryBack:
            case BackType.PopUPItem:
                BtnBackImg.spriteName = "common_btn_back";
                break;
            case BackType.ToLobby:
                BtnBackImg.spriteName = "common_btn_lobby";
                break;
        }
    }


    #endregion

    /// <summary>
    /// 刷新坦克場景中的坦克
    /// </summary>
    public void RefreshTank()
    {
        // When the garage is inactive in the hierarchy, no tank is displayed.
        if (gameObject.activeInHierarchy)
        {
            Garage.Instance.DisplayTank(Client.Instance.GarageInfo.AllTanks[index]);
        }
    }
    /// <summary>
    /// 判定是否為毀損部位並顯示數值紅字
    /// </summary>
    /// <param name="IsMar">是否為毀損</param>
    /// <param name="iVal">數值</param>
    /// <returns></returns>
    public static string GetItemHPStr(bool IsMar, params int[] iVal)
    {
        string HpVal = string.Empty;
        // One value gives "{0}" and two give "min-max"; IsMar wraps the text in the red colour
        // markup. For example, (true, 30, 45) gives "[ff0000]30-45[-]".
        switch (iVal.Length)
        {
            case 1:
                HpVal = IsMar ? "[ff0000]{0}[-]" : "{0}";
                return string.Format(HpVal, iVal[0]);
            case 2:
                HpVal = IsMar ? "[ff0000]{0}-{1}[-]" : "{0}-{1}";
                return string.Format(HpVal, iVal[0], iVal[1]);

        }
        // Any other number of values yields the literal text "Get Null".
        return "Get Null";
    }
}
