/*
 * One selectable decoration item in a row of sibling items. A click toggles this item, unchecks
 * its siblings, and passes the item's code to Garage.ReplaceDecoration, or an empty code when the
 * item was unchecked. SetDecoItem fills the item from a type and code, checks it when the code
 * matches Garage's displayed code, and sets the new badge and the lock.
 */
using System;
using UnityEngine;
using Ixvirex;

public class GarageDecoration : GarageSocketMsg
{
    public UISprite BackGround;
    public TweenAlpha CheckMark;
    public UITexture Icon_Item;
    public UISprite Icon_Locked;
    public UISprite Icon_New;
    public TankEquipmentType Type;
    public string Code;
    public bool IsEquip = false;

	// Use this for initialization
    private void Start () 
    {
        UIEventListener.Get(gameObject).onClick = Click;
	}

    private void Click(GameObject go)
    {
        Funnel.Log(Funnel.Node.transform_btn);
        Transform t = transform.parent;
        // This includes the item itself; at most one item under the parent ends up checked, and
        // clicking a checked item unchecks it.
        GarageDecoration[] decors = t.GetComponentsInChildren<GarageDecoration>();
        for (int i = 0; i < decors.Length; i++)
        {
            if (decors[i] == this) 
                decors[i].IsEquip = !decors[i].IsEquip;
            else
                decors[i].IsEquip = false;
            decors[i].CheckMark.Play(decors[i].IsEquip);
        }

        string code = string.Empty;
        code = IsEquip ? Code : string.Empty;
        MonoSingleton<Garage>.Instance.ReplaceDecoration(Type, code);
    }

    public void SetDecoItem(TankEquipmentType type, string code, bool locked)
    {
        // The new badge shows while nothing is stored under this code in PlayerPrefs; the account
        // is then stored under the code, so later calls hide the badge.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(code, string.Empty))
            && PlayerPrefs.GetString(code, string.Empty) != Client.Instance.SessionInfo.Account)
        {
            Icon_New.enabled = true;
            PlayerPrefs.SetString(code, Client.Instance.SessionInfo.Account);
        }
        else
            Icon_New.enabled = false;
        Icon_Locked.enabled = false;
        CheckMark.Play(false);
        switch (type)
        {
            case TankEquipmentType.Camouflage:
                IsEquip = code == MonoSingleton<Garage>.Instance.DisplayCamouflage;
                break;
            case TankEquipmentType.Decal:
                IsEquip = code == MonoSingleton<Garage>.Instance.DisplayDecal;
                break;
            case TankEquipmentType.Paint:
                IsEquip = code == MonoSingleton<Garage>.Instance.DisplayPaint;
                break;
        }
        Type = type;
        CheckMark.Play(IsEquip);
        // The icon texture is loaded only when the code changes, so refreshing with the same code
        // keeps the current icon.
        if (Code != code)
        {
            Code = code;
            CommonTools.AddIconTexture(Icon_Item, Code, new Vector3(100, 100, 1));
        }
        if (locked)
            Locked();
    }

    /// <summary>
    /// Shows the lock icon, swaps the background sprite and unchecks the mark.
    /// </summary>
    private void Locked()
    {
        Icon_Locked.enabled = true;
        BackGround.spriteName = "Btn_none";
        CheckMark.Play(false);
    }
}
