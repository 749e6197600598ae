/*
 * Drives the lobby tank info panel: the selected tank's name, star row, four stat bars and driver
 * buff text, plus its 3D model through TankModelManager. Stats come from two TankCalculator
 * instances, which read the game tables through the data interfaces this class implements by
 * forwarding to GameDataDownloader. Server events from Client, subscribed in Awake and removed in
 * OnDestroy, redraw the panel through ShowTank. Decoration changes are either sent as socket
 * commands, with the model changed when the server reply arrives, or previewed locally by calling
 * that reply handler directly.
 */
namespace Ixvirex.Tank.UI.V3
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine.EventSystems;
	using Ixvirex.Networking;
	
	public class TankInfoUI : MonoSingleton<TankInfoUI>, IDriverComboCsv, IDriverCsv, IDriverEffectCsv, IGrowDriverCsv, IBuffCsv, IDecalCsv, IGrowCsv, ITankCsv
	{
		/// <summary>
		/// Lobby is 1 and the rest count up from it. ShowTank fills the stat bars only in Garage
		/// and Upgrade. The other modes refresh just the name, stars, model and buffs.
		/// </summary>
		public enum Mode
		{
			Lobby = 1,
			Garage,
			Upgrade,
			Painting,
			Decal,
			SubWeapon,
		}

		#region ====== GUI ======

		public Text TankName;
		public Image[] StarFrames;
		public Image[] Stars;
		public TankInfoProgressBar ArmorBar;
		public TankInfoProgressBar DamageBar;
		public TankInfoProgressBar ReloadBar;
		public TankInfoProgressBar SpeedBar;
		public ScrollRect DriverBuffScrollRect;
		public Text DriverBuffs;
		public List<TweenRectTransformAnchoredPosition> Tweens;

		#endregion

		#region ====== New GUI ======

		const string PREFAB = "Prefab/Lobby3/TankInfoUI";

		/// <summary>
		/// Builds the panel from the prefab only when no instance exists, then shows it one sibling
		/// slot before siblingIndex, clamped at 0. For example, siblingIndex 3 gives slot 2, and 0
		/// stays 0.
		/// </summary>
		public static void Initial(RectTransform parent, int siblingIndex)
		{
			if (MonoSingleton<TankInfoUI>.Instance == null)
			{
				uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
			}

			MonoSingleton<TankInfoUI>.Instance.Show(true);
			MonoSingleton<TankInfoUI>.Instance.transform.SetSiblingIndex(siblingIndex > 0 ? siblingIndex - 1 : 0);
		}
		#endregion

		#region ====== Repair Animation ======

		const string REPAIR_PREFAB = "Art/UIEffect/Repair";

		#endregion

		private TankModelManager mTankModelManager;

		/// <summary> 目前显示的坦克 </summary>
		public ClientTankInfo CurrentTank { get; private set; }

		/// <summary>
		/// mCalculator always holds the current tank's stats. mCalculator2 holds the value it is
		/// compared against: the next upgrade level or a decoration preview.
		/// </summary>
		private TankCalculator mCalculator;
		private TankCalculator mCalculator2;
		/// <summary>
		/// Set by UpdateAndShowTank, and read by ShowTank to pick which stat view to draw.
		/// </summary>
		private Mode mInfoMode = Mode.Lobby;

		protected override void Awake()
		{
			base.Awake();

			mTankModelManager = TankModelManager.EnsureInstance();
			// This object serves as all eight data sources, so both calculators read the same
			// shared tables.
			mCalculator = new TankCalculator(this, this, this, this, this, this, this, this);
			mCalculator2 = new TankCalculator(this, this, this, this, this, this, this, this);

			// Each handler added here is removed in OnDestroy, so a destroyed panel receives no
			// further socket events.
			Client.Instance.OnSetDriverDesignate += Instance_OnSetDriverDesignate;
			Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
			Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
			Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;
			Client.Instance.OnTankRepair += Instance_OnTankRepair;
			Client.Instance.OnSetDecoration += Instance_OnSetDecoration;
		}

		void Start()
		{

		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Client.Instance.OnSetDriverDesignate -= Instance_OnSetDriverDesignate;
			Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
			Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
			Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
			Client.Instance.OnTankRepair -= Instance_OnTankRepair;
			Client.Instance.OnSetDecoration -= Instance_OnSetDecoration;
		}

		#region ====== Data ======

		/// <summary>
		/// These properties satisfy the Csv interfaces by returning GameDataDownloader's
		/// dictionaries; nothing is cached here.
		/// </summary>
		public Dictionary<string, TankDataElement> TankData { get { return GameDataDownloader.TankData; } }
		public Dictionary<string, GrowElement> GrowData { get { return GameDataDownloader.GrowData; } }
		public Dictionary<string, DecalElement> DecalData { get { return GameDataDownloader.DecalData; } }

		public Dictionary<string, DriverElement> DriverData { get { return GameDataDownloader.DriverData; } }
		public Dictionary<string, GrowElement> GrowDriverData { get { return GameDataDownloader.GrowDriverData; } }
		public Dictionary<string, DriverComboElement> DriverComboData { get { return GameDataDownloader.DriverComboData; } }
		public Dictionary<string, DriverEffectElement> DriverEffectData { get { return GameDataDownloader.DriverEffectData; } }

		public Dictionary<string, BuffElement> BuffData { get { return GameDataDownloader.BuffData; } }

		/// <summary>
		/// Panel visibility is carried entirely by the tweens. Instance_OnGetGarageTankNumber
		/// treats the first tween's state as whether the panel is shown.
		/// </summary>
		public void Show(bool show)
		{
			if (show)
			{
				Tweens.ForEach(t => t.Show(false));
			}
			else
			{
				Tweens.ForEach(t => t.Hide(true));
			}
		}

		#endregion

		#region ====== Socket Event Handle ======

		/// <summary>
		/// Reads CurrentTank.Id, so a tank must already be shown. Only return code 1 for that same
		/// tank causes a redraw.
		/// </summary>
		void Instance_OnSetDriverDesignate(int retureCode, string tankId, List<string> drivers, string errMsg)
		{
			if (retureCode == 1 && tankId == this.CurrentTank.Id)
			{
				this.ShowTank(this.CurrentTank);
				UpdateDriverFigure();
			}
		}

		/// <summary>
		/// Reply to the get_garage_tank_number request sent by UpdateAndShowTank. It is ignored
		/// while the panel is hidden. The tank is looked up again in LobbyData.AllTankInfo by id,
		/// and an id not found there is ignored.
		/// </summary>
		void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo socketTankInfo)
		{
			if (Tweens[0].CurrentStateIsShow == false)
				return;

			var newTank = LobbyData.AllTankInfo.Find(t => t.Id == socketTankInfo.Id);
			if (newTank != null)
			{
				ShowTank(newTank);
				UpdateDriverFigure();
			}
		}

		/// <summary>
		/// A cash upgrade is routed through the normal upgrade handler, but only when it succeeded.
		/// </summary>
		void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubWeaponId, int tankComponent, int level, string errMsg, double cost)
		{
			if (success)
			{
				Instance_OnFinishStrengthen(tankOrSubWeaponId, tankComponent, level);
			}
		}

		void Instance_OnFinishStrengthen(string tankOrSubWeaponId, int tankComponent, int level)
		{
			// Only component codes 1 to 4 redraw the tank; any other code is ignored.
			if (tankComponent >= 1 && tankComponent <= 4)
			{
				ShowTank(CurrentTank);
			}
		}

		/// <summary>
		/// The finish animation plays only when the repaired tank is the one on screen.
		/// </summary>
		void Instance_OnTankRepair(bool success, string tankId, string errMsg)
		{
			if (success)
			{
				if (CurrentTank != null && CurrentTank.Id == tankId)
				{
					mTankModelManager.RepairFinishAnimation();
					ShowTank(CurrentTank);
				}
			}
		}

		/// <summary>
		/// The mode is stored before the lookup, so it changes even when the id is unknown and
		/// nothing is drawn. A tank flagged NeedRefresh is not drawn here; it is drawn when the
		/// server's reply reaches Instance_OnGetGarageTankNumber.
		/// </summary>
		public void UpdateAndShowTank(string tankId, Mode mode)
		{
			mInfoMode = mode;
			var tank = LobbyData.AllTankInfo.Find(t => t.Id == tankId);

			if (tank == null)
				return;

			if (tank.NeedRefresh)
			{
				// Produces, for id abc, the text get_garage_tank_number ["abc"].
				Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("get_garage_tank_number [\"{0}\"]", tankId));
			}
			else
			{
				ShowTank(tank);
			}
		}

		#endregion

		/// <summary>
		/// In Garage mode, before switching, the outgoing tank's model gets its stored Skin
		/// re-applied. This undoes any skin that was previewed without being saved.
		/// </summary>
		private void ShowTank(ClientTankInfo tank)
		{
			if (mInfoMode == Mode.Garage)
			{
				if (CurrentTank != null)
					mTankModelManager.ChangeTonTex(CurrentTank.Id, CurrentTank.Skin);
			}

			CurrentTank = tank;
			mTankModelManager.ShowTank(tank);
			UpdateDriverFigure();

			// Modes other than Garage and Upgrade leave the bars as they were last drawn.
			switch (mInfoMode)
			{
				case Mode.Lobby:
					break;
				case Mode.Garage:
					ShowTankDecreaseInfo();
					break;
				case Mode.Upgrade:
					ShowUpgrade();
					break;
			};
			TankName.text = dfGuiTools.GetLang(tank.Id);
			UpdateTankStars();
		}

		private void ShowTankDecreaseInfo()
		{
			var tank = CurrentTank;
			mCalculator.GetTank(tank);

			// The fourth argument is a fixed scale per bar. The same four values appear in the
			// upgrade and preview views.
			ArmorBar.ShowGarage("tnk001", mCalculator.ArmorCurrent, mCalculator.Armor, 3000);
			DamageBar.ShowGarage("tnk002", mCalculator.PowerCurrent, mCalculator.Power, 600);
			ReloadBar.ShowGarage("tnk003", mCalculator.ReloadCurrent, mCalculator.Reload, 8);
			SpeedBar.ShowGarage("tnk004", mCalculator.SpeedCurrent, mCalculator.Speed, 70);
		}

		/// <summary>
		/// Remembers the last component chosen, so ShowUpgrade, called from ShowTank, redraws the
		/// same comparison after a refresh.
		/// </summary>
		TankComponent mComponent;

		private void ShowUpgrade()
		{
			Debug.Log("TweenPos.Show();");
			ShowUpgradeComponent(mComponent);
		}

		/// <summary>
		/// Only the bar of the chosen component gets the next-level value; the other three compare
		/// a value with itself. For example, with Gun chosen, only DamageBar can show a change.
		/// </summary>
		public void ShowUpgradeComponent(TankComponent c)
		{
			mComponent = c;
			UpdateTankStars();
			var tank = CurrentTank;
			mCalculator.GetTank(tank);
			mCalculator2.GetTankNextLevel(tank);

			ArmorBar.ShowUpgrade("tnk001", mCalculator.Armor, c == TankComponent.Hull ? mCalculator2.Armor : mCalculator.Armor, 3000, false);
			DamageBar.ShowUpgrade("tnk002", mCalculator.Power,
				c == TankComponent.Gun ? mCalculator2.Power : mCalculator.Power, 600, false);
			ReloadBar.ShowUpgrade("tnk003", mCalculator.Reload,
				c == TankComponent.Turret ? mCalculator2.Reload : mCalculator.Reload, 8, true);
			SpeedBar.ShowUpgrade("tnk004", mCalculator.Speed,
				c == TankComponent.Track ? mCalculator2.Speed : mCalculator.Speed, 70, false);
		}

		/// <summary>
		/// Compares the saved tank with the tank returned by GetPreviewTank for the given
		/// decoration.
		/// </summary>
		public void PreviewDecoration(DecorationType decorationType, string itemId)
		{
			var tank = CurrentTank;
			mCalculator.GetTank(tank);
			mCalculator2.GetTank(tank.GetPreviewTank(decorationType, itemId));

			ArmorBar.ShowUpgrade("tnk001", mCalculator.Armor, mCalculator2.Armor, 3000, false);
			DamageBar.ShowUpgrade("tnk002", mCalculator.Power, mCalculator2.Power, 600, false);
			ReloadBar.ShowUpgrade("tnk003", mCalculator.Reload, mCalculator2.Reload, 8, true);
			SpeedBar.ShowUpgrade("tnk004", mCalculator.Speed, mCalculator2.Speed, 70, false);
		}

		/// <summary>
		/// Sends only the unlock request; nothing on screen changes here.
		/// </summary>
		public void BuyDecoration(string itemId)
		{
			NetworkManager.Instance.WriteSocket(string.Format("open_lock_decoration [\"{0}\"]", itemId));
		}

		/// <summary>
		/// 更換完成後的 OnSetDecoration 事件裡有再次檢查 tankId 是否為 CurrentTank
		/// </summary>
		/// <param name="decorationType"></param>
		/// <param name="itemId"></param>
		public void SetDecoration(DecorationType decorationType, string itemId, bool updateSocket)
		{
            // An empty paint id falls back to the tank's DefaultPaint. With updateSocket false,
            // the handler is called directly with success true, so the model changes locally and
            // the server is not told.
            var tank = CurrentTank;
			if (decorationType == DecorationType.Paint && string.IsNullOrEmpty(itemId))
			{
				itemId = tank.DefaultPaint;
			}
			if (updateSocket)
			{
				SetDecoration(decorationType, itemId);
			}
			else
			{
				PreviewDecoration(decorationType, itemId);
				Instance_OnSetDecoration(true, CurrentTank.Id, (int)decorationType, itemId, null);
			}
		}

		/// <summary> 更新目前顯示的坦克星星數 </summary>
		private void UpdateTankStars()
		{
			// StarFrames.Length frames exist, and those with index below Star+4 are enabled. Fill
			// is Star plus the sum of the four levels divided by 10. For example, Star 2 with
			// levels 3,3,2,2 gives 3.0: stars 0 to 2 get progress 1, which lerps to 0.9, and star
			// 3 gets 0, which lerps to 0.1. A sum of 5 gives 2.5, so star 2 fills to 0.5.
			if (CurrentTank == null)
				return;
			var tank = CurrentTank;
			if (tank == null)
				return;

			// 六芒星是Star+4

			// 先把星星框框打開
			for (int i = 0; i < StarFrames.Length; ++i)
				Utility.SetActive(StarFrames[i], i < tank.Star + 4);

			float fills = tank.Star + ((tank.PowerLv + tank.ArmorLv + tank.ReloadLv + tank.SpeedLv) / 10f);
			for (int i = 0; i < Stars.Length; ++i)
			{
				float progress = Mathf.Clamp01(fills - i);
				Stars[i].fillAmount = Mathf.Lerp(0.1f, 0.9f, progress);
			}
		}

		/// <summary>
		/// Recomputes mCalculator for the current tank. It writes the combo buff first in green,
		/// then each buff in green when its value is above 0, and in red otherwise, including 0.
		/// EventTriggerClick reads the same calculator state.
		/// </summary>
		private void UpdateDriverFigure()
		{
			StringBuilder sb = new StringBuilder();
			mCalculator.GetTank(CurrentTank);
			string good = "<color=#00ff00>{0}</color>";
			string bad = "<color=#ff0000>{0}</color>";

			if (!string.IsNullOrEmpty(mCalculator.DriverComboBuff))
			{
				sb.AppendLine(string.Format(good, Localization2.GetLang(mCalculator.DriverComboBuff)));
			}

			foreach (KeyValuePair<string, int> kv in mCalculator.Buffs)
			{
				string format = (kv.Value > 0) ? good : bad;
				sb.AppendLine(string.Format(format, Localization2.GetLang(kv.Key)));
			}

			DriverBuffs.text = sb.ToString();
		}

		#region ====== UI Event ======

		public void HideTank()
		{
			mTankModelManager.HideTank();
		}

		/// <summary>
		/// Opens the buff detail popup under Lobby's UITop only when there is a combo or at least
		/// one buff.
		/// </summary>
		public void EventTriggerClick()
		{
			if (string.IsNullOrEmpty(mCalculator.DriverComboBuff) && mCalculator.Buffs.Count == 0)
				return;//Combo跟Buff數為0則不顯示

			SoundMgr.ClickSound();
			DriverBuffInfo.Initial(MonoSingleton<Lobby>.Instance.UITop, mCalculator.DriverComboBuff, mCalculator.Buffs);
		}

		/// <summary>
		/// Forwards the drag to the scroll rect, so dragging over the clickable area still scrolls
		/// the buff list.
		/// </summary>
		public void EventTriggerDrag(BaseEventData eventData)
		{
			DriverBuffScrollRect.OnDrag((PointerEventData)eventData);
		}

		#endregion

		#region ====== Set Tank Decoration ======

		/// <summary>
		/// decoration_itemid為 itemCsv 的 ITEMID，當這個值為 0 時，表示移除佩戴物品
		/// </summary>
		/// <param name="itemId"></param>
		private void SetDecoration(DecorationType decorationType, string itemId)
		{
			// For example, tank abc with an empty item id sends set_decoration ["abc",n,"0"],
			// where n is the decoration type's integer value.
			NetworkManager.Instance.WriteSocket(string.Format("set_decoration [\"{0}\",{1},\"{2}\"]", CurrentTank.Id, (int)decorationType, string.IsNullOrEmpty(itemId) ? "0" : itemId));
		}

		/// <summary>
		/// Decals and Paint change through their own model calls, and Skin maps to ChangeTonTex.
		/// Other type values are ignored.
		/// </summary>
		private void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errMsg)
		{
			if (success && tankId == CurrentTank.Id)
			{
				switch ((DecorationType)decorationType)
				{
					case DecorationType.Paint:
						mTankModelManager.ChangePaintAndSkin(CurrentTank.Id, itemId);
						break;

					case DecorationType.Decals:
						mTankModelManager.ChangeDecal(CurrentTank.Id, itemId);
						break;

					case DecorationType.Skin:
						mTankModelManager.ChangeTonTex(CurrentTank.Id, itemId);
						break;
				}
			}
		}

		/// <summary>
		/// Decals reads the tank's Decals; every other type reads Paint. An empty id, or one equal
		/// to DefaultPaint, is replaced by Decoration.GetDefaultTextureId(type). The DefaultPaint
		/// check applies to decals as well.
		/// </summary>
		public static string GetTextureIdFromDecorationId(ClientTankInfo tankInfo, DecorationType type)
		{
			string decorationId = type == DecorationType.Decals ? tankInfo.Decals : tankInfo.Paint;
			string decorationTextureId = string.IsNullOrEmpty(decorationId) || decorationId == tankInfo.DefaultPaint ? Decoration.GetDefaultTextureId(type) : decorationId;
			return decorationTextureId;
		}

		#endregion
	}
}
