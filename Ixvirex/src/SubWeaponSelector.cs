/*
 * Lets the player choose which owned sub weapons are equipped. A fixed row of upper slots
 * (RecentItems) holds the current loadout, and a scrolling list below shows every weapon in the
 * list passed to Open. Open fills both parts, either right away or after asking the server for
 * fresh ownership data; the reply arrives through the garage-number event and rebuilds the lower
 * list. Item clicks call back into Add, Remove and ShowInfo. OnBackClick compares the slots with
 * the session's stored ids and either leaves directly or sends the new loadout, and the designate
 * reply then performs the back step.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

using Ixvirex;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;

public class SubWeaponSelector : MonoBehaviour, IBackClickHandler
{
    /// <summary>
    /// Language key of the warning shown when the player tries to leave with every slot empty.
    /// </summary>
    private const string EQUIP_AT_LEAST_ONE_SUB_WEAPON = "10045";

    public dfControl Control;
    public dfButton Close;

    /// <summary>
    /// Upper slots, kept in inspector order until Add or OnBackClick re-sorts them left to right by
    /// x position.
    /// </summary>
    public List<SubWeaponSelectorItem> RecentItems;
    public dfLabel SubWeaponCount;

    public dfScrollPanel Container;
    public GameObject Prefab;

    public dfPanel InfoPanel;
    public dfSprite InfoOverlay;
    public dfTextureSprite InfoTexture;
    public dfLabel InfoName;
    public dfSprite[] InfoStars;
    public dfLabel InfoDamage;
    public dfLabel InfoReload;
    public dfLabel InfoAmount;
    public dfLabel InfoType;
    public dfLabel InfoDescription;

    /// <summary>
    /// Lower list items, rebuilt from the container's children by each GenerateButtons call; Remove
    /// searches it for the lower twin of a cleared slot.
    /// </summary>
    private List<SubWeaponSelectorItem> mAllItems;
    /// <summary>
    /// Weapons passed to the last Open call. GenerateButtons, ShowInfo, Add and Remove all look ids
    /// up here, so Open must run before any of them.
    /// </summary>
    private List<ClientSubWeapon> mList;

    /// <summary>
    /// Original size of the info icon, captured in Start and reused each time ShowInfo loads a new
    /// icon.
    /// </summary>
    private Vector3 mSize;

    // Use this for initialization
    private void Start()
    {
        mSize = InfoTexture.Size;

        Close.IsVisible = Lobby2.Instance.IsLobbyV2;
        Close.Click += Close_Click;

        InfoOverlay.Click += InfoOverlay_Click;

        // Both handlers check Control.IsVisible first, so replies are ignored while this panel is
        // closed.
        Client.Instance.OnSetGun2Designate += Instance_OnSetGun2Designate;
        Client.Instance.OnGetGarageGun2Number += Instance_OnGetGarageGun2Number;
    }

    private void OnDestroy()
    {
        Client.Instance.OnSetGun2Designate -= Instance_OnSetGun2Designate;
        Client.Instance.OnGetGarageGun2Number -= Instance_OnGetGarageGun2Number;
    }

    private void Close_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        OnBackClick();
    }

    private void InfoOverlay_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        InfoPanel.IsVisible = false;
    }

    /// <summary>
    /// Server answer to the set_gun2_designate request sent by OnBackClick; on success the lobby
    /// steps back and this panel stops receiving back clicks.
    /// </summary>
    private void Instance_OnSetGun2Designate(bool success, string[] subIds, string errMsg)
    {
        if (!Control.IsVisible)
            return;

        if (success)
        {
            // 返回上一层
            Lobby2.Instance.BackBtn_Click(null, null);

            BackClickHandler.Remove(this);
        }
    }

    /// <summary>
    /// Answer to the get_gun2_own_info request sent by Open; the own dictionary is not read, and
    /// the lower list is rebuilt from mList.
    /// </summary>
    private void Instance_OnGetGarageGun2Number(bool success, string errMsg, Dictionary<string, ClientSubWeapon> own)
    {
        if (!Control.IsVisible)
            return;

        if (success)
        {
            GenerateButtons();
        }
    }

    /// <summary>
    /// Registers for back clicks, shows the panel and stores list. The lower list is built now
    /// unless LobbyData flags a refresh or forceUpdate is set; in that case the request is sent and
    /// GenerateButtons waits for the reply. Upper slot i shows the list entry whose id equals
    /// RecentGun2Id[i]. Slots past the end of that list, or with ids missing from list, get null
    /// and appear empty.
    /// </summary>
    public void Open(List<ClientSubWeapon> list, bool forceUpdate = false)
    {
        BackClickHandler.Register(this);

        Control.IsVisible = true;
        mList = list;

        if (LobbyData.isSubWeaponNeedRefresh || forceUpdate)
        {
            // 取得副武器资料
            NetworkManager.Instance.WriteSocket("get_gun2_own_info");
        }
        else
        {
            GenerateButtons();
        }

        // The count skips entries equal to "0", the empty-slot marker also written by OnBackClick;
        // for example, stored ids a, 0, b give 2.
        SubWeaponCount.Text = string.Format(dfGuiTools.GetLang("wpn003"), Client.Instance.SessionInfo.RecentGun2Id.FindAll(g => g != "0").Count);

        List<string> recentGun2s = Client.Instance.SessionInfo.RecentGun2Id;
        for (int i = 0; i < RecentItems.Count; ++i)
        {
            SubWeaponSelectorItem item = RecentItems[i];
            ClientSubWeapon sw = null;
            if (i < recentGun2s.Count)
            {
                sw = list.Find(sw2 => sw2.Id == recentGun2s[i]);
            }
            item.Refresh(sw, true, true);
        }
    }

    /// <summary>
    /// Reuses the existing child items in name order and instantiates the prefab only for entries
    /// beyond them, so 5 children and 7 weapons add two items. An item is drawn selected when its
    /// id is already among the session's equipped ids.
    /// </summary>
    private void GenerateButtons()
    {
        mAllItems = new List<SubWeaponSelectorItem>(Container.GetComponentsInChildren<SubWeaponSelectorItem>());

        // 依照名称排序
        mAllItems.Sort(SortByName);

        // Refresh renames each item to its weapon id, so the name sort orders reused items by the
        // ids they showed last time.
        for (int i = 0; i < mList.Count; ++i)
        {
            SubWeaponSelectorItem item;
            if (i < mAllItems.Count)
            {
                item = mAllItems[i];
            }
            else
            {
                GameObject go = Container.AddPrefab(Prefab).gameObject;
                item = go.GetComponent<SubWeaponSelectorItem>();

                mAllItems.Add(item);
            }

            item.Refresh(mList[i], false, Client.Instance.SessionInfo.RecentGun2Id.Contains(mList[i].Id));
        }
    }

    /// <summary>
    /// Orders items by world x, left to right.
    /// </summary>
    private int SortByPosition(SubWeaponSelectorItem lhs, SubWeaponSelectorItem rhs)
    {
        Vector3 pos = lhs.transform.position;
        return pos.x.CompareTo(rhs.transform.position.x);
    }

    private int SortByName(SubWeaponSelectorItem lhs, SubWeaponSelectorItem rhs)
    {
        return lhs.name.CompareTo(rhs.name);
    }

    /// <summary>
    /// Fills the info popup for an id found in mList; an unknown id leaves the popup as it was. One
    /// star is lit per level, so level 3 lights the first three stars and greys the rest.
    /// </summary>
    public void ShowInfo(string mId)
    {
        ClientSubWeapon sw = mList.Find(i => i.Id == mId);
        if (sw == null)
            return;

        CommonTools.AddIconTexture(InfoTexture, mId, mSize);

        InfoName.Text = dfGuiTools.GetLang(sw.Id);

        for(int i=0; i < InfoStars.Length; ++i)
        {
            InfoStars[i].Color = (i < sw.Level) ? Color.white : Color.gray;
        }

        // The slash and the reload suffix are literal parts of the numeric format, so 2.5 shows as
        // "/ 2.5s", 3 as "/ 3" and 3.456 as "/ 3.46".
        InfoDamage.Text = sw.Power.ToString("/ 0.##");
        InfoReload.Text = sw.Reload.ToString("/ 0.##s");
        InfoAmount.Text = sw.Amount.ToString("/ 0.##");
        InfoType.Text = "/ " + sw.Type;
        InfoDescription.Text = dfGuiTools.GetLang(sw.Id + "1");

        InfoPanel.IsVisible = true;
    }

    /// <summary>
    /// Puts an owned weapon into the leftmost empty upper slot after sorting the slots by position.
    /// It returns false and changes nothing when the id is not in mList, is not owned, is already
    /// in a slot, or no slot is empty. The caller highlights its item only on true.
    /// </summary>
    public bool Add(string subId)
    {
        ClientSubWeapon sw = mList.Find(i => i.Id == subId);
        if (sw != null && sw.Owned)
        {
            if (!RecentItems.Exists(i => i.Id == subId))
            {
                // 先做个正规化，让排序不会跳来跳去
                RecentItems.Sort(SortByPosition);

                SubWeaponSelectorItem item = RecentItems.Find(i => string.IsNullOrEmpty(i.Id));
                if (item != null)
                {
                    item.Refresh(sw, true, true);
                    UpdateCount();
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Empties the given upper slot and, if the same weapon is in the lower list, redraws that item
    /// unselected. The slot keeps its place, so a later Add can fill the gap.
    /// </summary>
    public void Remove(SubWeaponSelectorItem upperPartItem)
    {
        string subId = upperPartItem.Id;

        upperPartItem.Refresh(null, true, false);

        SubWeaponSelectorItem lowerPartItem = mAllItems.Find(i => i.Id == subId);
        if (lowerPartItem != null)
        {
            lowerPartItem.Refresh(mList.Find(i => i.Id == subId), false, false);
        }

        UpdateCount();
    }

    /// <summary>
    /// Counts filled upper slots, whereas Open counts the session's stored ids.
    /// </summary>
    public void UpdateCount()
    {
        SubWeaponCount.Text = string.Format(dfGuiTools.GetLang("wpn003"), RecentItems.FindAll(i => !string.IsNullOrEmpty(i.Id)).Count);
    }

    /// <summary>
    /// Compares slot ids with stored ids pair by pair, and an empty slot matches the "0" marker;
    /// for example, slots (a, empty) match stored (a, 0). Lists of different lengths never match.
    /// </summary>
    public bool SequenceEqual(List<SubWeaponSelectorItem> list1, List<string> list2)
    {
        bool ret = (list1.Count == list2.Count);
        if (ret)
        {
            for (int i = 0; i < list1.Count; ++i)
            {
                ret &= (list1[i].Id == list2[i]) || (list1[i].Id == string.Empty && list2[i] == "0");
            }
        }

        return ret;
    }

    /// <summary>
    /// Refuses to leave while every slot is empty. An unchanged loadout goes back at once and
    /// returns true. A changed one is sent as a JSON array with "0" for empty slots, and false is
    /// returned because the back step happens later in Instance_OnSetGun2Designate.
    /// </summary>
    public bool OnBackClick()
    {
        if (RecentItems.TrueForAll(i => string.IsNullOrEmpty(i.Id)))
        {
            LobbyAlert.AddMessage(dfGuiTools.GetLang(EQUIP_AT_LEAST_ONE_SUB_WEAPON));
            return false;
        }

        // Sorting first makes both the comparison and the sent array follow on-screen order.
        RecentItems.Sort(SortByPosition);
        if (SequenceEqual(RecentItems, Client.Instance.SessionInfo.RecentGun2Id))
        {
            // 返回上一层
            Lobby2.Instance.BackBtn_Click(null, null);
            return true;
        }
        else
        {
            NetworkManager.Instance.WriteSocket("set_gun2_designate " + JsonWriter.Serialize(RecentItems.ConvertAll(i => string.IsNullOrEmpty(i.Id) ? "0" : i.Id)));
        }

        return false;
    }
}
