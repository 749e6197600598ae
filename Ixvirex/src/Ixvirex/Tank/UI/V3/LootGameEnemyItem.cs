/*
 * One row of the enemy list. The virtual scroll view passes each backing item to
 * OnScrollPanelItemVirtualize, and Refresh binds it to names, score and tank icons. Selecting a
 * row shows the highlight and confirm button on that row only, across every visible cell of the
 * parent LootGameChooseEnemy. The info button asks the server for the enemy's details. Confirm
 * stores the enemy's MUID on Client and opens the friend chooser in attack mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameEnemyItem : MonoBehaviour, IUGUIVirtualScrollingTile
	{
		public Button SelectBtn;
		public Image SelectedImage;

		public Text Name;
		public Text BattlePoint;

		public Button InfoBtn;
		public RawImage Tank;
		public Text TankName;
		public RawImage SupportTank;
		public Text SupportTankName;
		public Button ConfirmBtn;

		/// <summary>
		/// Ids of the icons already shown, so a recycled row given the same tank skips reloading;
		/// they are set in the load callback, only once loading finishes.
		/// </summary>
		private string mLoadedTankImgId;
		private string mLoadedSupportTankId;
		private Vector2 TANK_SIZE;

		public LootGameEnemy Enemy { get; private set; }

		#region IUGUIVirtualScrollingTile implementation

		public int VirtualScrollItemIndex { get; set; }

		#endregion

		void Awake()
		{
			// Size of the Tank image's rect, captured once and used for both tank and support-tank
			// icons.
			TANK_SIZE = (Tank.transform as RectTransform).sizeDelta;
		}

		void Start()
		{
			SelectBtn.onClick.AddListener(() => { SelectBtn_Click(); });
			InfoBtn.onClick.AddListener(() =>
			{
				if (Enemy == null)
				{
					DebugHelper.LogError("LootGameEnemyItem.Enemy is null (InfoBtn.Click)");
					return;
				}

				SoundMgr.ClickSound();
				Socket.WriteSocket(string.Format("loot_player_detail [\"{0}\"]", Enemy.MUID));
			});
			ConfirmBtn.onClick.AddListener(() =>
			{
				if (Enemy == null)
				{
					DebugHelper.LogError("LootGameEnemyItem.Enemy is null (ConfirmBtn.Click)");
					return;
				}

				SoundMgr.ClickSound();
				Client.SetLootGameEnemy(Enemy.MUID);
				LootGameChooseFriend.Initial(Lobby.Instance.UITop, true);			
			});
		}

		public void SelectBtn_Click(bool playSFX = true)
		{
			if (playSFX) SoundMgr.ClickSound();
			// Requires this row to sit under a LootGameChooseEnemy; each cell's buttons are
			// toggled by reference equality with this row.
			var scrollPanel = GetComponentInParent<LootGameChooseEnemy>();
			foreach (var cell in scrollPanel.ScrollRect.Cells)
			{
				var item = cell.GetComponent<LootGameEnemyItem>();

				Utility.SetActive(item.ConfirmBtn, object.ReferenceEquals(item, this));
				Utility.SetActive(item.SelectedImage, object.ReferenceEquals(item, this));
			}
		}

		public void Refresh(LootGameEnemy enemy)
		{
			Enemy = enemy;

			// Rows are reused for different enemies, so selection state is cleared on every bind;
			// the panel's Refresh then reselects the first row.
			Utility.SetActive(ConfirmBtn, false);
			Utility.SetActive(SelectedImage, false);

			Name.text = enemy.NameWithTag;
			BattlePoint.text = enemy.Score.ToString();

			if (mLoadedTankImgId != enemy.Tank)
				uGUITools.UGuiLoadingIcon(Tank, enemy.Tank, TANK_SIZE, (id, rectTrans, img) => { mLoadedTankImgId = id; });
			TankName.text = Localization2.GetLang(enemy.Tank);

			// A null, empty or "0" support tank hides the support icon.
			if (string.IsNullOrEmpty(enemy.SupportTank) || enemy.SupportTank == "0")
				Utility.SetActive(SupportTank, false);
			else
			{
				Utility.SetActive(SupportTank, true);
				if (mLoadedSupportTankId != enemy.SupportTank)
					uGUITools.UGuiLoadingIcon(SupportTank, enemy.SupportTank, TANK_SIZE, (id, rectTrans, img) => { mLoadedSupportTankId = id; });
			}
			// The name text is set even when the support icon is hidden.
			SupportTankName.text = Localization2.GetLang(enemy.SupportTank);
		}

		public void OnScrollPanelItemVirtualize(object backingListItem)
		{
			Refresh(backingListItem as LootGameEnemy);
		}
	}
}
