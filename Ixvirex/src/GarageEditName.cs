/*
 * Renames a tank. Open stores the TankInfo and shows its name, and Save sends a replace_tank_name
 * command with the tank id and the escaped name. On success the new name goes to the spec label
 * and the TankInfo and the panel closes; on failure the localized reply message is shown.
 */
using System;
using UnityEngine;
using Ixvirex;

public class GarageEditName : GarageSocketMsg
{
    public GameObject SaveBtn;
    public GameObject CancelBtn;
    public UILabel EditNameLabel;
    private TankInfo mTankInfo;

    private void Start()
    {
        UIEventListener.Get(SaveBtn).onClick = SaveClick;
        UIEventListener.Get(CancelBtn).onClick = CancelClick;
    }

    private void SaveClick(GameObject go)
    {
        WriteSocket("replace_tank_name [" + mTankInfo.Tid + ",\"" + EscapeName(EditNameLabel.text) + "\"]");
    }

    private static string EscapeName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;
        // Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
        // are not doubled again; a"b becomes a\"b.
        return name.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    protected override void Success()
    {
        base.Success();
        MonoSingleton<GarageMgr>.Instance.SpecGroup.Label_TankName.text = EditNameLabel.text;
        mTankInfo.ReplaceName(EditNameLabel.text);
        gameObject.SetActive(false);
    }

    protected override void Fail()
    {
        base.Fail();
        MessageUI.Show(
            Localization2.instance.Get("dlg0099")
            , Localization2.instance.Get(mSocketMsg)
            , Localization2.instance.Get("dlg0001")
            );
    }

    private void CancelClick(GameObject go)
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must run before SaveClick or Success, which read mTankInfo.
    /// </summary>
    public void Open(TankInfo tankInfo)
    {
        mTankInfo = tankInfo;
        EditNameLabel.text = tankInfo.Name;
        gameObject.SetActive(true);
    }
}
