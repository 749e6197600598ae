/*
 * Lets the player browse paints and decals for one tank, preview them on the tank, and drive the
 * buy/apply panels. The public Open records the tank and "clicks" the Paint or Decals tab. The tab
 * handler picks the matching full list built in Awake and either asks the server for ownership
 * info or builds the scroll buttons straight away. The server reply arrives through
 * Instance_OnGetDecorationOwnInfo, which updates the list and then builds the buttons. Building
 * the buttons selects one, and SelectedFunction then updates the preview, the offer text, the
 * expiry text and the two helper panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Networking;
using System;

namespace Ixvirex.Tank.UI.V3
{
	/// <summary>
	/// Singleton panel whose Instance is set in Awake and cleared in OnDestroy; scroll buttons are
	/// created through ScrollItemManager.SetButtons with FillFunction and SelectedFunction as
	/// callbacks.
	/// </summary>
	public class DecalPaint : ScrollItemManager<DecorationScrollButton>, IPopPanel
	{
		private const string PREFAB = "Prefab/Lobby3/DecalPaint";
		public static DecalPaint Instance;
		public UGUISpriteScriptable Atlas;
		public DecalPaintManager DecalPaintManager;
		public DecorationAssignButton DecorationAssignButton;
		public Button PaintBtn;
		public Button DecalBtn;
		public Text Offer;
		public CountdownText ExpireCountdown;

		/// <summary>
		/// Null until the public Open runs; the tab handlers refuse to work without it.
		/// </summary>
		ClientTankInfo mTankInfo;
		DecorationType mType;
		/// <summary>
		/// The id of the decoration currently selected in the list. It starts as the tank's
		/// equipped id and is replaced on every selection.
		/// </summary>
		StoreItemScrollButton mSelected;
		string mId;

		Decoration mDecoration;
		List<Decoration> mList;
		/// <summary>
		/// Per type, true means the next Open must fetch ownership info from the server before
		/// drawing buttons. It is cleared only by a successful reply for that type and set again by
		/// ResetSocketUpdateFlag.
		/// </summary>
		Dictionary<DecorationType, bool> mNeedRefresh;

		/// <summary>
		/// Instance is expected to be set by the Awake of the prefab added here, so the calls below
		/// need that prefab to run Awake when it is added.
		/// </summary>
		public static void Initial(RectTransform parent, ClientTankInfo tankInfo, DecorationType decorationType)
		{
			if (Instance == null)
			{
				uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
			}
			BattlePrepare.Instance.HasChildWindow = true;
			Instance.gameObject.SetActive(true);
			(Instance.transform as RectTransform).SetAsLastSibling();
			Instance.Open(tankInfo, decorationType);
		}

		public List<Decoration> AllDecals { get; private set; }

		public List<Decoration> AllPaints { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			Instance = this;

			// Both types start as needing a refresh, so the first visit to each tab always queries
			// the server.
			mNeedRefresh = new Dictionary<DecorationType, bool>();
			mNeedRefresh.Add(DecorationType.Decals, true);
			mNeedRefresh.Add(DecorationType.Paint, true);
			AllDecals = new List<Decoration>();
			AllPaints = new List<Decoration>();
			// Each list gets its empty default entry at index 0 before the data-table entries;
			// Open writes the default onto that first slot.
			GetDecorationFromDataTable(AllDecals, DecorationType.Decals);
			GetDecorationFromDataTable(AllPaints, DecorationType.Paint);

			Client.Instance.OnGetDecorationOwnInfo += Instance_OnGetDecorationOwnInfo;
			Client.Instance.PreOpenLockDecoration += Instance_PreOpenLockDecoration;
			Client.Instance.OnOpenLockDecoration += Instance_OnOpenLockDecoration;
			Client.Instance.OnSetDecoration += Instance_OnSetDecoration;
		}

		void Start()
		{
			PaintBtn.onClick.AddListener(() => { PaintBtn_Click(); });
			DecalBtn.onClick.AddListener(() => { DecalBtn_Click(); });
		}

		new void OnDestroy()
		{
			Instance = null;
			Client.Instance.OnGetDecorationOwnInfo -= Instance_OnGetDecorationOwnInfo;
			Client.Instance.PreOpenLockDecoration -= Instance_PreOpenLockDecoration;
			Client.Instance.OnOpenLockDecoration -= Instance_OnOpenLockDecoration;
			Client.Instance.OnSetDecoration -= Instance_OnSetDecoration;
		}

		void PaintBtn_Click(bool playSFX = true)
		{
			if (mTankInfo == null)
			{
				Debug.LogError("mTankInfo == null");
				return;
			}
			if (playSFX)
			{
				SoundMgr.ClickSound();
			}

			PaintBtn.image.CrossFadeAlpha(1, 0.1f, true);
			PaintBtn.image.sprite = Atlas.GetSpritePNG("btn_rectangle_selected");
			DecalBtn.image.CrossFadeAlpha(0.6f, 0.1f, true);
			DecalBtn.image.sprite = Atlas.GetSpritePNG("btn_rectangle");

			// mType still holds the tab being left here, so this undoes that tab's preview on the
			// tank before switching; clicking the already active tab does not revert.
			if (mType == DecorationType.Decals)
			{
				RevertDecoration();
			}

			Open(AllPaints, DecorationType.Paint, false);
		}

		void DecalBtn_Click(bool playSFX = true)
		{
			if (mTankInfo == null)
			{
				Debug.LogError("mTankInfo == null");
				return;
			}
			if (playSFX)
			{
				SoundMgr.ClickSound();
			}

			DecalBtn.image.CrossFadeAlpha(1, 0.1f, true);
			DecalBtn.image.sprite = Atlas.GetSpritePNG("btn_rectangle_selected");
			PaintBtn.image.CrossFadeAlpha(0.6f, 0.1f, true);
			PaintBtn.image.sprite = Atlas.GetSpritePNG("btn_rectangle");

			if (mType == DecorationType.Paint)
			{
				RevertDecoration();
			}

			Open(AllDecals, DecorationType.Decals, false);
		}

		void Instance_OnGetDecorationOwnInfo(bool success, string errMsg, int decorationType, Dictionary<string, object> own, object[] discounts)
		{
			if (success == true)
			{
				// A reply for the other type, for example one that arrives after the user switched
				// tabs, is dropped, and its refresh flag stays set.
				if (decorationType != (int)mType)
				{
					return;
				}
				mNeedRefresh[mType] = false;
				// mList points at AllPaints or AllDecals, so this updates the shared list in place
				// and later visits reuse it without a request.
				mList.UpdateFromSocket(own, discounts);

				// filter some items according to store data, but current using data should always be there
				mList.FilterByStore();

				GenerateButtons(mId);
			}
		}

		void Instance_PreOpenLockDecoration(int decorationType, string itemId)
		{
			// Marks the decoration as owned by setting its expire time before the unlock result is
			// handled; types other than Paint and Decals are ignored.
			switch ((DecorationType)decorationType)
			{
				case DecorationType.Decals:
					Decoration decal = AllDecals.Find((d) => { return (d.Id == itemId); });
					if (decal != null)
					{
						decal.SetOwnerExpireTime();
					}
					else
					{
						Debug.LogError("cant find " + (DecorationType)decorationType + ", itemId:" + itemId);
					}
					break;
				case DecorationType.Paint:
					Decoration paint = AllPaints.Find((d) => { return (d.Id == itemId); });
					if (paint != null)
					{
						paint.SetOwnerExpireTime();
					}
					else
					{
						Debug.LogError("cant find " + (DecorationType)decorationType + ", itemId:" + itemId);
					}
					break;
			}
		}

		void Instance_OnOpenLockDecoration(bool success, int decorationType, string itemId, string errMsg)
		{
			if (decorationType != (int)mType)
			{
				return;
			}
		}

		void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errorMsg)
		{
			if (decorationType != (int)mType)
			{
				return;
			}
			if (success == true)
			{
				// Moves the in-use marker so that only the button whose id equals the newly set
				// item shows it.
				Buttons.ForEach((DecorationScrollButton btn) =>
				{
					Utility.SetActive(btn.IsUseIcon, (btn.Id == itemId) ? true : false);
				});
			}
		}

		public void Open(ClientTankInfo tankInfo, DecorationType decorationType = DecorationType.Paint)
		{
			// Registers the panel with the panel manager without closing the panel beneath, which
			// ends up calling OpenPopUI.
			UIPanelManager.Open(this, closePrevious: false);

			mTankInfo = tankInfo;
			GameObject btn = null;
			switch (decorationType)
			{
				case DecorationType.Paint:
					btn = PaintBtn.gameObject;
					PaintBtn_Click(playSFX: false);
					break;
				case DecorationType.Decals:
					btn = DecalBtn.gameObject;
					DecalBtn_Click(playSFX: false);
					break;
			}
		}

		/// <summary>
		/// Requires mTankInfo. forceUpdate makes it ask the server even when the cached flag says
		/// the list is current.
		/// </summary>
		void Open(List<Decoration> list, DecorationType decorationType, bool forceUpdate = false)
		{
			if (mTankInfo == null)
			{
				return;
			}
			mList = list;

			mType = decorationType;
			mId = GetTankDecoration();

			if (mType == DecorationType.Paint)
			{
				// Paint's first slot is bound to the tank's own default paint; the decals first
				// slot gets an empty id.
				mList[0].SetAsDefault(mTankInfo.DefaultPaint);
			}
			else if (mType == DecorationType.Decals)
			{
				mList[0].SetAsDefault(string.Empty);
			}

			DecalPaintManager.SetType(decorationType);
			DecorationAssignButton.SetType(decorationType);

			if (mNeedRefresh[mType] == true || forceUpdate == true)
			{
				// The request carries the type's integer value in brackets. Buttons are not built
				// until the matching reply arrives.
				NetworkManager.Instance.WriteSocket("get_decoration_own_info [" + (int)decorationType + "]");
			}
			else
			{
				GenerateButtons(mId);
			}
		}

		string GetTankDecoration()
		{
			if (mType == DecorationType.Paint)
			{
				return mTankInfo.Paint;
			}
			else // DecorationType.Decals
			{
				return mTankInfo.Decals;
			}
		}

		void GenerateButtons(string itemId)
		{
			// With no equipped item, selection falls back to the list's first entry, which is the
			// default.
			if (string.IsNullOrEmpty(itemId) && mList.Count > 0)
			{
				itemId = mList[0].Id;
			}

			SetButtons(FillFunction, SelectedFunction, mList.Count);
			// Forces a layout pass before the selected button is clicked, because its handler
			// centers the scroll view on that button's RectTransform.
			Canvas.ForceUpdateCanvases();
			mSelected = Buttons.Find((DecorationScrollButton b) => { return (b.Id == itemId); });
			if (mSelected != null)
			{
				mSelected.Button_Click(playSFX: false);
			}
		}

		/// <summary>
		/// Called once per visible slot with an index into mList; slots can be rebound to other
		/// decorations, which LoadIconTexture accounts for.
		/// </summary>
		void FillFunction(StoreItemScrollButton btn, int index)
		{
			Decoration decoration = mList[index];
			btn.Id = decoration.Id;
			btn.MainLabel.text = dfGuiTools.GetLang(decoration.Id);
			if (DecalPaintManager.Type == DecorationType.Decals && string.IsNullOrEmpty(decoration.Id))
			{
				btn.MainLabel.text = dfGuiTools.GetLang(Decoration.GetDefaultTextureId(DecorationType.Decals));
			}
			string textureId = GetTextureIdFromDecorationId(decoration.Id);
			// A cached bundle is used immediately. Otherwise a coroutine shows a spinner and fills
			// the texture later.
			AssetBundle ab = AssetLibrary.GetAsset(textureId);
			if (ab == null)
			{
				StartCoroutine(LoadIconTexture(textureId, btn));
			}
			else
			{
				btn.MainTexture.texture = ab.mainAsset as Texture2D;
				(btn.MainTexture.transform as RectTransform).sizeDelta = btn.RootRectTrans.sizeDelta;
			}

			// Locked only when the item is not owned and the player's level does not unlock it, so
			// owned items are never shown as locked.
			if (decoration.Owned == false &&
				decoration.IsUnlock(Client.Instance.SessionInfo.Level, 1) == false)
			{
				btn.Status = StoreItemScrollButton.ButtonStatus.Lock;
			}
			else
			{
				btn.Status = StoreItemScrollButton.ButtonStatus.Normal;
			}
			Utility.SetActive(btn.LockIcon, btn.Status == StoreItemScrollButton.ButtonStatus.Lock);
			
			Utility.SetActive(btn.IsUseIcon, GetTankDecoration() == decoration.Id);
			Utility.SetActive(btn.RepairIcon, false);
			Utility.SetActive(btn.UpgradIcon, false);
			// A discount badge shows only for items that have discount info and are not yet owned.
			if (decoration.DiscountInfo == null || decoration.Owned == true)
			{
				Utility.SetActive(btn.DiscountSprite, false);
				Utility.SetActive(btn.DiscountLabel, false);
			}
			else
			{
				Utility.SetActive(btn.DiscountSprite, true);
				Utility.SetActive(btn.DiscountLabel, true);
				btn.DiscountLabel.text = decoration.DiscountInfo.DiscountOffText;
			}

			btn.Selected(false);
		}

		string GetTextureIdFromDecorationId(string decorationId)
		{
			// An empty id, or an id equal to the tank's default paint, maps to the type's default
			// texture, so several decorations can share one icon.
			string textureId = ((string.IsNullOrEmpty(decorationId) || decorationId == mTankInfo.DefaultPaint)
								? Decoration.GetDefaultTextureId(mType)
								: decorationId);
			return textureId;
		}

		void SelectedFunction(StoreItemScrollButton btn, bool isUserClick)
		{
			if (isUserClick)
			{
				UIPushNumber.Log(btn.Id);
				SoundMgr.ClickSound();
			}
			// A programmatic selection (isUserClick false, as from GenerateButtons) skips logging
			// and sound but still scrolls and previews.
			ScrollRect.MoveToCenter(btn.transform as RectTransform);

			mId = btn.Id;

			mDecoration = mList.Find((d) => { return (d.Id == btn.Id); });

			// If no list entry has the button's id, the earlier assignment to mId stays but
			// nothing else on the panel changes.
			if (mDecoration == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(mId))
			{
				Offer.text = string.Empty;
			}
			else
			{
				Offer.text = dfGuiTools.GetLang(mId + "i");
			}
			
			// Expiry text has three cases: permanent items show a fixed label, owned items count
			// down to ExpireTime, and unowned items show their day count followed by a localized
			// suffix.
			if (mDecoration.IsPermanent)
			{
				ExpireCountdown.Text = dfGuiTools.GetLang("inf050");
			}
			else if (mDecoration.Owned)
			{
				ExpireCountdown.Countdown(mDecoration.ExpireTime);
			}
			else
			{
				ExpireCountdown.Text = mDecoration.Day + dfGuiTools.GetLang("inf051");
			}

			TankInfoUI.Instance.SetDecoration(mType, mDecoration.Id, false); // 一定要用mDecoration.Id 而非btn.Id 因為btn.Id不一定為mDecoration.Id
			
			// Both side panels receive the same decoration; the assign button also learns whether
			// it is the one the tank currently uses.
			DecalPaintManager.Refresh(mDecoration);
			DecorationAssignButton.Refresh(mDecoration, GetTankDecoration() == mDecoration.Id);
		}

		void GetDecorationFromDataTable(List<Decoration> list, DecorationType decorationType)
		{
			// first item is default decal, hard-coded
			list.Add(Decoration.GetEmptyDecoration(decorationType));

			// Matching is by leading characters of the key: a type whose value is 5 turns into "5"
			// here and collects every key that starts with it.
			string decorationId = ((int)decorationType).ToString();

			// 遍历所有的Decal数据
			foreach (KeyValuePair<string, DecalElement> v in GameDataDownloader.DecalData)
			{
				// 判断是否为同种贴花
				if (v.Key.StartsWith(decorationId))
				{
					list.Add(new Decoration(v.Value, decorationType));
				}
			}
		}

		public void RevertDecoration()
		{
			// Restores the tank preview to the decoration actually saved on the tank info for the
			// current type.
			TankInfoUI.Instance.SetDecoration(mType, GetTankDecoration(), false);
		}

		public void ResetSocketUpdateFlag()
		{
			// The keys are copied first because assigning through the indexer while enumerating
			// Keys would invalidate the enumerator.
			foreach (DecorationType decorationType in new List<DecorationType>(mNeedRefresh.Keys))
			{
				mNeedRefresh[decorationType] = true;
			}
		}

		public bool OnBackClick()
		{
			Lobby2.Instance.BackBtn_Click(null, null);
			return true;
		}



		#region loading texture
		/// <summary>
		/// The button's size is captured before the spinner changes the image size, so it can be
		/// restored once loading finishes.
		/// </summary>
		IEnumerator LoadIconTexture(string textureId, StoreItemScrollButton btn)
		{
			var textureSprite = btn.MainTexture;
			Vector2 size = btn.RootRectTrans.sizeDelta;
			StartCoroutine(LoadingAnimation(textureSprite));

			AssetLoader.csBundleUnit unit = AssetLoader.Instance.LoadIcon(textureId);
			yield return StartCoroutine(unit.WaitForLoading());

			// The slot may have been rebound to another decoration while loading; in that case the
			// loaded texture is discarded.
			if (GetTextureIdFromDecorationId(btn.Id) != textureId)
			{
				Debug.LogWarning(string.Format("need: {0}, loaded : {1}", GetTextureIdFromDecorationId(btn.Id), textureId));
				yield break;
			}

			// Clears the spinner's rotation. A failed load shows a 32×32 error texture instead of
			// the icon.
			textureSprite.transform.localEulerAngles = Vector3.zero;
			if (unit.Target == null)
			{
				textureSprite.texture = Resources.Load<Texture2D>("Texture/loadingError");
				(textureSprite.transform as RectTransform).sizeDelta = Vector2.one * 32;
			}
			else
			{
				textureSprite.texture = unit.Target.mainAsset as Texture2D;
				(textureSprite.transform as RectTransform).sizeDelta = size;
			}
		}

		IEnumerator LoadingAnimation(RawImage textureSprite)
		{
			Texture icon = Resources.Load("Texture/icon_loading") as Texture;
			textureSprite.texture = icon;
			(textureSprite.transform as RectTransform).sizeDelta = new Vector2(icon.width, icon.height);

			// Spins at 60 degrees per second. It stops when the image is destroyed or its texture
			// is replaced by LoadIconTexture.
			while (textureSprite != null && textureSprite.texture == icon)
			{
				textureSprite.transform.Rotate(Vector3.forward, Time.deltaTime * 60);
				yield return 0;
			}
		}
		#endregion

		#region IPopPanel
		public UIEnum.UI UID
		{
			get { return UIEnum.UI.DECAL_PAINT; }
		}

		public void OpenPopUI(bool isPush, params object[] args)
		{
			gameObject.SetActive(true);

			// 貼圖界面打開時 關掉一些UI以增加顯示畫布空間
			BattlePrepare.Instance.Tweens.ForEach(t => t.Hide(false));
		}

		public void ClosePopUI()
		{
			BattlePrepare.Instance.HasChildWindow = false;
			gameObject.SetActive(false);
			// Drops any unapplied preview before the garage view reloads the most recent tank.
			RevertDecoration();

			// 貼圖界面關掉時 打開一些UI 並設回原狀
			BattlePrepare.Instance.Tweens.ForEach(t => t.Show(false));

			TankInfoUI.Instance.UpdateAndShowTank(Client.Instance.SessionInfo.RecentTankId, TankInfoUI.Mode.Garage);
		}
		#endregion
	}
}
