/*
 * Shows a lobby popup where the player views sub weapons, equips up to three, buys locked ones and
 * sends the equipped set to the server. OpenUI creates the singleton from a prefab if needed, and
 * OpenPopUI copies the session's equipped ids into mRecentGun. It then builds the list at once, or
 * asks the server first and builds it when OnGetGarageGun2Number fires. GenerateButtons,
 * UpadateUIDisplay and ShowInfo keep mList (equipped ids first) paired by index with the item
 * views in mAllItems. Closing sends the selection, and the panel only closes when the server
 * confirms; server events are subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
	public class SubWeaponSelectorUI : MonoSingleton<SubWeaponSelectorUI>, IPopPanel
	{
		#region Variables
		/// <summary>
		/// Localization key for the alert CloseUI shows when nothing is equipped.
		/// </summary>
		private const string 		EQUIP_AT_LEAST_ONE_SUB_WEAPON = "10045";

		private const string 		PREFAB_PATH 		= "Prefab/Lobby3/SubWeaponSelector/SubWeaponSelectorUI";
		private const string 		ITEM_PREFAB_PATH 	= "Prefab/Lobby3/SubWeaponSelector/SubWeaponSelectorItem";

		public UIEnum.UI UID { get { return UIEnum.UI.SUBWEAPON_SELECTOR; } }

		[SerializeField] private Canvas 		m_Canvas 			= null;
		[SerializeField] private CanvasGroup 	m_CanvasGroup 		= null;
		[SerializeField] private Button 		m_MainOverlay 		= null;
		[SerializeField] private Button 		m_CloseBtn 			= null;
		[SerializeField] private Text 			m_SubWeaponCount 	= null;
		[SerializeField] private GameObject 	m_ScrollContainer 	= null;

		[SerializeField] private RawImage 	m_InfoTexture 		= null;
		[SerializeField] private Text 		m_InfoName 			= null;
		[SerializeField] private Image[] 	m_InfoStars 		= null;
		[SerializeField] private Text 		m_InfoDamage 		= null;
		[SerializeField] private Text 		m_InfoReload 		= null;
		[SerializeField] private Text 		m_InfoAmount 		= null;
		[SerializeField] private Text 		m_InfoDescription 	= null;

		[SerializeField] private Button 	m_EquipSubWeaponButton 		= null;
		[SerializeField] private Button 	m_UnEquipSubWeaponButton 	= null;
		[SerializeField] private Button 	m_BuySubWeaponButton 		= null;

		[SerializeField] private Image 		m_GoldCoin 			= null;
		[SerializeField] private Text 		m_GoldCoinText 		= null;
		[SerializeField] private Image 		m_TCoin 			= null;
		[SerializeField] private Text 		m_TCoinText 		= null;

		[SerializeField] private Button 	m_LockSubWeaponButton		= null;

		/// <summary>
		/// Weapon whose details are on screen; the equip, unequip and buy buttons act on it.
		/// </summary>
		private ClientSubWeapon mNowCheckSubWeapon = null;
		/// <summary>
		/// Item view matching mNowCheckSubWeapon; its State picks which action button ShowInfo
		/// reveals.
		/// </summary>
		private SubWeaponItemUI mNowSubWeapon = null;
		/// <summary>
		/// Item views under the scroll container, paired by index with mList.
		/// </summary>
		private List<SubWeaponItemUI> mAllItems = null;

		private PopPanel mPopPanel = null;

		/// <summary>
		/// Every sub weapon, reordered so equipped ids occupy the first slots in mRecentGun order.
		/// </summary>
		private List<ClientSubWeapon> mList = new List<ClientSubWeapon>();
		/// <summary>
		/// Equipped ids in slot order; EquipSubWeapon caps it at three.
		/// </summary>
		private List<string> mRecentGun = new List<string>();
		#endregion

		#region Interface

		public void OpenPopUI(bool isPush, params object[] args)
		{
			IsVisible = true;

			// Rebuilds the selection from the session and drops "0" placeholders, so
			// ["40001","0","40006"] becomes ["40001","40006"].
			if(mRecentGun.Count>0)
			{
				mRecentGun.Clear();
			}

			for (int i = 0 ; i < Client.Instance.SessionInfo.RecentGun2Id.Count; i++) 
			{
				if (Client.Instance.SessionInfo.RecentGun2Id[i] != "0")
				{
					mRecentGun.Add(Client.Instance.SessionInfo.RecentGun2Id[i]);
				}
			}

			// With the refresh flag set, the list is built later in
			// Instance_OnGetGarageGun2Number, once the server answers.
			if (LobbyData.isSubWeaponNeedRefresh) 
			{
				NetworkManager.Instance.WriteSocket ("get_gun2_own_info");
			}
			else 
			{
				GenerateButtons ();
			}

			m_SubWeaponCount.text = string.Format(Localization2.Localize("wpn003"),((List<string>)(mRecentGun.FindAll(new Predicate<string>(delegate(string g) { return (g != "0"); })))).Count);
			// Closing mPopPanel runs CloseUI, which validates and submits the selection.
			UIPanelManager.Open(mPopPanel, false);
		}
		public void ClosePopUI()
		{
			IsVisible = false;
		}
		#endregion

		/// <summary>
		/// Adds the prefab under the lobby's UITop. Instance is checked again so an error is logged
		/// when that did not produce a SubWeaponSelectorUI. Nothing is created when the lobby or
		/// its UITop is missing.
		/// </summary>
		private static void InstanceUI()
		{
			if (MonoSingleton<SubWeaponSelectorUI>.Instance == null)
			{
				if (MonoSingleton<Lobby>.Instance != null && MonoSingleton<Lobby>.Instance.UITop != null)
				{
					uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop,(Resources.Load(PREFAB_PATH) as GameObject));
				}
				else
				{
					Debug.LogError("LobbyCanvas is Null Not Create");
					return;
				}

				if(MonoSingleton<SubWeaponSelectorUI>.Instance == null)
				{
					Debug.LogError("Prefab/Lobby3/SubWeaponSelector/SubWeaponSelectorUILoading Is Null");
				}
			}
		}

		/// <summary>
		/// Visibility comes from the CanvasGroup's alpha, interactable and blocksRaycasts flags,
		/// not from deactivating the object. Event handlers therefore keep running while hidden and
		/// read this to ignore replies.
		/// </summary>
		private bool IsVisible
		{
			get
			{
				return MonoSingleton<SubWeaponSelectorUI>.Instance.m_CanvasGroup != null && MonoSingleton<SubWeaponSelectorUI>.Instance.m_CanvasGroup.alpha > 0;
			}
			set
			{
				MonoSingleton<SubWeaponSelectorUI>.Instance.m_CanvasGroup.alpha = (value) ? 1f : 0f;
				MonoSingleton<SubWeaponSelectorUI>.Instance.m_CanvasGroup.interactable = value;
				MonoSingleton<SubWeaponSelectorUI>.Instance.m_CanvasGroup.blocksRaycasts = value;
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
			// The pop panel's open callback does nothing; its close callback is CloseUI.
			mPopPanel = new PopPanel(UIEnum.UI.SUBWEAPON_SELECTOR_CLONE, (bool isPush, object[] args)=>{}, CloseUI);

			//Close Button
			m_CloseBtn.onClick.AddListener(delegate
				{
				SoundMgr.ClickSound();
				UIPanelManager.Close(mPopPanel);
				
				TeachManager.StepEndGoNext(TeachStepDataType.GUID_DATA_01);
				});

			//Close Button
			m_MainOverlay.onClick.AddListener (delegate {
				UIPanelManager.Close(mPopPanel);
			});

			//UnEquip Button
			m_UnEquipSubWeaponButton.onClick.AddListener(delegate
			{
				UnEquipSubWeapon();
			});

			//Equip Button
			m_EquipSubWeaponButton.onClick.AddListener (delegate
			{
				EquipSubWeapon();
			});

			//Buy Button
			m_BuySubWeaponButton.onClick.AddListener(delegate 
			{
				BuySubWeapon();
			});

			// Each handler added here is removed in OnDestroy.
			Client.Instance.OnSetGun2Designate += Instance_OnSetGun2Designate;
			Client.Instance.OnGetGarageGun2Number += Instance_OnGetGarageGun2Number;
			Client.Instance.OnOpenLockGun2 += Instance_OnOpenLockGun2;
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			Client.Instance.OnSetGun2Designate -= Instance_OnSetGun2Designate;
			Client.Instance.OnGetGarageGun2Number -= Instance_OnGetGarageGun2Number;
			Client.Instance.OnOpenLockGun2 -= Instance_OnOpenLockGun2;
		}

		/// <summary>
		/// The list argument is not read; GenerateButtons fills the list from
		/// LobbyData.AllSubWeapons.
		/// </summary>
		public static void OpenUI (List<ClientSubWeapon> list)
		{
			if (MonoSingleton<SubWeaponSelectorUI>.Instance == null) {
				InstanceUI ();
			}
			
			UIPanelManager.Open(MonoSingleton<SubWeaponSelectorUI>.Instance, false);
		}

		private void CloseUI ()
		{
			// TrueForAll is true for an empty list, so having nothing equipped blocks closing. The
			// panel manager is locked and the close controls are disabled until Open_mPopPanel
			// reopens the panel.
			if (mRecentGun.TrueForAll(delegate(string i) { return string.IsNullOrEmpty(i); })) 
			{
				LobbyAlertUI.AddMessage (Localization2.Localize(EQUIP_AT_LEAST_ONE_SUB_WEAPON));
				UIPanelManager.Lock ();
				m_CloseBtn.interactable = false;
				m_MainOverlay.interactable = false;

				// Started by name, so the string must match the coroutine's method name.
				StartCoroutine ("Open_mPopPanel");
			}
			else 
			{
				// Empty entries are serialized as "0", so ["40001",""] becomes ["40001","0"]. The
				// panel is closed only in Instance_OnSetGun2Designate, after the server reports
				// success.
				NetworkManager.Instance.WriteSocket ("set_gun2_designate " + JsonWriter.Serialize(mRecentGun.ConvertAll<string>(delegate(string i) { return string.IsNullOrEmpty(i) ? "0" : i; })));
			}
		}

		/// <summary>
		/// After half a second, reopens the panel and restores the controls CloseUI disabled.
		/// </summary>
		private IEnumerator Open_mPopPanel()
		{
			yield return new WaitForSeconds (0.5f);
			UIPanelManager.Open (mPopPanel, false);
			UIPanelManager.UnLock();
			m_CloseBtn.interactable = true;
			m_MainOverlay.interactable = true;
		}

		/// <summary>
		/// Removes the first matching id, so later entries shift down a slot. The list is then
		/// reordered and ShowInfo runs so the buttons match the new state.
		/// </summary>
		private void UnEquipSubWeapon()
		{
            mRecentGun.Remove(mNowCheckSubWeapon.Id);

			UpdateCount ();

			UpadateUIDisplay();
			ShowInfo(mNowCheckSubWeapon);

			TeachManager.StepEndGoNext(TeachStepDataType.GUID_DATA_06);
		}
		private void EquipSubWeapon()
		{
			// At most three weapons equipped; Add also requires the weapon to be owned and to have
			// an item view.
			if (mRecentGun.Count < 3) 
			{
				if (mNowCheckSubWeapon != null && Add(mNowCheckSubWeapon))
				{
                    mRecentGun.Add(mNowCheckSubWeapon.Id);

					UpdateCount();
					UpadateUIDisplay();
	
					ShowInfo(mNowCheckSubWeapon);

					TeachManager.StepEndGoNext(TeachStepDataType.GUID_DATA_08);
				}
			}
			else 
			{
				LobbyAlertUI.AddMessage(Localization2.Localize ("inf154"));
			}
		}

		private void BuySubWeapon()
		{
			// Affordability is checked against both Cash and GMoney. During the tutorial the
			// purchase skips the confirmation dialog.
			if (!mNowCheckSubWeapon.Affordable(Client.Instance.SessionInfo.Cash, Client.Instance.SessionInfo.GMoney)) 
			{
				LobbyAlertUI.NoMoneyMessage ();
			}
			else {
				if (TeachManager.Guideing)
				{	
					BuyWeapon();
				} 
				else 
				{
					CheckBoxUI.OpenUI(string.Empty, string.Format (Localization2.GetLang("btn111"), Localization2.GetLang(mNowCheckSubWeapon.Id)), null, BuyWeapon, Localization2.GetLang ("btn002"), Localization2.GetLang ("btn005"), TextAnchor.MiddleCenter);
				}
				
			}
		}

		private void BuyWeapon()
		{
			// Sends the id as a one-element JSON array; the reply arrives in
			// Instance_OnOpenLockGun2.
			NetworkManager.Instance.WriteSocket ("open_lock_gun2 [\"" + mNowCheckSubWeapon.Id + "\"]");
		}

		private void GenerateButtons()
		{
			if (mList.Count > 0) 
			{
				mList.Clear();
			}
			// The filter accepts everything, so every weapon is copied.
			mList.AddRange(LobbyData.AllSubWeapons.Where( 
				sw=> 
				{
					return true;
				}).Select( sw=> sw) );

			// Moves each equipped weapon to its slot index. With list [A,B,C,D] and equipped
			// [C,A], step 0 gives [C,A,B,D] and step 1 moves A to index 1, leaving [C,A,B,D].
			for (int i = 0; i < mRecentGun.Count; i++) 
			{

				ClientSubWeapon item = mList.Find(sw=> 
					{
						return sw.Id == mRecentGun[i];
					}
				);
				if (item != null)
				{
					mList.Remove(item);
					mList.Insert(i, item);
				}
			}

			// The first entry becomes the selection, so AllSubWeapons must not be empty.
			mNowCheckSubWeapon = mList[0];
			//===================================================
			//new SubWeapon List
			//===================================================
			mAllItems = new List<SubWeaponItemUI>(m_ScrollContainer.GetComponentsInChildren<SubWeaponItemUI>());

			for (int i = 0; i < mList.Count; i++) 
			{
				SubWeaponItemUI mSubWeaponItem = null;
				
				if(i < mAllItems.Count) 
				{
					mSubWeaponItem = mAllItems[i];
				} 
				else 
				{
					GameObject obje = Resources.Load(ITEM_PREFAB_PATH, typeof(GameObject)) as GameObject;
					if (obje == null) 
					{
						// If the item prefab cannot load, the method returns before selecting the
						// first item and advancing the tutorial.
						return;
					}

					mSubWeaponItem = uGUITools.AddPrefab(m_ScrollContainer, obje).GetComponent<SubWeaponItemUI>();

					mAllItems.Add(mSubWeaponItem);
				}
				mSubWeaponItem.Refresh(mList[i], mNowCheckSubWeapon.Id, mRecentGun);
			}

			//Show First Sub Weapon Info.
			mAllItems[0].Item_Click(false);

			TeachManager.StepEndGoNext(TeachStepDataType.GUID_DATA_04);
		}

		private void Instance_OnSetGun2Designate(bool success, string[] subIds, string errMsg)
		{
			// Replies that arrive while the panel is hidden are ignored.
			if (!IsVisible) return;

			if (success) {
				UIPanelManager.Close(MonoSingleton<SubWeaponSelectorUI>.Instance);
			} else {
				LobbyAlertUI.AddMessage(Localization2.Localize("inf155"));
			}
		}

		private void Instance_OnGetGarageGun2Number(bool success, string errMsg, Dictionary<string, ClientSubWeapon> own)
		{
			// This handler is gated on the Canvas being enabled rather than on IsVisible.
			if (!m_Canvas.enabled) return;

			if (success) {
				GenerateButtons ();
			} else {
				LobbyAlertUI.AddMessage (Localization2.Localize("inf155"));
			}
		}

		private void Instance_OnOpenLockGun2(bool success, string subWeaponId, string errMsg)
		{
			if (!IsVisible) return;
			
			// The selection is re-resolved from the purchased id in the reply.
			mNowCheckSubWeapon = mList.Find(sb => sb.Id == subWeaponId);

			if (success) {
				// 購買成功時直接裝備
				if (!mRecentGun.Contains (mNowCheckSubWeapon.Id)) {
					EquipSubWeapon ();
				} else {
					ShowInfo (mNowCheckSubWeapon);
				}

				if (success && mNowCheckSubWeapon.MoneyType == emMoneyType.Gold) {
					// Purchases paid in gold are reported to the Google tracker. The transaction
					// id joins account, weapon id and the current Unix time.
					string traId = string.Format ("{0}_{1}", Client.Instance.SessionInfo.Account + "_" + subWeaponId, Utility.GetUnixTime (DateTime.UtcNow));
					GoogleTracker.TransactionAction (traId, "車庫", mNowCheckSubWeapon.Price, "Gold", 0.0, 0.0);
					GoogleTracker.TransactionItem (traId, "[副武器]編號_"+subWeaponId + " " + Localization2.Localize (subWeaponId), "SKU", "副武器", mNowCheckSubWeapon.Price, 1, "Gold");
				}

				// 教學劇情
				if (TeachManager.Guideing && success && mNowCheckSubWeapon.Id == "40006" && subWeaponId == "40006") 
				{
					TeachManager.StepEndGoNext (TeachStepDataType.GUID_DATA_03);
				}
			} else {
				LobbyAlertUI.AddMessage (errMsg);
			}
		}

		private int SortByName(SubWeaponItemUI lhs, SubWeaponItemUI rhs)
		{
			return lhs.name.CompareTo(rhs.name);
		}

		/// <summary>
		/// True when the lengths match and each pair is equal, or when list1 has "" where list2 has
		/// "0". So ["a",""] vs ["a","0"] is true, but the reverse order is false.
		/// </summary>
		public bool SequenceEqual(List<string> list1, List<string> list2)
		{
			bool equal = list1.Count == list2.Count;
			
			if (equal) 
			{
				for (int i = 0; i < list1.Count; i++) 
				{
					equal = equal && ((list1[i] == list2[i]) || ((list1[i] == string.Empty) && (list2[i] == "0")));
				}
			}
			
			return equal;
		}
		
		public void ShowInfo(ClientSubWeapon subWeapon)
		{
			if(subWeapon == null)
			{
				return;
			}
			
			mNowCheckSubWeapon = subWeapon;
			mNowSubWeapon = mAllItems.Find(ui => ui.Id == mNowCheckSubWeapon.Id);

			// All four action buttons are hidden first, and the switch below re-enables the one
			// matching the item's state.
			Utility.SetActive (m_UnEquipSubWeaponButton, false);
			Utility.SetActive (m_EquipSubWeaponButton, false);
			Utility.SetActive (m_BuySubWeaponButton, false);
			Utility.SetActive (m_LockSubWeaponButton, false);
			
			uGUITools.UGuiLoadingIcon(m_InfoTexture, subWeapon.Id, new Vector2 (195f, 195f));
			m_InfoName.text = Localization2.Localize(subWeapon.Id);
			for (int i = 0; i < m_InfoStars.Length; i++) 
			{
				// With Level 3 and five star images, the first three stars are white and the rest
				// gray.
				m_InfoStars [i].color = i < subWeapon.Level ? Color.white : Color.gray;
			}
			// Custom format with a literal "/ " prefix: 12.5 shows "/ 12.5", and 3 shows "/ 3".
			m_InfoDamage.text = subWeapon.Power.ToString("/ 0.##");
			m_InfoReload.text = subWeapon.Reload.ToString ("/ 0.##s");
			m_InfoAmount.text = subWeapon.Amount.ToString("/ 0.##");
			m_InfoDescription.text =  Localization2.Localize(subWeapon.Id+"1");

			// Requires mNowSubWeapon to exist in mAllItems; the coin icons change only in the
			// CanBuy state.
			switch(mNowSubWeapon.State) 
			{
				case SubWeaponItemUI.SubweaponState.NoEquip: 
				Utility.SetActive(m_EquipSubWeaponButton, true);
				break;
				
				case SubWeaponItemUI.SubweaponState.Equip: 
				Utility.SetActive(m_UnEquipSubWeaponButton, true);
				break;
				case SubWeaponItemUI.SubweaponState.CanBuy: 
				Utility.SetActive(m_BuySubWeaponButton, true);
				switch(subWeapon.MoneyType) 
				{
					case emMoneyType.Gold: 
					Utility.SetActive(m_GoldCoin, true);
					Utility.SetActive(m_TCoin, false);
					m_GoldCoinText.text = subWeapon.Price.ToString();
					break;
					case emMoneyType.TankCoin:
					Utility.SetActive(m_TCoin, true);
					Utility.SetActive(m_GoldCoin, false);
					m_TCoinText.text = subWeapon.Price.ToString();
					break;
				}
				break;
				case SubWeaponItemUI.SubweaponState.NotBuy:
				Utility.SetActive(m_LockSubWeaponButton, true);
				m_LockSubWeaponButton.GetComponentInChildren<Text>().text = 
					string.Format(Localization2.Localize("btn004"),subWeapon.UnlockVariable);
				break;
				case SubWeaponItemUI.SubweaponState.NotSale:
				Utility.SetActive(m_LockSubWeaponButton, true);
				m_LockSubWeaponButton.GetComponentInChildren<Text>().text = Localization2.Localize(subWeapon.Id+"i2");
				break;
			}

			// Refreshes views by index against mList, so mList must be at least as long as
			// mAllItems.
			for (int i = 0; i < mAllItems.Count; i++) 
			{
				mAllItems[i].Refresh(mList[i], mNowCheckSubWeapon.Id, mRecentGun);
			}

			//教學劇情
			if (subWeapon.Id == "40001") {
				TeachManager.StepEndGoNext (TeachStepDataType.GUID_DATA_02);
			} else if (subWeapon.Id == "40006") {
				TeachManager.StepEndGoNext (TeachStepDataType.GUID_DATA_05);
			}

		}
		
		/// <summary>
		/// Changes nothing; returns true only when the weapon has an item view and is owned.
		/// </summary>
		public bool Add(ClientSubWeapon addSubWeapon)
		{
			SubWeaponItemUI subWeaponItem = mAllItems.Find(sb => sb.Id == addSubWeapon.Id);

			if(subWeaponItem != null && addSubWeapon.Owned)
			{
				return true;
			}

			return false;
		}

		private void UpdateCount()
		{
			// Counts only non-empty ids.
			m_SubWeaponCount.text = string.Format(Localization2.Localize("wpn003"),mRecentGun.FindAll(delegate(string i) { return (!string.IsNullOrEmpty(i)); }).Count );
		}

		/// <summary>
		/// Repeats the reorder from GenerateButtons. With [C,A,B] and C unequipped, equipped [A]
		/// gives [A,C,B], then every view is refreshed.
		/// </summary>
		private void UpadateUIDisplay ()
		{
			//===========================
			//move to recent
			for (int i = 0; i < mRecentGun.Count; i++) 
			{
				ClientSubWeapon item = mList.Find(sw=> 
					{
						return sw.Id == mRecentGun[i];
					}
				);
				if (item != null)
				{
					mList.Remove(item);
					mList.Insert(i, item);
				}
			}
			//===========================
			for (int i = 0; i < mAllItems.Count; i++) 
			{
				mAllItems[i].Refresh(mList[i], mNowCheckSubWeapon.Id, mRecentGun);
			}
		}
	}
}
