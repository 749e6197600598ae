/*
 * Draws one camp's capture marker. SetCamp binds a Camp, then positions and letters the marker.
 * Each LateUpdate copies the camp's team colour, ownership and Ratio into CampSprite. When a
 * capture completes, a one-second light effect plays.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;

public class CampUI : MonoBehaviour
{
    private Camp mCampBehaviour;

    public UISprite CampSprite;

    public UISprite CampLightSprite;

    public UILabel CampLabel;

    private TweenRotation TwRot;

    private TweenColor TwColor;

    private bool Tweening;

    private bool CampRatioChange;

    private Color mDefaultColor;

    void Start()
    {
        CampSprite = transform.FindChild("CampSprite").GetComponent<UISprite>();
        CampLightSprite = transform.FindChild("CampLightSprite").GetComponent<UISprite>();
        TwRot = CampLightSprite.GetComponent<TweenRotation>();
        TwColor = CampLightSprite.GetComponent<TweenColor>();

    }

    public void SetCamp(Camp camp, int campNum)
    {
        mCampBehaviour = camp;
        // campNum 1, 2 and 3 give x positions -70, 0 and 70. campNum 1 plus 64 becomes byte 65,
        // which ASCII turns into the label "A".
        int loc = -70 + (campNum - 1) * 70;
        transform.localPosition = new Vector3(loc, -110f, 0f);
        campNum += 64;
        ASCIIEncoding ascii = new ASCIIEncoding();
        Byte[] mh = new Byte[]{(byte)campNum};
        CampLabel.text = ascii.GetString(mh);
        name = camp.RespawnPointName;
        mDefaultColor = MainGame.GetTeamLabelColor(mCampBehaviour.TeamID);
    }

    private void LateUpdate()
    {
        if (mCampBehaviour == null)
            return;
        
        CampSprite.color = MainGame.GetTeamLabelColor(mCampBehaviour.TeamID);
        
        // The fill is drawn inverted for any team other than the local one.
        CampSprite.invert = (mCampBehaviour.TeamID == MainGame.TeamID) ? false : true;

        CampSprite.fillAmount = mCampBehaviour.Ratio;

        // mDefaultColor starts as the team colour set in SetCamp, so SetEffectColor runs only when
        // a change of ownership changes the colour.
        if (mDefaultColor != CampSprite.color)
        {
            mDefaultColor = CampSprite.color;
            mCampBehaviour.SetEffectColor(CampSprite.color);
        }

        // CampRatioChange latches once the ratio drops below 1. The light therefore plays when the
        // camp returns to a full ratio, not on every frame it stays full. Tweening blocks a
        // restart until UILight finishes.
        if (mCampBehaviour.Ratio < 1.0f)
        {
            CampRatioChange = true;
        }

        if (!Tweening && mCampBehaviour.Ratio == 1.0f && CampRatioChange)
        {
            CampLightSprite.enabled = true;
            CampRatioChange = false;
            Tweening = true;
            StartCoroutine(UILight());
        }
    }

    IEnumerator UILight()
    {
        TwColor.Play(false);
        TwRot.Play(true);
        yield return new WaitForSeconds(1.0f);
        TwRot.enabled = false;
        TwColor.Play(true);
        Tweening = false;
    }
}
