/*
 * Shows a driver's info and its three effect slots. Clicking a slot highlights it and shows that
 * effect's description. Refresh updates the info and the max labels, then selects the first slot
 * without a sound.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.Driver
{
    using Driver = global::Driver;

    public class DriverDetailUI : MonoBehaviour
    {
        public DriverInfo Info;
        public dfPanel EffectInfo1;
        public dfPanel EffectInfo2;
        public dfPanel EffectInfo3;
        public dfLabel EffectInfoText;
        public dfLabel EffectMax1;
        public dfLabel EffectMax2;
        public dfLabel EffectMax3;

        void Start()
        {
            // The handlers read Info.Driver when clicked, so they follow whatever driver was last
            // refreshed.
            EffectInfo1.Click += (df, e) => EffectInfo_Click(df, Info.Driver.Element.Effect1Id);
            EffectInfo2.Click += (df, e) => EffectInfo_Click(df, Info.Driver.Element.Effect2Id);
            EffectInfo3.Click += (df, e) => EffectInfo_Click(df, Info.Driver.Element.Effect3Id);
        }

        public void Refresh(Driver driver)
        {
            //戰車長資訊更新
            Info.Refresh(driver);

            //特殊能力已達到最大等級時，SprMax 顯示
            EffectMax1.IsVisible = !string.IsNullOrEmpty(driver.Element.Effect1Id) && driver.Eff1IsMax;
            EffectMax2.IsVisible = !string.IsNullOrEmpty(driver.Element.Effect2Id) && driver.Eff2IsMax;
            EffectMax3.IsVisible = !string.IsNullOrEmpty(driver.Element.Effect3Id) && driver.Eff3IsMax;

            //更新特殊能力描述，同時反白
            if (Info.Driver != null)
                EffectInfo_Click(EffectInfo1,driver.Element.Effect1Id,false);
        }

        private void EffectInfo_Click(dfControl df, string infoId, bool isPlaySound = true)
        {
            if (EffectInfoText == null && string.IsNullOrEmpty(infoId))
                return;

            if (isPlaySound)
                SoundMgr.ClickSound();

            //特技反白
            EffectInfo1.BackgroundSprite = EffectInfo1 == df ? "frame_horizontal_selected" : "frame_horizontal";
            EffectInfo2.BackgroundSprite = EffectInfo2 == df ? "frame_horizontal_selected" : "frame_horizontal";
            EffectInfo3.BackgroundSprite = EffectInfo3 == df ? "frame_horizontal_selected" : "frame_horizontal";

            //AA技能描述
            EffectInfoText.Text = string.IsNullOrEmpty(infoId) ? string.Empty : dfGuiTools.GetLang(infoId + "2");
        }
    }
}
