/*
 * Shows either a finished loot game's result or a rank summary in a panel built fresh from a
 * prefab on every call, opened without a push. Both entry points share CreateInstance, which loads
 * the rank, range, percent and score visuals through LootGame.LoadData. Initial records the game
 * id in AccountPrefs, and ShouldShowReport compares against it so each finished game's report
 * shows until that id is stored. Closing destroys the object, so nothing carries over between
 * opens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameFinishReport : MonoBehaviour, IPopPanel
	{
		private enum ReportType
		{
			Result,
			Rank
		}

		public Text BattleFinish;
		public Text YourScore;
		public Text GameTime;
		public Text Rank;
		public Image RankImage;
		public Image RangeImage;
		public Image PercentImage;
		public Text Score;
		public RectTransform ScoreZone;

		public static void Initial(LootGameData data, RectTransform parent = null)
		{
			var panel = CreateInstance(data.Rank, data.Range, data.Percent, data.Score, parent);
			panel.BattleFinish.text = Localization2.GetLang("loot037");
			// hh is a 12-hour clock and the format has no AM/PM marker.
			panel.GameTime.text = string.Format("{0:MM}/{0:dd} {0:hh}:{0:mm} - {1:MM}/{1:dd} {1:hh}:{1:mm}", data.StartTime, data.EndTime);
			panel.YourScore.text = Localization2.GetLang("loot038");

			//  LootGameFinishReport用來判斷是否有結算戰報，有任何的更動要相對應
			AccountPrefs.SetString("LOOT_GAME_FINISH_GAME_ID", data.GameID);
		}


		/// <summary>
		/// GameTime is blank unless getTime is given, and the score zone is hidden in this mode.
		/// </summary>
		public static void RankInitial(int rank, string range, int percent, int score, string getTime = "")
		{
			var panel = CreateInstance(rank, range, percent, score);
			panel.GameTime.text = getTime;
			panel.BattleFinish.text = Localization2.GetLang("loot102");
			panel.YourScore.text = Localization2.GetLang("loot103");

			Utility.SetActive(panel.ScoreZone, false);
		}

		private static LootGameFinishReport CreateInstance(int rank, string range, int percent, int score, RectTransform parent = null)
		{
			if (parent == null) parent = Lobby.Instance.UITop;
			var prefab = uGUITools.AddPrefab(parent, Resources.Load<GameObject>("Prefab/Lobby3/LootGame/LootGameFinishReport"));
			var panel = prefab.GetComponent<LootGameFinishReport>();
			UIPanelManager.Open(panel, false);

			LootGame.LoadData(rank, range, percent, score, panel.Rank, panel.RankImage, panel.RangeImage, panel.PercentImage, panel.Score);
			return panel;
		}

		public static bool ShouldShowReport(LootGameData data)
		{
			var finishGameID = AccountPrefs.GetString("LOOT_GAME_FINISH_GAME_ID", string.Empty);
			// Returns true until Initial has stored this game's id.
			return (finishGameID != data.GameID);
		}

		public UIEnum.UI UID { get { return UIEnum.UI.LOOT_GAME_UI_FINISH_REPORT; } }
		/// <summary>
		/// Nothing to do here: the panel is already visible once AddPrefab creates it.
		/// </summary>
		public void OpenPopUI(bool isPush, params object[] args)
		{

		}

		public void ClosePopUI()
		{
			// Destroyed rather than hidden, so each report builds a new panel.
			Destroy(gameObject);
		}
	}
}
