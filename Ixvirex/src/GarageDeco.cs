/*
 * Builds a fixed pool of decoration items under a clipped list, then shows one of three code lists
 * (camouflages, paints or decals) picked by tab buttons. Each tab handler records the current type
 * and passes its list to ChangeData. ChangeData updates dragging, badges and tab sprites, stores
 * the list and calls ClipHelper.Initial. ClipHelper is given CalidRange to test indexes and
 * DrawBox to fill a pooled item with a code. ClickDeco turns the camera and reopens the last tab,
 * and leaving the decal tab moves the camera back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decoration tab panel: a fixed pool of CarateDecoPrefabNum items is reused by the clipped list to
/// show any number of codes.
/// </summary>
public class GarageDeco : MonoBehaviour 
{
    public GameObject DecorationPrefab;
    public GameObject Btn_Camouflage;
    public GameObject Btn_Color;
    public GameObject Btn_Decal;
    public UISprite CamouflageBackGround;
    public UISprite ColorBackGround;
    public UISprite DecalBackGround;
    public GameObject CamouflageNotific;
    public GameObject ColorNotific;
    public GameObject DecalNotific;
    public UILabel CamouflageNotificLabel;
    public UILabel ColorNotificLabel;
    public UILabel DecalNotificLabel;
    public int CarateDecoPrefabNum = 10;
    public HClippedViewHelper ClipHelper;
    
    /// <summary>
    /// Codes for the current tab, replaced by reference in ChangeData; DrawBox and CalidRange both
    /// index into it.
    /// </summary>
    private List<string> mDataList = new List<string>();
    /// <summary>
    /// Current tab; it starts as Paint, so the first ClickDeco opens the paint list through
    /// ColorClick.
    /// </summary>
    private TankEquipmentType mCoustomizeType = TankEquipmentType.Paint;

    private void Start()
    {
        // The pool is built once; ClipHelper fills items through DrawBox by data index.
        for (int i = 0; i < CarateDecoPrefabNum; i++)
        {
            NGUITools.AddChild(ClipHelper.gameObject, DecorationPrefab);
        }
        // GetChildren runs only after all CarateDecoPrefabNum items are added, so it is called
        // with the whole pool in place.
        ClipHelper.GetChildren();

        UIEventListener.Get(Btn_Camouflage).onClick = CamouflageClick;
        UIEventListener.Get(Btn_Color).onClick = ColorClick;
        UIEventListener.Get(Btn_Decal).onClick = DecalClick;
        // Both delegates read mDataList and mCoustomizeType when they are called, so a later tab
        // change takes effect without reassigning them.
        ClipHelper.ValidRange = CalidRange;
        ClipHelper.FillData = DrawBox;
    }

	private void DrawBox(GameObject go, int index)
	{
        // The index is not checked here; CalidRange gives its bounds. The item gets the current
        // tab type and the code at that index.
        go.GetComponent<GarageDecoration>().SetDecoItem(mCoustomizeType, mDataList[index], false);
	}

    static UITweener.OnFinished kk;
    public void ClickDeco()
    {
        Funnel.Log(Funnel.Node.decor_btn);
        // Turns the camera 15 degrees about Y over half a second; dragging is off until the turn
        // ends.
        var dest = MonoSingleton<GarageMgr>.Instance.SceneCamera.transform.localEulerAngles - new Vector3(0, 15f, 0);
        MonoSingleton<GarageMgr>.Instance.DragCamera.collider.enabled = false;
        // The callback reads mCoustomizeType when the tween ends, so dragging stays off if the
        // switch below has opened the decal tab.
        TweenRotation.Begin(MonoSingleton<GarageMgr>.Instance.SceneCamera.gameObject, 0.5f, Quaternion.Euler(dest)).onFinished = (t) => {
            MonoSingleton<GarageMgr>.Instance.DragCamera.collider.enabled = mCoustomizeType != TankEquipmentType.Decal;
        };
        // Reopens the last tab so the list and badges are refreshed.
        switch (mCoustomizeType)
        {
            case TankEquipmentType.Camouflage:
                CamouflageClick(null);
                break;
            case TankEquipmentType.Decal:
                DecalClick(null);
                break;
            case TankEquipmentType.Paint:
                ColorClick(null);
                break;
        }
    }

    private bool CalidRange(int index)
    {
        // With 4 codes, indexes 0 to 3 pass, while -1 and 4 fail.
        return (index >= 0 && index < mDataList.Count);
    }

    private void CamouflageClick(GameObject go)
    {
        // Leaving the decal tab moves the camera back to the side view it came from.
        if (mCoustomizeType == TankEquipmentType.Decal)
        {
            TweenRotation.Begin(MonoSingleton<GarageMgr>.Instance.SceneCamera.gameObject, 0.5f, Quaternion.Euler(new Vector3(5, 270, 0)));
            TweenPosition.Begin(MonoSingleton<GarageMgr>.Instance.SceneCamera.gameObject, 0.5f, new Vector3(8, 2.5f, 0.5f));
        }
        // The type is set before ChangeData so that its drag, sprite and badge checks see the new
        // tab.
        mCoustomizeType = TankEquipmentType.Camouflage;
        ChangeData(Client.Instance.GarageInfo.AllCamouflages);
    }

    private void ColorClick(GameObject go)
    {
        if (mCoustomizeType == TankEquipmentType.Decal)
        {
            TweenRotation.Begin(MonoSingleton<GarageMgr>.Instance.SceneCamera.gameObject, 0.5f, Quaternion.Euler(new Vector3(5, 270, 0)));
            TweenPosition.Begin(MonoSingleton<GarageMgr>.Instance.SceneCamera.gameObject, 0.5f, new Vector3(8, 2.5f, 0.5f));
        }
        mCoustomizeType = TankEquipmentType.Paint;
        ChangeData(Client.Instance.GarageInfo.AllPaints);
    }

    private void DecalClick(GameObject go)
    {
        // There is no camera move here; ChangeData turns dragging off because the type is already
        // Decal when it runs.
        mCoustomizeType = TankEquipmentType.Decal;
        ChangeData(Client.Instance.GarageInfo.AllDecals);
    }

    private void ChangeData(List<string> dataList)
    {
        // The camera cannot be dragged on the decal tab.
        MonoSingleton<GarageMgr>.Instance.DragCamera.collider.enabled = mCoustomizeType != TankEquipmentType.Decal;
        // Badges are refreshed for every tab, not just the current one. For example, 3 decals with
        // one PlayerPrefs entry show the decal badge with the text 2.
        DecalNotific.SetActive(GetNewDecorationNum(Client.Instance.GarageInfo.AllDecals) > 0);
        ColorNotific.SetActive(GetNewDecorationNum(Client.Instance.GarageInfo.AllPaints) > 0);
        CamouflageNotific.SetActive(GetNewDecorationNum(Client.Instance.GarageInfo.AllCamouflages) > 0);
        DecalNotificLabel.text = GetNewDecorationNum(Client.Instance.GarageInfo.AllDecals).ToString();
        ColorNotificLabel.text = GetNewDecorationNum(Client.Instance.GarageInfo.AllPaints).ToString();
        CamouflageNotificLabel.text = GetNewDecorationNum(Client.Instance.GarageInfo.AllCamouflages).ToString();
        CamouflageBackGround.spriteName = mCoustomizeType == TankEquipmentType.Camouflage ? "garage_btn_tab_pressed" : "garage_btn_tab";
        ColorBackGround.spriteName = mCoustomizeType == TankEquipmentType.Paint ? "garage_btn_tab_pressed" : "garage_btn_tab";
        DecalBackGround.spriteName = mCoustomizeType == TankEquipmentType.Decal ? "garage_btn_tab_pressed" : "garage_btn_tab";
        // The list is set before ClipHelper.Initial, so any DrawBox or CalidRange calls that
        // Initial makes use the new tab's codes.
        mDataList = dataList;
        ClipHelper.Initial();
    }

    /// <summary>
    /// Counts codes with no PlayerPrefs entry. The account check adds nothing, since an empty value
    /// never equals a set account.
    /// </summary>
    private int GetNewDecorationNum(List<string> Decorations)
    {
        int result = 0;
        for (int i = 0; i < Decorations.Count; i++)
        {
            // GetString returns string.Empty when the key is absent, so a code counts as new when
            // its entry is missing or empty.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString(Decorations[i], string.Empty))
                && PlayerPrefs.GetString(Decorations[i], string.Empty) != Client.Instance.SessionInfo.Account)
            {
                result++;
            }
        }
        return result;
    }
}
