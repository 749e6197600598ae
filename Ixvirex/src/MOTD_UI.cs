/*
 * Drives the pre-match intro panel. OpenMOTD instantiates the prefab under the temporary NGUI
 * camera, and the component then listens to Client room events. It starts in step 1, with a random
 * tip and a close button that asks the server to leave the room. The judge-ready event switches it
 * to step 2, which fills in the mode text from ModeInfo and loads the minimap from Resources or
 * from an asset bundle while a loading icon spins. A leave-room or join-error event clears the
 * Escape hook, returns to the lobby scene if needed and destroys the panel.
 */
using System;
using System.Collections;
using Ixvirex.Networking;
using Ixvirex;
using UnityEngine;

public class MOTD_UI : MonoSingleton<MOTD_UI>
{
    /// <summary>
    /// Serialized group of step-2 widgets assigned in the inspector; setMessage writes every one of
    /// them.
    /// </summary>
    [System.Serializable]
    public class MOTD_Step2
    {
        public UILabel gameMode;
        public UILabel objective;
        public UILabel tips;
        public UILabel tips2;
        public UILabel mapName;
        public UITexture mapIcon;
    }
    /// <summary>
    /// Picks the four localization keys from Client.Instance.InGameMode at construction time; any
    /// mode not in the switch leaves all four fields empty.
    /// </summary>
    private class ModeInfo
    {
        public string TheGameMode = string.Empty;
        public string Objective = string.Empty;
        public string Tip = string.Empty;
        public string Tip2 = string.Empty;

        public ModeInfo()
        {
            switch (Client.Instance.InGameMode)
            {
                case GameMode.Destroy:
                    IsDestroy();
                    break;
                case GameMode.CampOnly:
                    IsCampOnly();
                    break;
                case GameMode.BaseAndCamp:
                    IsBaseAndCamp();
                    break;
            }
        }

        void IsDestroy()
        {
            TheGameMode = "dlg0268";
            Objective = "dlg0269";
            Tip = "dlg0270";
            // Destroy mode has no second tip key.
            Tip2 = string.Empty;
        }
        void IsCampOnly()
        {
            TheGameMode = "dlg0271";
            Objective = "dlg0272";
            Tip = "dlg0273";
            Tip2 = "dlg02731";
        }
        void IsBaseAndCamp()
        {
            TheGameMode = "dlg0274";
            Objective = "dlg0275";
            Tip = "dlg0276";
            Tip2 = "dlg02760";
        }

    }
    public GameObject m_Setp1GO;
    public GameObject m_Setp2GO;

    public UIButton m_CloseBtn;

    public UILabel m_RandomTip;
    public MOTD_Step2 m_Step2;
    public UISlider m_ProgressBar;

    const string MOTD_PREFAB_PATH = "Prefab/Lobby/MOTD";
    /// <summary>
    /// The temporary NGUI panel is created first if missing, because its camera becomes the parent.
    /// If the prefab fails to load, nothing is created. The instance is placed at local z = -200
    /// with identity rotation and unit scale, and every UIAnchor under it is pointed at the same
    /// camera so anchoring is computed against it.
    /// </summary>
    public static void OpenMOTD()
    {
        if(MonoSingleton<TemporaryNGUI>.Instance == null)
        {
            TemporaryNGUI.CreateTempNGUIPanel();
        }

        var gameSetting = Resources.Load(MOTD_PREFAB_PATH);
        if (gameSetting == null)
            return;

        var gameSettingObj = GameObject.Instantiate(gameSetting) as GameObject;
        var gameSettingUI = gameSettingObj.GetComponent<MOTD_UI>();

        gameSettingUI.transform.parent = MonoSingleton<TemporaryNGUI>.Instance.NGUICamera.transform;
        gameSettingUI.transform.localPosition = Vector3.forward * -200;
        gameSettingUI.transform.localRotation = Quaternion.identity;
        gameSettingUI.transform.localScale = Vector3.one;

        foreach (var anchor in gameSettingUI.GetComponentsInChildren<UIAnchor>())
        {
            anchor.uiCamera = MonoSingleton<TemporaryNGUI>.Instance.NGUICamera.cachedCamera;
        }
    }

    #region 下載minimap完成度
    private bool mIsDownloadMapFinish;
    /// <summary>
    /// Setting true records the realtime timestamp that MiniMapRemainTime counts from; setting
    /// false leaves the old timestamp in place.
    /// </summary>
    public bool IsDownloadMapFinish
    {
        get
        {
            return mIsDownloadMapFinish;
        }
        private set
        {
            mIsDownloadMapFinish = value;
            if (value)
            {
                mMiniMapFinishTime = Time.realtimeSinceStartup;
            }
        }
    }
    private float mMiniMapFinishTime;
    /// <summary>
    /// Computed as finish time + 3 - now. Example: finished 1 s ago gives 2; finished 5 s ago gives
    /// -2, which comes out as 0.
    /// </summary>
    public float MiniMapRemainTime
    {
        get
        {
            return Mathf.Clamp(0.0f, this.mMiniMapFinishTime + 3.0f - Time.realtimeSinceStartup, 3.0f);
        }
    } 
    #endregion


    #region Override
    /// <summary>
    /// Starts in step 1, wires the close button, shows a random tip and subscribes the four Client
    /// handlers that OnDestroy removes. The newbie funnel node is logged only for a new player's
    /// first or second game (GamesCount 0 or 1).
    /// </summary>
    private void Awake()
    {
        base.Awake();
        Step = 1;
        UIEventListener.Get(this.m_CloseBtn.gameObject).onClick += this.OnCloseEvent;
        this.SetPlayerMessage();
        Client.Instance.OnLeaveRoom += this.Socket_LeaveRoom;
        Client.Instance.OnRoomPlayerNum += Socket_OnRoomPlayerNum;
        Client.Instance.OnJudgeReady += Socket_OnJudgeReady;
        Client.Instance.OnJoinGameInfoError += Socket_OnJoinGameInfoError;

        Platform.logEvent("game_intro");
        Funnel.Log(Funnel.Node.overall_game_intro);
        if (MainGame.IsNewbie)
        {
            if (MainGame.GamesCount == 0)
            {
                Funnel.Log(Funnel.Node.newbie_game_intro);
            }
            else if (MainGame.GamesCount == 1)
            {
                Funnel.Log(Funnel.Node.second_game_intro);
            }
        }
    }
    void OnEnable()
    {
        // Escape behaves like the close button while this panel is enabled; Socket_LeaveRoom and
        // Socket_OnJoinGameInfoError clear the hook again.
        LobbyRoot.OnEscapeClick = () =>
        {
            OnCloseEvent(null);
        };
    }
    /// <summary>
    /// Mirrors Awake's subscriptions; otherwise Client's events would keep referencing and calling
    /// into the destroyed panel.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnLeaveRoom -= this.Socket_LeaveRoom;
        Client.Instance.OnRoomPlayerNum -= Socket_OnRoomPlayerNum;
        Client.Instance.OnJudgeReady -= Socket_OnJudgeReady;
        Client.Instance.OnJoinGameInfoError -= Socket_OnJoinGameInfoError;
    }

    /// <summary>
    /// Switching to step 2 hides the close button and fills the mode and map info.
    /// </summary>
    void Socket_OnJudgeReady()
    {
        Step = 2;
    }

    /// <summary>
    /// The result and message arguments are ignored; every player-count update just refreshes the
    /// random tip.
    /// </summary>
    private void Socket_OnRoomPlayerNum(int result, params string[] messages)
    {
        this.SetPlayerMessage();
    }
    #endregion

    /// <summary>
    /// Write-only. Only 1 and 2 show a step root, and any other value hides both roots and the
    /// close button. Setting 2 reruns setMessage each time.
    /// </summary>
    public int Step
    {
        set
        {
            m_Setp1GO.SetActive(value == 1);
            m_Setp2GO.SetActive(value == 2);
            m_CloseBtn.gameObject.SetActive(value == 1);
            if (value == 2) setMessage();
        }
    }
    /// <summary>
    /// IsDownloadMapFinish is reset before loading so the spinner loop and MiniMapRemainTime start
    /// fresh. Tutorial levels and built-in maps load synchronously from Resources, and other maps
    /// go through the bundle coroutine. Any exception in this block is caught and ignored.
    /// </summary>
    void setMessage()
    {
        var modeDescription = new ModeInfo();
        try
        {
            string mapName = Client.Instance.SceneName;
            IsDownloadMapFinish = false;
            m_Step2.gameMode.SetTextWithLocalize(modeDescription.TheGameMode);
            m_Step2.objective.SetTextWithLocalize(modeDescription.Objective);
            m_Step2.tips.SetTextWithLocalize(modeDescription.Tip);
            m_Step2.tips2.SetTextWithLocalize(modeDescription.Tip2);

            m_Step2.mapName.SetTextWithLocalize(mapName);
            if ((TutorialBase.Instance != null && TutorialBase.Instance.TutorialLevel == mapName) || MapDownloader.IsBuiltInMap(mapName))
            {
                LoadMiniMap(mapName);
            }
            else
            {
                StartCoroutine(emLoadMiniMap());
            }
        }
        catch (Exception)
        {
            
        }
    }

    /// <summary>
    /// Synchronous path: the texture comes from Resources/Minimap/&lt;scene&gt;, and the flag is
    /// set immediately, so LoadingRot never runs.
    /// </summary>
    private void LoadMiniMap(string sceneName)
    {
        m_Step2.mapIcon.mainTexture = Resources.Load("Minimap/" + sceneName, typeof(Texture)) as Texture;
        IsDownloadMapFinish = true;
    }

    /// <summary>
    /// Saves the icon's scale before LoadingRot swaps in the loading image and calls
    /// MakePixelPerfect, then restores scale and rotation once the bundle texture arrives. Without
    /// a bundle target, the icon keeps the loading image, but the flag is still set so the spin
    /// stops.
    /// </summary>
    private IEnumerator emLoadMiniMap()
    {
        string mapID = Client.Instance.SceneName;
        AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.MiniMap, mapID);          
        Vector3 size = this.m_Step2.mapIcon.transform.localScale;             
        this.StartCoroutine(LoadingRot(m_Step2.mapIcon));
        yield return StartCoroutine(unit.WaitForLoading());
        if (unit.Target != null)
        {
            m_Step2.mapIcon.mainTexture = unit.Target.Load(mapID, typeof(Texture)) as Texture;            
            this.m_Step2.mapIcon.transform.localScale = size;
            this.m_Step2.mapIcon.transform.localRotation = Quaternion.identity;
        }        
        IsDownloadMapFinish = true;
    }

    /// <summary>
    /// Rotates 60 degrees per second around z until IsDownloadMapFinish turns true. The spin only
    /// starts when the icon is unrotated; an already rotated icon gets the loading image but no
    /// rotation loop.
    /// </summary>
    IEnumerator LoadingRot(UITexture texture)
    {
        texture.mainTexture = Resources.Load("Texture/icon_loading") as Texture;
        texture.MakePixelPerfect();
        if(texture.transform.localEulerAngles == Vector3.zero)
        {
            while (!IsDownloadMapFinish)
            {
                texture.transform.Rotate(Vector3.forward, Time.deltaTime * 60f);
                yield return new WaitForEndOfFrame();
            }
        }
    }


    void SetPlayerMessage()
    {
        this.m_RandomTip.SetRandomGameTip();
    }

    /// <summary>
    /// On a join failure, drops the Escape hook, leaves any non-lobby scene through
    /// ResultCompleteUI.GoToLobbyClicked and destroys the panel.
    /// </summary>
    void Socket_OnJoinGameInfoError()
    {
        LobbyRoot.OnEscapeClick = null;
        if (Application.loadedLevelName != "Lobby")
        {
            ResultCompleteUI.GoToLobbyClicked(null);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Only sends the leave request; the panel closes when the server's reply raises OnLeaveRoom
    /// and reaches Socket_LeaveRoom.
    /// </summary>
    void OnCloseEvent(GameObject go)
    {
        SoundEffectManager.ClickSound();
        NetworkManager.Instance.WriteSocket("leave_room");

    }

    /// <summary>
    /// The Unity null check on gameObject skips Destroy when the object is already gone.
    /// </summary>
    private void Socket_LeaveRoom(int result, params string[] message)
    {
        LobbyRoot.OnEscapeClick = null;
        if (Application.loadedLevelName != "Lobby")
        {
            ResultCompleteUI.GoToLobbyClicked(null);
        }
        if(gameObject)
            Destroy(gameObject);
    }
}
