/*
 * A singleton post-match result screen built from a prefab: it is created hidden, then opened to
 * show both team scores, a localized verdict and a new battle info table filled with the in-game
 * player data. The continue button and OpenNGUIUI both destroy it and reactivate TemporaryNGUI;
 * OpenNGUIUI also places the NGUI result prefab under that camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class DFResultCompleteUI : MonoSingleton<DFResultCompleteUI>
{
	public dfButton ContinueBtn;
	public dfSprite BG;
	public dfPanel NewResultPanel;
	
	public dfLabel MTeamScore;
	public dfLabel ETeamScore;
	public dfLabel JudgmentLabel;
	
	[SerializeField]
	private GameObject m_BattleInfoPrefab;

	public static void CreateDFResultCompleteUI()
	{
		// Instantiates the prefab only when no instance exists; Awake then hides it until
		// OpenDFResultCompleteUI runs.
		if (MonoSingleton<DFResultCompleteUI>.Instance == null)
		{
			Instantiate(Resources.Load("Prefab/DFResult_complete"));
		}
	}

	protected override void Awake()
	{
		base.Awake();
		transform.position = Vector3.zero;
		gameObject.SetActive(false);
	}

	public void ContinueBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Destroy(MonoSingleton<DFResultCompleteUI>.Instance.gameObject);

		MonoSingleton<TemporaryNGUI>.Instance.gameObject.SetActive(true);
	}
	
	public void OpenDFResultCompleteUI()
	{
		gameObject.SetActive(true);
		
		int MScore = 0;
		int EScore = 0;
		
		// A team missing from TeamScore keeps a score of 0. Each team other than the player's
		// overwrites EScore, so with several other teams only the last one enumerated is compared.
		foreach(KeyValuePair<int, int> pair in Client.Instance.TeamGameStat.TeamScore)
		{
			if (pair.Key == MainGame.TeamID)
			{
				MScore = pair.Value;
				MTeamScore.Text = MScore.ToString();
			}
			else
			{
				EScore = pair.Value;
				ETeamScore.Text = EScore.ToString();
			}
		}
		
		// Picks one of three localized strings for a higher, lower or equal own score.
		if(MScore > EScore)
		{
			JudgmentLabel.Text = dfGuiTools.GetLang("dlg03161");
		}
		else if(MScore < EScore)
		{
			JudgmentLabel.Text = dfGuiTools.GetLang("dlg03162");
		}
		else
		{
			JudgmentLabel.Text = dfGuiTools.GetLang("dlg03163");
		}
		
		GetBattleInfo();
	}
	
	private void GetBattleInfo()
	{
		// The data list is taken before the in-game battle info is closed so it can be passed to
		// the new table; it stays null when no BattleInfo exists.
		List<BattleInfo.PlayerData> dataList = null;
		if (MonoSingleton<BattleInfo>.Instance != null)
		{
			dataList = MonoSingleton<BattleInfo>.Instance.DataList;
		}
		
		if (MonoSingleton<BattleInfoInGame>.Instance != null)
		{
			MonoSingleton<BattleInfoInGame>.Instance.CloseAndRemoveBattleInfo();
		}
		
		CreateBattleInfo(dataList);
	}
	
	private void CreateBattleInfo(List<BattleInfo.PlayerData> dataList)
	{		
		// Adds the battle info prefab to NewResultPanel at its origin and fills it with the
		// carried-over data.
		var control = NewResultPanel.AddPrefab(m_BattleInfoPrefab);
		control.SetRelativePosition(Vector3.zero);
		
		var battleInfo = control.GetComponent<BattleInfo>();
		battleInfo.ReceiveData(dataList);
		if (battleInfo != null)
		{
			battleInfo.UpdateNow();
		}
	}

	public void OpenNGUIUI()
	{
		Destroy(MonoSingleton<DFResultCompleteUI>.Instance.gameObject);
		// This local gameObject hides the component's own property. It holds the new NGUI result
		// instance, which is parented under the NGUI camera with its position and scale reset.
		var gameObject = Instantiate(Resources.Load("Prefab/Lobby/Result/Result_complete")) as GameObject;
		var trans = gameObject.transform;
		trans.parent = MonoSingleton<TemporaryNGUI>.Instance.NGUICamera.transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;

		MonoSingleton<TemporaryNGUI>.Instance.gameObject.SetActive(true);
	}
}
