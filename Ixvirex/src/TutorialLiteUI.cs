/*
 * Runs a short tutorial. Once the player's tank is spawned and tank input is ready, it pins the
 * tutorial's joystick and fire hints over the real controls, shows an instruction panel, and waits
 * in Mission1 until the tank has destroyed something. Mission1 then opens a profile-creation
 * prefab and reports progress to the server and the funnel log. Button lambdas wired in Start
 * switch the instruction, quit and end panels. LateUpdate points an on-screen marker or a side
 * arrow at the enemy while mShowIndicator is set. Leaving the scene depends on session-status,
 * auto-join and solo-battle events from Client, which OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections;

public class TutorialLiteUI : MonoBehaviour {
	public GameObject InstructionBtn;
	public GameObject InstructionCloseBtn;
	public GameObject Instruction;
	public GameObject Background;
	public GameObject Collider;

	public GameObject Go1_Welcome;
	public GameObject Go1_NextBtn;
	public GameObject Go2_Destroy;
	public GameObject Go3_MissionComplete;
	/// <summary>
	/// Stays null until Mission1 adds the profile prefab. CloseBackground treats any non-null value
	/// as the profile being open.
	/// </summary>
	private dfControl Go4_Profile;
	public GameObject Go5_End;
	public GameObject Go5_KeepTrainingBtn;
	public GameObject Go5_GoLobbyBtn;

	public GameObject QuitBtn;
	public GameObject QuitDialog;
	public GameObject QuitYes;
	public GameObject QuitNo;

	public GameObject CamDirection;
	public GameObject Target;

	public UIAnchor JoystickAnchor;
	public UIAnchor FireAnchor;

	private FrontSight frontSight;

	/// <summary>
	/// Turns on the enemy marker and arrow in LateUpdate. It is set when the instruction is first
	/// shown, cleared when naming starts, and set again by Keep Training.
	/// </summary>
	private bool mShowIndicator;
	private bool mSessionReady;
	/// <summary>
	/// Set when Go To Lobby is pressed before any session status has arrived, so the move is
	/// carried out later by Socket_SessionStatusHandler.
	/// </summary>
	private bool mGoLobbyWhenSessionReady;
	private bool mGoLobbyAfterNaming = true;

	private void Awake() {
		Go1_Welcome.SetActive(false);
	}

	private IEnumerator Start() {
		Ixvirex.Networking.NetworkManager.Instance.WriteSocket("User_status_time [\"New_start\"]");
		Funnel.Log(Funnel.Node.tutorial2_start);

		UIEventListener.Get(InstructionCloseBtn).onClick += CloseBackground;
        // The full-screen collider closes the instruction only on press, but it switches itself
        // off on press or release, so the first touch dismisses the overlay. It is ignored while
        // the quit dialog is open.
        UIEventListener.Get(Collider).onPress += (go, press) => {
            if (QuitDialog.activeInHierarchy) return;

            if(press) ShowInstruction(false);
            Collider.SetActive(false);
        };
		UIEventListener.Get(InstructionBtn).onClick += (go)=>{
			ShowInstruction(true);
		};

		UIEventListener.Get(Go5_KeepTrainingBtn).onClick += (go) => {
			Go5_End.SetActive(false);
			Background.SetActive(false);
			QuitBtn.SetActive(true);
			InstructionBtn.SetActive(true);
			TankInput.Instance.HUD.SetActive(true);
			frontSight.ShowUIAim = true;
			mShowIndicator = true;
		};
		
		UIEventListener.Get(Go5_GoLobbyBtn).onClick += (go) => {
			Go5_End.SetActive(false);
			Go5_KeepTrainingBtn.SetActive(false);
			Go5_GoLobbyBtn.SetActive(false);
			if (mSessionReady) {
				Application.LoadLevel("Lobby");
			} else {
				mGoLobbyWhenSessionReady = true;
			}
		};

		UIEventListener.Get(QuitBtn).onClick += (go) => {
			//顯示離開訊息視窗
			QuitDialog.SetActive(true);
			Background.SetActive(true);
			InstructionBtn.SetActive(false);
			TankInput.Instance.HUD.SetActive(false);
			frontSight.ShowUIAim = false;
			TankInput.Instance.EnabledFunction = TankInputFunction.None;
		};
		UIEventListener.Get(QuitYes).onClick += (go) => {
			//關閉訊息視窗
			QuitDialog.SetActive(false);
			Background.SetActive(false);
			// Any non-zero DestroyNum ends the wait loop in Mission1, so confirming quit lets the
			// tutorial move on to naming as if the mission were done.
			MainGame.RefTank.DestroyNum = 10000;
			if (mSessionReady) {
				QuitBtn.SetActive(false);
				Application.LoadLevel("Lobby");
			}
		};
		UIEventListener.Get(QuitNo).onClick += (go) => {
			//關閉訊息視窗
			QuitDialog.SetActive(false);
			Background.SetActive(false);
			InstructionBtn.SetActive(true);
			TankInput.Instance.HUD.SetActive(true);
			frontSight.ShowUIAim = true;
			TankInput.Instance.EnabledFunction = TankInputFunction.All;
		};

		Client.Instance.OnSessionStatus += Socket_SessionStatusHandler;
        Client.Instance.OnSoloBattle += SoloBattleHandler;
        Client.Instance.OnAutoJoin += AutoJoinHandler;

		//產生你的坦克
		StartCoroutine(CreateTank());
		//等待系統輸入功能關閉
		yield return StartCoroutine(DisableTankInput());
		//將搖桿與發射鈕鎖定到指定位置
		Camera dfCam = TankInput.Instance.FireIcon.GetCamera();
		Camera nCam = FireAnchor.transform.parent.parent.GetComponent<Camera>();
		FireAnchor.uiCamera = nCam;
		FireAnchor.side = UIAnchor.Side.Center;
		// With Side.Center, pixelOffset is the real control's distance from the screen centre. For
		// example, on a 1280×720 screen an anchor at (1100, 150) gives an offset of (460, -210).
		Vector2 screenVector = dfCam.WorldToScreenPoint(TankInput.Instance.FireIcon.transform.parent.Find("TUTORIAL_ANCHOR_FIRE").position);
		Vector2 offSet = new Vector2(screenVector.x - (Screen.width / 2f), screenVector.y - (Screen.height / 2f));
		FireAnchor.pixelOffset = offSet;

		JoystickAnchor.uiCamera = nCam;
		JoystickAnchor.side = UIAnchor.Side.Center;
		screenVector = dfCam.WorldToScreenPoint(TankInput.Instance.MoveBG.transform.parent.Find("TUTORIAL_ANCHOR_MOVE").position);
		offSet = new Vector2(screenVector.x - (Screen.width / 2f), screenVector.y - (Screen.height / 2f));
		JoystickAnchor.pixelOffset = offSet;
		//開始第一階段的練習
		StartCoroutine(Mission1());
		//顯示說明
		ShowInstruction(true);
		mShowIndicator = true;
		//降低視角，以顯示履帶與輪胎
		Vector3 v3 = TankCamera.Instance.transform.eulerAngles;
		// Only the pitch is replaced; yaw and roll keep the camera's current values.
		v3.x = 5f;
		TankCamera.Instance.transform.rotation = Quaternion.Euler(v3);
	}

	private void CloseBackground(GameObject go) {
		// Closing is ignored while the welcome, profile, end or quit panels are up. Once Mission1
		// has set Go4_Profile, this handler no longer acts.
		if (Go1_Welcome.activeSelf || Go4_Profile != null || Go5_End.activeSelf || QuitDialog.activeSelf) return;
		ShowInstruction(false);
		// The destroy prompt is shown only while the tank is missing or has no kill yet.
		if (MainGame.RefTank == null || MainGame.RefTank.DestroyNum == 0) {
			Go2_Destroy.SetActive(true);
            QuitBtn.SetActive( true );
		}
	}

	private void LateUpdate() {
		EnemyTankAI enemy = TutorialBase.Instance.EnemyTank;
		if (mShowIndicator && enemy != null && enemy.gameObject.activeSelf) {
			//所看到的方向，是否是敵軍
			Camera Cam = Camera.main;
			Vector3 cv = Cam.WorldToScreenPoint(enemy.transform.position);
			// The enemy counts as on screen only if its projection lies more than 10 px inside
			// every edge and in front of the camera (z > 0).
			if (cv.x > 10f && cv.x < Screen.width - 10 && cv.y > 10f && cv.y < Screen.height - 10 && cv.z > 0f) {
				//顯示木字型
				float f = UIRoot.list[0].pixelSizeAdjustment;
				// Converts screen pixels into UI-root units measured from the centre. With a width
				// of 1280, x = 960 becomes (960 − 640) × pixelSizeAdjustment.
				cv.x -= Screen.width/2f;
				cv.x *= f;
				cv.y -= Screen.height/2f;
				cv.y *= f;
				Target.transform.localPosition = cv;
				Target.SetActive(true);
				CamDirection.SetActive(false);
			} else {
				//顯示箭頭
				Target.SetActive(false);
				// The cross product's y is positive when the enemy lies to the camera's right and
				// negative when it lies to the left. Mathf.Sign maps this to +1 or −1 (zero gives
				// +1), so the arrow turns +90° or −90° about z.
				float s = Mathf.Sign(Vector3.Cross(Cam.transform.forward, enemy.transform.position - Cam.transform.position).y);
				Quaternion rot = Quaternion.Euler(Vector3.forward * 90f * s);
				CamDirection.transform.localRotation = rot;
				CamDirection.SetActive(true);
			}
		} else {
			CamDirection.SetActive(false);
			Target.SetActive(false);
		}
	}

	private void OnDestroy() {
		Client.Instance.OnSessionStatus -= Socket_SessionStatusHandler;
            Client.Instance.OnSoloBattle -= SoloBattleHandler;
            Client.Instance.OnAutoJoin -= AutoJoinHandler;
	}

	private IEnumerator CreateTank() {
		// Polls every frame, because the flow manager and its network behaviour may not exist yet
		// when the scene starts.
		while (GameFlowMgr.Instance == null || GameFlowMgr.Instance.NetworkFooBehaviour == null) {
			yield return null;
		}
		GameFlowMgr.Instance.NetworkFooBehaviour.SendRequestCreatePlayer(999993, 0);
	}

	private IEnumerator DisableTankInput() {
		while (TankInput.Instance == null) {
			yield return null;
		}

		// Keeps the returned FrontSight, which the button handlers and Mission1 use, so they
		// depend on this coroutine having finished.
		frontSight = TutorialBase.DisableTankInput();
		frontSight.ShowUIAim = true;
		TankInput.Instance.EnabledFunction = TankInputFunction.All;
		TankInput.Instance.HUD.SetActive(true);
		BattleInfoButton.Instance.gameObject.SetActive(false);
	}

	private IEnumerator Mission1() {
		// A null tank or zero kills keep the loop running. The first destroyed target, or the quit
		// confirmation, releases it.
		while (MainGame.RefTank == null || MainGame.RefTank.DestroyNum == 0) {
			yield return null;
		}
		ShowInstruction(false);
		TankInput.Instance.HUD.SetActive(false);
		InstructionBtn.SetActive(false);
        QuitBtn.SetActive( false );

		Go2_Destroy.SetActive(false);
		Go3_MissionComplete.SetActive(true);

		//等待過場動畫完成
		UITweener tween = Go3_MissionComplete.GetComponentInChildren<UITweener>();
		// Waits for the first UITweener found under the banner, plus two extra seconds, before
		// replacing the banner.
		yield return new WaitForSeconds(tween.duration + 2f);

		frontSight.ShowUIAim = false;
		Go3_MissionComplete.SetActive(false);
		Go4_Profile = TankInput.Instance.GetComponentInChildren<dfGUIManager>().AddPrefab(Resources.Load("Prefab/UI/dfCreateProfileUI") as GameObject);
		Go4_Profile.GetComponent<dfCreateProfileUI>().OnProfileCreated += ProfileCreatedHandler;
		Ixvirex.Networking.NetworkManager.Instance.WriteSocket("User_status_time [\"New_end\"]");
		Funnel.Log(Funnel.Node.tutorial2_naming_start);
		TankInput.Instance.EnabledFunction = TankInputFunction.None;
		mShowIndicator = false;
	}

	private void ShowInstruction( bool show ) {
        Collider.SetActive( show );
		Instruction.SetActive( show );
        InstructionBtn.SetActive(!show);
		QuitBtn.SetActive( !show );

	}

	private void ProfileCreatedHandler() {
		Funnel.Log(Funnel.Node.tutorial2_naming_success);

		if (!mGoLobbyAfterNaming) {
			Go5_End.SetActive(true);
		}
	}

	private void Socket_SessionStatusHandler(int r, string[] msg) {
		mSessionReady = true;

		// With mGoLobbyAfterNaming at its initial true, the first session status leaves the
		// tutorial. It hides tank input, destroys the tutorial base, disables this component so
		// LateUpdate stops, and asks the client to auto-join.
		if (mGoLobbyWhenSessionReady || mGoLobbyAfterNaming) {
			if (TankInput.Instance != null) TankInput.Instance.gameObject.SetActive(false);
			Destroy(TutorialBase.Instance.gameObject);
			this.enabled = false;
			Client.Instance.AutoJoinGame();
		}
	}

    /// <summary>
    /// Result 1 destroys this UI object, which also runs OnDestroy and unsubscribes the client
    /// events.
    /// </summary>
    private void SoloBattleHandler(int result, params string[] messages) {
        if (result == 1)
            Destroy(gameObject);
    }
    
    private void AutoJoinHandler(int result, params string[] messages) {
        // Results 1 and 2 keep the player in the scene and open MOTD_UI; any other result loads
        // the lobby.
        switch (result) {
            case 1://有輪候
			case 2://且已進入攻城戰
				MOTD_UI.OpenMOTD();
                break;
            default:
                Application.LoadLevel("Lobby");
                break;
        }
    }
}
