/*
 * Shows one player's name, colour and score in the result table. RefreshName looks up that
 * player's tank by name to store its PlayerInfo2 and to highlight the player's own row. The view
 * button opens the personal info panel for the stored player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class U_Result_DetailTeamName : MonoBehaviour
{
	[SerializeField]
	private Text m_TeamName;
	[SerializeField]
	private Text m_Score;
	[SerializeField]
	private Image m_HighLight;
	[SerializeField]
	private Button m_ViewDetailBtn;
	private PlayerInfo2 mPlayerInfo;

	void Awake ()
	{
		m_ViewDetailBtn.onClick.AddListener (OnViewDetailClcik);
	}

	public void RefreshName (string name, int score, Color color)
	{
		m_TeamName.text = name;
		m_TeamName.color = color;
		m_Score.text = score.ToString ();
		// When the name matches no tank, the row keeps no player info and no highlight.
		mPlayerInfo = null;
		m_HighLight.enabled = false;
		if (GameFlowMgr.Instance != null) {
			// The first tank whose PlayerName equals the shown name wins. Two tanks with the same
			// name would both resolve to the first one.
			foreach (Tank item in GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks()) {
				if (item.PlayerName == name) {
					mPlayerInfo = item.PlayerInfo;
					m_HighLight.enabled = MainGame.IsOwnTank (item);
					break;
				}
			}
		}
	}

	void OnViewDetailClcik ()
	{
		SoundMgr.ClickSound ();
		if (mPlayerInfo != null) {
			UGUISingleton<U_Result_PersonalInfoUI>.Instance.Refresh (mPlayerInfo);
		} else {
			Debug.LogError ("PlayerInfo Is Null");
		}
	}
}
