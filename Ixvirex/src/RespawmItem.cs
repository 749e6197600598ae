/*
 * Shows one sub-weapon slot in the respawn UI. SetParam fills in the name, icon, stars and a
 * current/maximum count, SetEmpty dims the slot, and Select toggles its highlight. After SetParam
 * stores SubInfo, Update redraws the count every frame from the respawn UI's current amounts while
 * the panel is visible.
 */
using UnityEngine;

public class RespawmItem : MonoBehaviour
{
    public dfControl ThisPanel;

    public dfLabel SpWeaponName;
    public dfLabel SpWeapoNum;
    public dfControl HighLight;

    public dfTextureSprite SpWeaponTexture;
    public dfScrollPanel StarPanel;


    public SubWeaponInfo2 SubInfo { get; private set; }
    public void SetParam(SubWeaponInfo2 sp, int amount)
    {
        SpWeaponName.IsVisible = true;
        SpWeapoNum.IsVisible = true;

        ThisPanel.Opacity = 1;

        SubInfo = sp;

        // The count is red at zero, green when the current amount equals the maximum, and white
        // otherwise; for example 0 / 3 is red, 3 / 3 is green and 2 / 3 is white.
        Color c2 = amount == sp.Amount ? Color.green : Color.white;

        SpWeapoNum.Text = amount + " / " + sp.Amount;
        SpWeapoNum.Color = amount == 0 ? Color.red : c2;
        SpWeaponName.Text = dfGuiTools.GetLang(sp.Id);
        Ixvirex.CommonTools.AddIconTexture(SpWeaponTexture, sp.Id, SpWeaponTexture.Size);
        SetStarIcon(StarPanel, sp.UpgradeCount);
    }

    public void SetEmpty()
    {
        SpWeaponName.IsVisible = false;
        SpWeapoNum.IsVisible = false;

        ThisPanel.Opacity = 0.5f;
    }

    public void Select(bool open)
    {
        HighLight.IsVisible = open;
    }

    public Texture GetTempTexture(string id)
    {
        // Only the id's last character is kept, so an id ending in 2 loads TempTexture/weapon2.
        id = id.Substring(id.Length - 1);
        return Resources.Load("TempTexture/weapon"+id) as Texture;
    }

    void Update()
    {
        if (ThisPanel.IsVisible && SubInfo != null)
        {
            int num = MonoSingleton<DfRespawnUI>.Instance.RespqwnCurrentAmount[SubInfo.Id];
            Color c2 = num == SubInfo.Amount? Color.green: Color.white;

            SpWeapoNum.Text = num + " / " + SubInfo.Amount;
            SpWeapoNum.Color = num == 0  ? Color.red: c2;
        }



    }

    void SetStarIcon(dfScrollPanel panel, int starNum)
    {
        for (int i = 0; i < panel.transform.childCount; i++)
        {
            dfSprite sp = panel.transform.GetChild(i).GetComponent<dfSprite>();
            sp.ZOrder = i;
            // Child i shows a filled star when starNum is greater than i, so a starNum of 2 fills
            // the first two children.
            sp.SpriteName = starNum > i ? "icon-star1" : "icon-star0";
        }
    }
}
