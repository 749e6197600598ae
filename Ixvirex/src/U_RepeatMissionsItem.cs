/*
 * Shows one repeat-mission row: the mission name looked up by id, and its point bonus prefixed
 * with "+", e.g. point 5 shows as "+5".
 */
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class U_RepeatMissionsItem : MonoBehaviour
{
    [SerializeField]
    private Text m_MissionID;
	[SerializeField]
	private Text m_Point;
	/// <summary>
	/// 每日重複任務
	/// </summary>
	/// <param name="id">任務之ID</param>
	/// <param name="point">Percent 加分</param>
	public void Refresh(string id ,string point)
	{
		m_MissionID.text = Localization2.GetLang(id);
		m_Point.text = "+" + point;
	}


}
