/*
 * Singleton pop-up that breaks down a tank's armor, power, reload and speed. For each stat it
 * shows the base value, four bonus sources and the total. Initial creates the panel from a
 * Resources prefab the first time, moves it to the front, stores the TankCalculator and asks
 * UIPanelManager to open it. UIPanelManager then calls OpenPopUI, which fills every text from that
 * calculator and activates the object.
 */
using Ixvirex.Tank.UI.V3;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 戰車詳細數據 Panel
    /// </summary>
    public class TankInfoDetail : MonoSingleton<TankInfoDetail>, IPopPanel
    {
        /// <summary>
        /// Path under a Resources folder, loaded with Resources.Load.
        /// </summary>
        const string PREFAB = "Prefab/Lobby3/TankInfoDetail";

        public UIEnum.UI UID { get { return UIEnum.UI.TANK_INFO_DETAIL; } }

        /// <summary>戰車名稱</summary>
        public Text TankName;

        /// <summary>
        /// 結構為「基礎值」「駕駛員加成」「塗裝加成」「履歷加成」「其他加成」九宮格。
        /// </summary>
        [Serializable]
        public class TankText
        {
            public Text BaseValue;// 基礎值
            public Text ValueByDriver;// 駕駛員
            public Text ValueByDecal;// 塗裝
            public Text ValueByPaint;// 履歷
            public Text ValueBySkin;// 其他
            public Text ValueTotal;// 總和=>上方總和增減
        }

        public TankText Armor;
        public TankText Power;
        public TankText Reload;
        public TankText Speed;

        /// <summary>
        /// Set only by Initial. OpenPopUI reads it without a null check, so the panel must be
        /// opened through Initial.
        /// </summary>
        TankCalculator mCalculator;

        /// <summary>
        /// If no instance exists, the prefab is added under parent. The next lines read Instance
        /// again, so that prefab must carry a TankInfoDetail that fills Instance.
        /// </summary>
        public static void Initial(RectTransform parent, TankCalculator calculator)
        {
            if (MonoSingleton<TankInfoDetail>.Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
            }

            // In uGUI the last sibling draws on top, so the panel covers the other children of its
            // parent.
            MonoSingleton<TankInfoDetail>.Instance.transform.SetAsLastSibling();
            MonoSingleton<TankInfoDetail>.Instance.mCalculator = calculator;
            UIPanelManager.Open(MonoSingleton<TankInfoDetail>.Instance);
        }

        #region IPopPanel

        public void OpenPopUI(bool isPush, params object[] args)
        {
            TankName.text = Localization2.GetLang(mCalculator.Id);

            // 裝甲
            Armor.BaseValue.text = mCalculator.ArmorBase.ToString("0.##");
            TankInfoProgressBar.ColorSignText(Armor.ValueByDriver, mCalculator.ArmorByDriver);
            TankInfoProgressBar.ColorSignText(Armor.ValueByPaint, mCalculator.ArmorByPaint);
            TankInfoProgressBar.ColorSignText(Armor.ValueByDecal, mCalculator.ArmorByDecal);
            TankInfoProgressBar.ColorSignText(Armor.ValueBySkin, mCalculator.ArmorBySkin);
            Armor.ValueTotal.text = mCalculator.Armor.ToString("0.##");

            // 火力
            Power.BaseValue.text = mCalculator.PowerBase.ToString("0.##");
            TankInfoProgressBar.ColorSignText(Power.ValueByDriver, mCalculator.PowerByDriver);
            TankInfoProgressBar.ColorSignText(Power.ValueByPaint, mCalculator.PowerByPaint);
            TankInfoProgressBar.ColorSignText(Power.ValueByDecal, mCalculator.PowerByDecal);
            TankInfoProgressBar.ColorSignText(Power.ValueBySkin, mCalculator.PowerBySkin);
            Power.ValueTotal.text = mCalculator.Power.ToString("0.##");

            // 填彈
            Reload.BaseValue.text = mCalculator.ReloadBase.ToString("0.##");
            // Reload rows pass true as the third argument of ColorSignText, unlike the armor,
            // power and speed rows.
            TankInfoProgressBar.ColorSignText(Reload.ValueByDriver, mCalculator.ReloadByDriver, true);
            TankInfoProgressBar.ColorSignText(Reload.ValueByPaint, mCalculator.ReloadByPaint, true);
            TankInfoProgressBar.ColorSignText(Reload.ValueByDecal, mCalculator.ReloadByDecal, true);
            TankInfoProgressBar.ColorSignText(Reload.ValueBySkin, mCalculator.ReloadBySkin, true);
            Reload.ValueTotal.text = mCalculator.Reload.ToString("0.##");

            // 速度
            Speed.BaseValue.text = mCalculator.SpeedBase.ToString("0.##");
            TankInfoProgressBar.ColorSignText(Speed.ValueByDriver, mCalculator.SpeedByDriver);
            TankInfoProgressBar.ColorSignText(Speed.ValueByPaint, mCalculator.SpeedByPaint);
            TankInfoProgressBar.ColorSignText(Speed.ValueByDecal, mCalculator.SpeedByDecal);
            TankInfoProgressBar.ColorSignText(Speed.ValueBySkin, mCalculator.SpeedBySkin);
            Speed.ValueTotal.text = mCalculator.Speed.ToString("0.##");

            // The object is activated only after every text is filled.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The object is only deactivated, not destroyed, so the next Initial reuses the same
        /// instance.
        /// </summary>
        public void ClosePopUI()
        {
            gameObject.SetActive(false);
        }

        #endregion

    }
}
