/*
 * Drives the beginner tutorial overlay, which is first resized to cover its parent. Right after
 * registration it shows the three hint panels for ten seconds, then reveals the tip button and
 * starts the first mission. Otherwise the tip button appears at once, with the hints and missions
 * hidden. Mission completions reported to OnMissionComplete move the chain from the first mission
 * to the second, then the third, then close it.
 */
using UnityEngine;
using System.Collections;

public class BeginnerInstruction : MonoBehaviour {

	private const string BTN_OPEN = "btn_tutorial";
	private const string BTN_CLOSE= "btn_tutorial2";
	
	static private BeginnerInstruction mInstance = null;
	static public BeginnerInstruction Instance { get { return mInstance; } }

	public dfButton QuestionBtn;
	public dfPanel MovePanel;
	public dfPanel FirePanel;
	public dfPanel CamPanel;

	[SerializeField]BeginnerMission m_BeginnerMission;
	public enum MissionType
	{
		None,
		MainAttack,
		SPAttack,
		ChangeSP,
	}

	void Awake()
	{
		mInstance = this;
		QuestionBtn.IsVisible = false;
	}
	void OnDestroy()
	{
		mInstance = null;
	}

	// Use this for initialization
	void Start () 
	{
		dfControl myControl = this.GetComponent<dfControl>();
		// The size is zeroed first and then set to the parent's size.
		myControl.Size = Vector3.zero;
		// BackPanel 전체를 덮도록 사이즈 조절.
		myControl.Size = this.transform.parent.GetComponent<dfControl>().Size;

		// Only a session that has just completed registration gets the timed hints and missions.
		if (Client.Instance.SessionStatusCode == Client.EnterStatus.ResisterComplete)
		{
			StartCoroutine(CoTimer());
		}
		else
		{
			// 팁 버튼을 표시.
			QuestionBtn.IsVisible = true;
			// 힌트창은 꺼진 상태.
			ShowHint(false);

			m_BeginnerMission.SetMissionVisible(false);
		}

		QuestionBtn.Click += (c, args) =>
		{
			// The sprite is BTN_OPEN only while the hints are hidden, so the same click both shows
			// and hides them.
			bool show = QuestionBtn.BackgroundSprite == BTN_OPEN;
			ShowHint(show);
		};

	}

	// Update is called once per frame
	void Update () {
	
	}

	#region Static Method

	// 튜토리얼 패널을 실행
	static public void Open()
	{
		// 1. 프리팹 준비
		const string prefabPath = "Prefab/UI/dfBeginnerInstruction";
		//2. 프리팹 생성.
		MonoSingleton<TankUIMgr>.Instance.CompletePanel.AddPrefab(Resources.Load<GameObject>(prefabPath)).SendToBack();
	}

	#endregion

	#region Method
	// 슬롯들을 배치해 준다.
	void SetPosition( dfPanel panel, dfControl target)
	{
		// Centres the panel horizontally on target and offsets it by minus its own height. For
		// example, a target 200 wide and a panel 80×30 give (60, -30).
		panel.RelativePosition = new Vector3( target.Size.x/2 - panel.Size.x/2, - panel.Size.y, 0f);
	}
	
	void ShowHint( bool p)
	{
		MovePanel.IsVisible = p;
		FirePanel.IsVisible = p;
		CamPanel.IsVisible = p;
		// The sprite records the hint state that the tip button's click handler reads.
		QuestionBtn.BackgroundSprite = p ? BTN_CLOSE : BTN_OPEN;
	}

	IEnumerator CoTimer()
	{
		ShowHint( true);
		yield return new WaitForSeconds( 10f);
		ShowHint( false);
		QuestionBtn.IsVisible = true;

		OpenMissionPanel();
	}

	void OpenMissionPanel()
	{
		// 처음의 미션.
		m_BeginnerMission.ShowMission1();
	}
	/// <summary>
	/// None and any unlisted value fall through without changing the mission panel.
	/// </summary>
	public void OnMissionComplete(MissionType type)
	{
		switch (type)
		{
	      case MissionType.MainAttack:
			m_BeginnerMission.ShowMission2();
			break;
		case MissionType.SPAttack:
			m_BeginnerMission.ShowMission3();
			break;
		case MissionType.ChangeSP:
			m_BeginnerMission.CloseMissionPanel();
			break;
		}
	}
	#endregion
}
