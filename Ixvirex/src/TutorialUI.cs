/*
 * Runs a 24-step tutorial driven by GoNext, which increments mStep and switches on its value.
 * Dialog steps show localized text and block input. Task steps hide the dialog, unlock the input
 * functions collected in mOpenedFunction, show a hint and arm a detector. Update watches the armed
 * detector (aim, distance moved, reaching the camp, kill count) and starts TaskComplete, which
 * plays the completion animation and calls GoNext again. LateUpdate places a target arrow over the
 * current objective. The later steps pick a tank, create a profile, take an invite code and load
 * the lobby, waiting for Client's session status if it has not yet arrived.
 */
using UnityEngine;
using System.Collections;

public class TutorialUI : MonoBehaviour {
	/// <summary>
	/// Scene path of the truck that the arrow points at during step 6.
	/// </summary>
	private const string TRUCK = "SceneRoot/Destroy/destroy_0";
	
	public GameObject DialogWindow;
	public UILabel Title;
	public UILabel Progress;
	public TypeWriterEffect ContentWriter;
	public GameObject NextBtn;
	public UILabel Next;

	public GameObject QuitBtn;
	public GameObject QuitDialog;
	public GameObject QuitYes;
	public GameObject QuitNo;

	public UIPanel TipsPanel;
	public UILabel Tips;
	public GameObject CompleteAnimation;

	public GameObject BlackScreen;

	public GameObject SelectTank;
	public UICheckbox MTCheckBox;
	public UICheckbox TDCheckBox;
	public GameObject ConfirmTank;

	public GameObject Go0_TargetArow;		//目標指示箭頭
	public GameObject Go1_PanCamera;		//介面上顯示拖曳畫面
	public GameObject Go2_PanCameraInGame;	//遊戲中的拖曳畫面
	public GameObject Go3_RotateTurret1;	//旋轉砲塔指示
	public GameObject Go4_RotateTurret2;	//瞄準指示
	public GameObject Go5_MoveTank;			//移動坦克指示
	public GameObject Go6_AttackIcon;		//攻擊鈕指示
	public GameObject Go7_AttackRightScreen;//攻擊鈕與屏幕點擊攻擊指示
	public GameObject Go8_AttackOnRelease;	//攻擊鈕與點擊攻擊與拖曳攻擊指示
	public GameObject Go9_Profile;
	public GameObject Go10_InviteCode;
	public GameObject InviteSkip, InviteSend;
	public UIInput InviteCode;
	public UILabel InviteErrorMsg;

	private CreateProfileUI mProfileUI;
	private GameObject mTruck;
	private Camp mCamp;

	/// <summary>
	/// Current step, 0 before the first GoNext. The localization keys for title, text, hint and
	/// progress are built from it.
	/// </summary>
	private int mStep;
	/// <summary>
	/// Input functions unlocked so far. ShowDialog disables all input and HideDialog restores this
	/// set, so each task step widens it before calling HideDialog.
	/// </summary>
	private TankInputFunction mOpenedFunction;
	private float dragAmount;
	private float maxDragAmount;
	private FrontSight frontSight;
	private bool started;
	private Vector3 p;
	/// <summary>
	/// Distance in world units that the tank must move away from p during step 9.
	/// </summary>
	private float mDistance = 6f;
	private bool detectAim;
	private bool detectMoving;
	/// <summary>
	/// Kill count that DestroyNum must reach, where 0 means no kill detector is armed. Because
	/// DestroyNum is cumulative, steps 14, 16 and 18 set 1, 2 and 3.
	/// </summary>
	private int detectTankDestroy;

	private bool mSessionReady;
	private bool mGoLobbyWhenSessionReady;
	/// <summary>
	/// Set when an invite is accepted before a session exists, so IsInvite is written once the
	/// session status arrives.
	/// </summary>
	private bool mMarkIsInvitedWhenSessionReady;

	private UITweener[] mTipsPanelTweens;
	private UITweener[] mCompleteTweens;

	/// <summary>
	/// Aim visibility saved when the quit dialog opens and restored by QuitNo.
	/// </summary>
	private bool mCurShowUIAim;

	private void Awake() {
		transform.position = new Vector3(-5f, 0f, 0f);
		// Stays hidden until OnActivate(true) is received.
		ConfirmTank.SetActive(false);
		Platform.logEvent("tutorial_start", false);
	}

	private IEnumerator Start() {
		Ixvirex.Networking.NetworkManager.Instance.WriteSocket("User_status_time [\"New_start\"]");
		mProfileUI = GetComponent<CreateProfileUI>();
		mProfileUI.OnProfileCreated += ProfileCreatedHandler;

		mTruck = GameObject.Find(TRUCK);

		mTipsPanelTweens = TipsPanel.GetComponents<UITweener>();
		mCompleteTweens = CompleteAnimation.GetComponents<UITweener>();

		//在場景載入的同時，該GUI也同時時做讀取Input，
		//但有時候他會比遊戲中的還要快，
		//造成要到遊戲中才會讀Input。
		while (TankInput.Instance == null) {
			yield return null;
		}
		frontSight = TutorialBase.DisableTankInput();
		started = true;
		UIEventListener.Get(QuitBtn).onClick += (go) => {
			QuitDialog.SetActive(true);
			mCurShowUIAim = frontSight.ShowUIAim;
			frontSight.ShowUIAim = false;
		};
		UIEventListener.Get(QuitNo).onClick += (go) => {
			QuitDialog.SetActive(false);
			frontSight.ShowUIAim = mCurShowUIAim;
		};
		UIEventListener.Get(QuitYes).onClick += (go) => {
			// Disarms every detector and coroutine so that no pending TaskComplete can advance the
			// step after quitting.
			detectAim = detectMoving = false;
			mCamp = null;
			detectTankDestroy = 0;
			StopAllCoroutines();
			Go0_TargetArow.SetActive(false);
			Go1_PanCamera.SetActive(false);
			Go2_PanCameraInGame.SetActive(false);
			Go3_RotateTurret1.SetActive(false);
			Go4_RotateTurret2.SetActive(false);
			Go5_MoveTank.SetActive(false);
			Go6_AttackIcon.SetActive(false);
			Go7_AttackRightScreen.SetActive(false);
			Go8_AttackOnRelease.SetActive(false);
			QuitDialog.SetActive(false);
			TipsPanel.gameObject.SetActive(false);
			HideDialog(mask:true);
			SelectTank.SetActive(false);
			// A skippable run requests a session status and loads the lobby when
			// Socket_SessionStatusHandler fires. Otherwise mStep becomes 20, so GoNext lands on
			// 21, the naming step.
			if (TutorialBase.Instance.Skippable) {
				Ixvirex.Networking.NetworkManager.Instance.WriteSocket("User_status_time [\"New_end\"]");
				Ixvirex.Networking.NetworkManager.Instance.WriteSocket("session_status");
				mGoLobbyWhenSessionReady = true;
			} else {
				SelectTank.SetActive(false);
				mStep = 20;
				GoNext(null);
			}
		};
		// Uses assignment instead of +=, so this handler replaces any click handler already on the
		// button.
		UIEventListener.Get(ConfirmTank).onClick = ConfirmTankHandler;
		UIEventListener.Get(NextBtn).onClick += GoNext;

		Client.Instance.OnSessionStatus += Socket_SessionStatusHandler;

		InviteErrorMsg.text = string.Empty;
		UIEventListener.Get(InviteSkip).onClick += (go) => {
			GoNext(null);
		};
		UIEventListener.Get(InviteSend).onClick += (go) => {
			// Both buttons stay disabled until Socket_InviteReceiveHandler reports a failure,
			// which prevents resending while a request is pending.
			InviteSkip.collider.enabled = false;
			InviteSend.collider.enabled = false;
			InviteErrorMsg.text = string.Empty;
			// Backslashes are doubled before quotes are escaped, so the code stays inside the
			// quoted argument: a"b is sent as a\"b and a\b as a\\b. Reversing the order would
			// double the backslashes added for the quotes.
			string code = (InviteCode.text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
			Ixvirex.Networking.NetworkManager.Instance.WriteSocket( "input_invite_code [\"" + code + "\"]" );
		};
		Client.Instance.OnInviteReceive += Socket_InviteReceiveHandler;
	}

	private void ConfirmTankHandler(GameObject go) {
		// A checked MT box picks the first server id, and anything else picks the second. If the
		// network behaviour is not ready, the click does nothing and the step does not advance.
		int serverID = MTCheckBox.isChecked ? 999991 : 999992;
		if (GameFlowMgr.Instance != null && GameFlowMgr.Instance.NetworkFooBehaviour != null) {
			GameFlowMgr.Instance.NetworkFooBehaviour.SendRequestCreatePlayer(serverID, index:0);
			SelectTank.SetActive(false);
			GoNext(null);
			Platform.logEvent("tutorial_ch0", false);
		}
	}

	private void DragCamHandler(Vector2 drag) {
		// Drag length accumulates across calls. Step 4 sets the limit to 600, so three drags of
		// 250 px complete the task on the third.
		dragAmount += drag.magnitude;
		if (dragAmount > maxDragAmount) {
			StartCoroutine(TaskComplete(0f));
		}
	}

	private IEnumerator TaskComplete(float delay) {
		// This part runs synchronously inside StartCoroutine, so the drag handler is removed
		// before another drag can start a second TaskComplete. Fire flags are cleared on the live
		// input only; mOpenedFunction keeps them.
		if (TankInput.Instance != null) {
			TankInput.Instance.OnDragCam -= DragCamHandler;
			TankInput.Instance.OnPeriscopeClick -= PeriscopeHandler;
			TankInput.Instance.EnabledFunction &= ~(TankInputFunction.FireWhenClickIcon |
													TankInputFunction.FireWhenClickScreen |
													TankInputFunction.FireWhenDragOnTarget);
		}
		yield return new WaitForSeconds(delay);
		// Only a step that showed a hint plays the completion effect. The tips tweens play
		// backwards to hide the panel, and the wait uses the first tween's delay plus duration.
		if (hasHint) {
			hasHint = false;
			foreach (UITweener tween in mCompleteTweens) {
				tween.Play(true);
			}
			foreach (UITweener tween in mTipsPanelTweens) {
				tween.Play(false);
			}
			yield return new WaitForSeconds(mTipsPanelTweens[0].delay + mTipsPanelTweens[0].duration);
		}
		GoNext(null);
	}

	private void PeriscopeHandler(bool open) {
		if (!open) {
			StartCoroutine(TaskComplete(1f));
		}
	}

	private void ShowDialog() {
		Title.text = GetTitle(mStep);
		ContentWriter.Text = GetText(mStep);
		Progress.text = GetProgress(mStep);
		Next.text = GetNextBtnText(mStep);
		DialogWindow.SetActive(true);
		BlackScreen.SetActive(true);
		// Dialog steps block all tank input and hide the HUD and the aim until HideDialog runs.
		frontSight.ShowUIAim = false;
		if (TankInput.Instance != null) {
			TankInput.Instance.EnabledFunction = TankInputFunction.None;
			TankInput.Instance.HUD.SetActive(false);
		}
	}

	/// <summary>
	/// With mask true, the black screen stays up and the aim stays hidden. In both cases input
	/// returns to mOpenedFunction.
	/// </summary>
	private void HideDialog(bool mask = false) {
		DialogWindow.SetActive(false);
		BlackScreen.SetActive(mask);
		frontSight.ShowUIAim = !mask;
		if (TankInput.Instance != null) {
			TankInput.Instance.EnabledFunction = mOpenedFunction;
			TankInput.Instance.HUD.SetActive(true);
		}
	}

	private bool hasHint;
	private void ShowHint() {
		hasHint = true;
		Tips.text = GetHint(mStep);
		foreach (UITweener tween in mCompleteTweens) tween.Reset();
		foreach (UITweener tween in mTipsPanelTweens) tween.Play(true);
	}

	private void LateUpdate() {
		// Arrow priority: the truck in step 6, then the camp, then the enemy while a kill target
		// is armed; otherwise no arrow is shown.
		if (mStep == 6) {
			UpdateArrow(mTruck);
		} else if (mCamp != null) {
			UpdateArrow(mCamp.gameObject);
		} else if (detectTankDestroy != 0) {
			UpdateArrow(TutorialBase.Instance.EnemyTank.gameObject);
		} else {
			Go0_TargetArow.SetActive(false);
		}
	}

	private void UpdateArrow( GameObject target ) {
		Vector3 cv = Camera.main.WorldToScreenPoint( target.transform.position );
		// Hides the arrow only when the target is behind the camera; a target in front but off
		// screen is still positioned.
		if ( cv.z > 0f ) {
			float f = UIRoot.list[0].pixelSizeAdjustment;
			cv.x -= Screen.width/2f;
			cv.x *= f;
			cv.y -= Screen.height/2f;
			cv.y *= f;
			Go0_TargetArow.transform.localPosition = cv;
			Go0_TargetArow.SetActive( true );
		} else {
			Go0_TargetArow.SetActive( false );
		}
	}

	private void Update() {
		// started becomes true once TankInput exists and frontSight is assigned, so the detectors
		// never run earlier.
		if (!started) return;
		if (detectAim) {
			GunRotate g = MainGame.RefTank.GunBehaviour;
			// Aim counts once both hit factors are below 0.01 and the sight reports a hittable
			// target. Each detector clears itself before starting TaskComplete, so it fires only
			// once.
			if (g.HitFactorX < 0.01f && g.HitFactorY < 0.01f && frontSight.Hitable) {
				detectAim = false;
				StartCoroutine(TaskComplete(1f));
			}
		}

		if (detectMoving) {
			if (Vector3.Distance(MainGame.RefTank.transform.position, p) > mDistance) {
				detectMoving = false;
				StartCoroutine(TaskComplete(1f));
			}
		}

		if (mCamp != null) {
			if (mCamp.TanksInCamp.Contains(MainGame.RefTank)) {
				mCamp.ShowIndicator = false;
				mCamp.Ratio = 0.001f;
				mCamp = null;
				StartCoroutine(TaskComplete(1f));
			}
		}

		if (detectTankDestroy != 0) {
			if (MainGame.RefTank.DestroyNum >= detectTankDestroy) {
				detectTankDestroy = 0;
				StartCoroutine(TaskComplete(1f));
			}
		}
	}

	private void GoNext(GameObject go) {
		Debug.Log("GoNext:" + go);
		// A click while the text is still typing only reveals the whole text; the next click
		// advances.
		if (!ContentWriter.IsDone) {
			ContentWriter.TypeAll();
			return;
		}
		// Dialog steps advance through NextBtn. Task steps advance through TaskComplete or through
		// the profile, invite or tank-confirm handlers.
		mStep++;
		switch (mStep) {
			case 1:
			case 2:
				ShowDialog();
				break;
			case 3:
				ShowDialog();
				Go1_PanCamera.SetActive(true);
				break;
			case 4: 	// 請以拖曳來移動鏡頭位置
				Go1_PanCamera.SetActive(false);
				mOpenedFunction |= TankInputFunction.Cam;
				HideDialog(false);
				ShowHint();
				Go2_PanCameraInGame.SetActive(true);
				dragAmount = 0f;
				maxDragAmount = 600f;
				if (TankInput.Instance != null) {
					TankInput.Instance.OnDragCam += DragCamHandler;
				}
				break;
			case 5:
				Platform.logEvent("tutorial_ch1", false);
				Go2_PanCameraInGame.SetActive(false);
				Go3_RotateTurret1.SetActive(true);
				ShowDialog();
				break;
			case 6: 	// 請您擊毀前面的卡車	
				Go3_RotateTurret1.SetActive(false);
				detectAim = true;
				HideDialog(false);
				ShowHint();
				break;
			case 7:
				Go4_RotateTurret2.SetActive(true);
				ShowDialog();
				break;
			case 8: 	// 我們身處的坦克是96式坦克，請透過旋轉砲塔瞄準卡車
				Go4_RotateTurret2.SetActive(false);
				Go5_MoveTank.SetActive(true);
				ShowDialog();
				break;
			case 9: 	// 請操作下方的虛擬搖桿開始移動
				Go5_MoveTank.SetActive(false);
				mOpenedFunction |= TankInputFunction.Move;
				HideDialog(false);
				ShowHint();
				p = MainGame.RefTank.transform.position;
				detectMoving = true;
				break;
			case 10: 	// 你準備好了嗎，我們出擊吧
				Platform.logEvent("tutorial_ch2", false);
				ShowDialog();
				break;
			case 11: 	// 請移動坦克到據點	
				HideDialog(false);
				ShowHint();
				mCamp = FindObjectOfType<Camp>();
				if (mCamp != null) {
					mCamp.ShowIndicator = true;
				}
				break;
			case 12: 	// 成功抵達指示位置	
				ShowDialog();
				break;
			case 13: 	// 任何時候都可以點擊攻擊鈕進行瞄準	
				Platform.logEvent("tutorial_ch3", false);
				Go6_AttackIcon.SetActive(true);
				ShowDialog();
				break;
			case 14: 	// 請點擊攻擊鈕瞄準並開火	
				Go6_AttackIcon.SetActive(false);
				mOpenedFunction |= TankInputFunction.FireWhenClickIcon;
				detectTankDestroy = 1;
				TutorialBase.Instance.ShowEnemy();
				HideDialog(false);
				ShowHint();
				break;
			case 15: 	// 在不點擊攻擊的情況下，點擊視窗右方開火	
				Platform.logEvent("tutorial_ch4", false);
				Go7_AttackRightScreen.SetActive(true);
				ShowDialog();
				break;
			case 16: 	// 請以媜準以及點擊視窗右方進行攻擊	
				Go7_AttackRightScreen.SetActive(false);
				// Clearing all three fire flags first means each attack step unlocks exactly its
				// own combination: step 16 allows icon and screen clicks, and step 18 allows icon
				// and drag on target.
				mOpenedFunction &= ~(TankInputFunction.FireWhenClickIcon |
									TankInputFunction.FireWhenClickScreen |
									TankInputFunction.FireWhenDragOnTarget);
				mOpenedFunction |= TankInputFunction.FireWhenClickIcon |
									TankInputFunction.FireWhenClickScreen;
				HideDialog(false);
				ShowHint();
				detectTankDestroy = 2;
				TutorialBase.Instance.ShowEnemy();
				break;
			case 17: 	// 請鬆開攻擊鈕	
				Platform.logEvent("tutorial_ch5", false);
				Go8_AttackOnRelease.SetActive(true);
				ShowDialog();
				break;
			case 18: 	// 請點擊攻擊鈕瞄準，並拖曳退出來開火	
				Go8_AttackOnRelease.SetActive(false);
				mOpenedFunction &= ~(TankInputFunction.FireWhenClickIcon |
									TankInputFunction.FireWhenClickScreen |
									TankInputFunction.FireWhenDragOnTarget);
				mOpenedFunction |= TankInputFunction.FireWhenClickIcon |
									TankInputFunction.FireWhenDragOnTarget;
				HideDialog(false);
				ShowHint();
				detectTankDestroy = 3;
				TutorialBase.Instance.ShowEnemy();
				break;
			case 19: 	// 恭喜您將敵軍的坦克擊毀了	
				ShowDialog();
				break;
			case 20:
				if (TutorialBase.Instance.Skippable) {
					Ixvirex.Networking.NetworkManager.Instance.WriteSocket("User_status_time [\"New_end\"]");
					// A skippable run skips naming and the invite: 23, then GoNext makes 24, which
					// heads for the lobby.
					mStep = 23;
					GoNext(null);
				} else {
					ShowDialog();
				}
				break;
			case 21: 	// 初次見面介面
				Ixvirex.Networking.NetworkManager.Instance.WriteSocket("User_status_time [\"New_end\"]");
				Platform.logEvent("naming_start", false);
				HideDialog(mask:true);
				if (TankInput.Instance != null) {
					TankInput.Instance.EnabledFunction = TankInputFunction.None;
					TankInput.Instance.HUD.SetActive(false);
				}
				Go9_Profile.SetActive(true);
				QuitBtn.SetActive(false);
				break;
			case 22:	// 輸入邀請碼
				Platform.logEvent("naming_success", false);
				Go9_Profile.SetActive(false);
				Go10_InviteCode.SetActive(true);
				// The localized placeholder is used as both the label text and the input's default
				// text.
				InviteCode.label.text = InviteCode.defaultText = Get("dlg02464");
				break;
			case 23:
				Go10_InviteCode.SetActive(false);
				ShowDialog();
				break;
			case 24:	// 領取坦克
				// Without a session the scene waits for Socket_SessionStatusHandler to load the
				// lobby. A skippable run requests that status itself.
				Destroy(TutorialBase.Instance.gameObject);
				Platform.logEvent("tank_get", false);
				if (mSessionReady) {
					Application.LoadLevel("Lobby");
				} else {
					mGoLobbyWhenSessionReady = true;
					if (TutorialBase.Instance.Skippable) {
						Ixvirex.Networking.NetworkManager.Instance.WriteSocket("session_status");
					}
				}
				break;
			default:
				break;
		}
	}

	private void ProfileCreatedHandler() {
		GoNext(null);
	}

	private void Socket_SessionStatusHandler(int r, string[] msg) {
		mSessionReady = true;

		// The mark is applied here because the invite succeeded before any session existed.
		if (mMarkIsInvitedWhenSessionReady) Client.Instance.SessionInfo.IsInvite = true;
		
		if (mGoLobbyWhenSessionReady) {
			Application.LoadLevel("Lobby");
		}
	}

	private void Socket_InviteReceiveHandler (int r, string[] msg) {
		if (r == 1) {
			// Success advances from step 22 to 23 and records the invite now, or once the session
			// arrives if there is none yet.
			GoNext(null);
			if (mSessionReady) {
				Client.Instance.SessionInfo.IsInvite = true;
			} else {
				mMarkIsInvitedWhenSessionReady = true;
			}
		} else {
			InviteSkip.collider.enabled = true;
			InviteSend.collider.enabled = true;
			// On failure the buttons are re-enabled, and msg[0] is looked up as a localization key
			// for the error text.
			InviteErrorMsg.text = Localization2.instance.Get(msg[0]);
		}
	}

	private void OnActivate( bool active ) {
		if ( active ) {
			ConfirmTank.SetActive( true );
		}
	}

	private void OnDestroy() {
		Client.Instance.OnSessionStatus -= Socket_SessionStatusHandler;
		Client.Instance.OnInviteReceive -= Socket_InviteReceiveHandler;
	}

	private string GetTitle( int step ){
		// ToString("00") pads the step to two digits, so step 7 gives the key dlgt07_1.
		return Get( "dlgt" + step.ToString( "00" ) + "_1" );
	}

	private string GetText( int step ){
		// The body text is a format string whose {0} is filled with the name typed into the
		// profile UI.
		return string.Format(Get( "dlgt" + step.ToString( "00" ) + "_2" ), mProfileUI.UserNameInput.text );
	}

	private string GetHint( int step ){
		return Get("dlgt" + step.ToString( "00" ) + "_3" );
	}
	
	private string GetProgress( int step ){
		// For step 5 this produces the label followed by "5/23"; the total is fixed at 23.
		return string.Format( "{0} {1}/23", Get( "dlgt001" ), step );
	}
	
	private string GetNextBtnText( int mStep ){
		// Step 23 uses its own caption key; every other step uses the common one.
		return mStep != 23 ? Get( "dlgt002" ) : Get( "dlgt23_3" );
	}
	
	private string Get( string k ){
		return Localization2.instance.Get( k );
	}
}
