/*
 * Runs the in-game settings panel: paired on/off checkboxes for control scheme, D-pad, shadows,
 * effects and auto-aim, plus quit and close buttons. Start wires each checkbox pair to a single
 * setter, so the on box passes its state and the off box passes the inverse. Show copies the
 * current tank, input and remembered shadow and effect state back into the checkboxes. Quitting
 * goes through the client when a Socket object existed at Start, and otherwise goes straight to
 * OnToLobby, which loads the next scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameSettingUI : MonoSingleton<InGameSettingUI>
{
	public UICheckbox	ControlIxviRex;
	public UICheckbox	ControlWoT;
	public UICheckbox	DPadFloating;
	public UICheckbox	DPadFixed;
	public UICheckbox	ShadowOn;
	public UICheckbox	ShadowOff;
	public UICheckbox	EffectOn;
	public UICheckbox	EffectOff;
	public UICheckbox	AutoAimOn;
	public UICheckbox	AutoAimOff;
	public GameObject	QuitGame;
	public GameObject	Close;
	public GameObject	Waiting;
	public GameObject	Window;
	public Transform	WaitingSprite;
	private bool		shadowIsOn		= true;
	private bool		effectIsOn		= true;
	/// <summary>
	/// Set once in Start from whether a root object named Socket exists; it picks both the quit
	/// path and the scene loaded after leaving.
	/// </summary>
	private bool		mSocketExists	= false;
	public GameObject[]	ItemsToDisable;
	public GameObject	Panel;

	void Start()
	{
		mSocketExists = (GameObject.Find("/Socket") != null);

		StartCoroutine(SetTankMoveMode());
		StartCoroutine(SetDPadMode());

		ControlIxviRex.onStateChange += delegate(bool b) { Control(!b); };
		ControlWoT.onStateChange += delegate(bool b) { Control( b); };

		DPadFloating.onStateChange += delegate(bool b) { DPad( b); };
		DPadFixed.onStateChange += delegate(bool b) { DPad(!b); };

		ShadowOn.onStateChange += delegate(bool b) { Shadow( b); };
		ShadowOff.onStateChange += delegate(bool b) { Shadow(!b); };

		EffectOn.onStateChange += delegate(bool b) { Effect( b); };
		EffectOff.onStateChange += delegate(bool b) { Effect(!b); };

		AutoAimOn.onStateChange += delegate(bool b) { AutoAim( b); };
		AutoAimOff.onStateChange += delegate(bool b) { AutoAim(!b); };

		UIEventListener.Get(QuitGame).onClick += delegate(GameObject go) {
			Waiting.gameObject.SetActive(true);
			Window.gameObject.SetActive(false);

			// These items are hidden by scaling them to zero rather than deactivating them.
			foreach (GameObject go0 in ItemsToDisable)
				go0.transform.localScale = Vector3.zero;

			if (mSocketExists)
			{
				Client.Instance.ShowMyGameStat = true;
				Client.Instance.ToLobby();
			}
			else
			{
				// Without a socket there is no server reply to wait for, so a success result is
				// supplied locally, which loads the Menu scene.
				OnToLobby(1, null);
			}
		};
		UIEventListener.Get(Close).onClick += delegate(GameObject go) { NGUITools.SetActive(Panel, false); };

		Client.Instance.OnToLobby += OnToLobby;
	}

	void Update()
	{
		// Spins the waiting indicator at 100 degrees per second.
		WaitingSprite.Rotate(Vector3.forward, Time.deltaTime * 100f, Space.World);
	}

	System.Collections.IEnumerator SetTankMoveMode()
	{
		while ((MainGame.RefTank == null) || (MainGame.RefTank.MoveBehaviour == null))
			yield return null;
	}

	System.Collections.IEnumerator SetDPadMode()
	{
		while (TankInput.Instance == null)
			yield return null;
		// Reads the stored D-pad mode once input exists; a missing key gives 0, which means fixed.
		TankInput.Instance.FloatingUI = PlayerPrefs.GetInt("FloatMoveUI", 0) == 1 ? true : false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Client.Instance.OnToLobby -= OnToLobby;
	}

	void OnToLobby(int result, string[] msg)
	{
		// Result 1 disconnects and loads Lobby or Menu; any other result only hides the panel.
		if (result == 1)
		{
			Network.Disconnect();
			if (mSocketExists)
				Application.LoadLevel("Lobby");
			else
				Application.LoadLevel("Menu");
		}
		else
		{
			NGUITools.SetActive(Panel, false);
		}
	}

	void Control(bool wot)
	{
		if ((MainGame.RefTank != null) && (MainGame.RefTank.MoveBehaviour != null))
			PlayerPrefs.SetInt("Operator2", wot ? 1 : 0);
	}

	void DPad(bool floating)
	{
		if (TankInput.Instance != null)
		{
			TankInput.Instance.FloatingUI = floating;
			PlayerPrefs.SetInt("FloatMoveUI", floating ? 1 : 0);
		}
	}

	void Shadow(bool on)
	{
		if ((GameFlowMgr.Instance != null) && (GameFlowMgr.Instance.NetworkFooBehaviour != null))
		{
			foreach (Tank t in GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks())
				t.ShadowSetting = on;
			// Remembered for Show only once the change has reached the tanks.
			shadowIsOn = on;
		}
	}

	void Effect(bool on)
	{
		GameObject goRoot = GameObject.Find("SceneRoot");
		if (goRoot == null)
			return;

		// Only direct children of SceneRoot named Effect are toggled; without SceneRoot the
		// remembered state is left unchanged.
		foreach (Transform t in goRoot.transform)
		{
			if (t.name == "Effect")
				t.gameObject.SetActive(on);
		}
		effectIsOn = on;
	}
	
	void AutoAim(bool on)
	{
		if (MainGame.RefTank != null)
			MainGame.RefTank.AimBotAngle = (on ? 1 : 0);
	}

	// UI SHOW
	public void Show()
	{
		NGUITools.SetActive(Panel, (true));
		Waiting.gameObject.SetActive(false);

		if (MainGame.RefTank != null)
		{
			if (MainGame.RefTank.AimBotAngle == 0)
				AutoAimOff.isChecked = true;
			else
				AutoAimOn.isChecked = true;

			if (MainGame.RefTank.MoveBehaviour != null)
			{
			}
		}

		if (TankInput.Instance != null)
		{
			if (TankInput.Instance.FloatingUI)
				DPadFloating.isChecked = true;
			else
				DPadFixed.isChecked = true;
		}
	
		if (shadowIsOn)
			ShadowOn.isChecked = true;
		else
			ShadowOff.isChecked = true;

		if (effectIsOn)
			EffectOn.isChecked = true;
		else
			EffectOff.isChecked = true;
	}
}
