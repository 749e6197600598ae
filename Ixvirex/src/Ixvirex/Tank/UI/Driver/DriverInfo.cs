/*
 * Fills a driver detail panel from a driver: title, name, figure texture, rank stars, level,
 * experience, armor, power, up to three effects and a lock button. Refresh(driver) stores the
 * driver and decides whether the figure must reload, then the parameterless Refresh writes the
 * labels from Driver, so a driver must be set first. Experience and stat growth are read from
 * GameDataDownloader tables. MaxLevel, Exp, ExpBar and LockSprite are tested for null before use.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex.Tank.UI.Driver;

namespace Ixvirex.Tank.UI.Driver {
	[NullCheckable]
	[RequireComponent(typeof(LoadDriverFigure))]
	public class DriverInfo : MonoBehaviour {
		public const string MAX_LABEL = " [#color red]MAX[/color]";
		private const string LOCK_SPRITE = "btn_lock";
		private const string UNLOCK_SPRITE = "btn_unlock";

		public dfLabel Title;
		public dfLabel Name;
		public LoadDriverFigure DriverTexture;
		public Vector2 DriverTextureSize = new Vector2(180, 220);
		
		public dfSprite[] Stars;
		public dfLabel Level;
		
		[SkipNullCheck]
		public dfLabel MaxLevel;
		[SkipNullCheck]
		public dfLabel Exp;
		[SkipNullCheck]
		public dfProgressBar ExpBar;
		
		public dfLabel Armor;
		public dfLabel Power;
		
		public dfLabel Effect1;
		public dfLabel Effect1Num;
		public dfLabel Effect2;
		public dfLabel Effect2Num;
		public dfLabel Effect3;
		public dfLabel Effect3Num;

		[SkipNullCheck]
		public dfButton LockSprite;

		[SkipNullCheck]
		public DriverLevelUpInfo LevelUIInfo;

		public global::Driver Driver { get; private set; }
		private global::Driver mNewDriver;
		private string mTextureId;
		private bool mTextureLoaded = false;
		
		public void Refresh(global::Driver driver) {
			// The figure is marked for reload only when the id differs from the last one stored,
			// so refreshing the same driver keeps the loaded texture.
			if (driver == null || driver.Id != mTextureId) {
				mTextureLoaded = false;
			}
			Driver = driver;
			mTextureId = driver.Id;
			Refresh();
		}
		
		public void Refresh() {
			Title.Text = dfGuiTools.GetLang(Driver.Element.Title);
			Name.Text  = dfGuiTools.GetLang(Driver.Id);
			// The flag is set before loading, so the figure loads once per id.
			if (!mTextureLoaded) {
				mTextureLoaded = true;
				DriverTexture.LoadFigure(Driver.Id, DriverTextureSize);
			}
			for (int i = 0; i < Stars.Length; i++) {
				// Shows the first Rank stars; with Rank 3 and five sprites, indices 0 to 2 are
				// visible.
				Stars[i].IsVisible = i < Driver.Element.Rank;
			}
			// Levels are stored zero-based and shown one-based.
			Level.Text = "Lv." + (Driver.Level + 1);

			if (MaxLevel != null) {
				MaxLevel.Text = "/" + (Driver.NowMaxLevel + 1);

			}

			int current, max;
			GetExpSector(Driver.Element, GameDataDownloader.GrowDriverExpData,  Driver.Exp, out current, out max);
			// At the cap the bar shows full, using the experience entry at NowMaxLevel.
			if (Driver.IsPlusToMax) {
				int value;
				GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, Driver.Element.GrowExp, Driver.NowMaxLevel, out value);
				current = max = value;
			}
			
			if (Exp != null) Exp.Text = string.Format("{0}/{1}", current, max);
			if (ExpBar != null) {
				ExpBar.MaxValue = max;
				ExpBar.Value = current;
			}
			
			float armorGrow;
			// Accumulated growth up to the current level is added to the base value and truncated
			// to an int.
			GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, Driver.Element.GrowArmor, Driver.Level, out armorGrow);
			Armor.Text = GetSignedString(Driver.Element.Armor + (int)armorGrow);

			float powerGrow;
			GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, Driver.Element.GrowPower, Driver.Level, out powerGrow);
			Power.Text = GetSignedString(Driver.Element.Power + (int)powerGrow);
			
			EffectText(Driver.Element.Effect1Id, Driver.EffectV1, Driver.Eff1IsMax, Effect1, Effect1Num);
			EffectText(Driver.Element.Effect2Id, Driver.EffectV2, Driver.Eff2IsMax, Effect2, Effect2Num);
			EffectText(Driver.Element.Effect3Id, Driver.EffectV3, Driver.Eff3IsMax, Effect3, Effect3Num);

			if (LockSprite != null) {
				LockSprite.BackgroundSprite = Driver.IsLock ? LOCK_SPRITE : UNLOCK_SPRITE;
			}
		}

		/// <summary>
		/// Walks the per-level thresholds, subtracting each from total Exp. With Values {100, 200}
		/// and Exp 150, the first step fails (150 &lt; 100), sum becomes 100, then 150 &lt; 300
		/// gives current 50, max 200 and a return of 0. Past every threshold, current and max equal
		/// the last value. A missing GrowExp key returns -1 with zeros.
		/// </summary>
		public static int GetExpSector(DriverElement driverElement, Dictionary<string, GrowElement> growDriverExpData, int Exp, out int current, out int max) {
			var ret = -1;
			current = max = 0;
			if (string.IsNullOrEmpty(driverElement.GrowExp)) {
				return ret;
			}
			GrowElement element;
			if (growDriverExpData.TryGetValue(driverElement.GrowExp, out element)) {
				int sum = 0;
				bool found = false;
				for (int i = 0; i < element.Values.Length; i++) {
					max = (int)element.Values[i];
					if (Exp < sum + max) {
						current = Exp - sum;
						ret = i - 1;
						found = true;
						break;
					}
					sum += max;
				}
				if (!found) {
					max = (int)element.Values[element.Values.Length - 1];
					current = max;
					ret = element.Values.Length - 1;
				}
			}
			return ret;
		}
		
		#region Util 

		/// <summary>
		/// An empty effect id blanks both labels.
		/// </summary>
		private static void EffectText(string id, int number, bool isNumMax, dfLabel label, dfLabel numberLabel) {
			if (string.IsNullOrEmpty(id)) {
				label.Text = numberLabel.Text = string.Empty;
				return;
			}
			label.Text = dfGuiTools.GetLang(id);
			numberLabel.Text = GetSignedString(number, true);
		}

		/// <summary>
		/// Non-negative numbers get a plus sign, so 5 becomes "+5". With color, non-negative
		/// numbers are green and negative ones red.
		/// </summary>
		public static string GetSignedString(int n, bool useColor = false) {
			if (n >= 0) {
				return useColor ? "[color #00ff00]+" + n + "[/color]" : "+" + n;
			}
			return useColor ? "[color #ff0000]" + n + "[/color]" : n.ToString();
		}

		#endregion
	}
}
