/*
 * Switches the 3D scene between lobby and garage by swapping lightmaps, moving the tank frame,
 * toggling the banner root and triggering the touch-notice animation. SwitchScene fires the
 * CameraMgr transition first. For the garage it then waits 0.5 s before showing the tank and
 * applying garage objects. Start attaches a FrontPageBanner to each banner board and asks the
 * server for banner data, which is spread over the banners in order when the reply arrives.
 * HideLobbyObjectsAll and RestoreLobbyObjects turn the camera, tank and 3DGarage object off and
 * back on, restoring to the garage state.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[NullCheckable]
public class FrontPageCamera : MonoSingleton<FrontPageCamera>
{
    /// <summary>
    /// AccountPrefs key; the touch notice is spawned only while this key reads 0, its default.
    /// </summary>
    public const string TOUCH_NOTICE ="TOUCH_NOTICE";
    public GameObject TouchNoticePrefab;
    public GameObject TouchNotice;
    public RuntimeAnimatorController Controller;
    public Texture2D LobbyLightmapTexture;
    public Texture2D GarageLightmapTexture;
    public LightProbes LobbyLightProbes;
    public GameObject BannerRoot;
    public List<GameObject> BannerBoards;
   
    public Transform TankFrame;
    public Transform LobbyTankFrame;
    public Transform GarageTankFrame;
    LightmapData[] mLobbyLightmaps;
    LightmapData[] mGarageLightMaps;
    List<FrontPageBanner > mBanners;
    GameObject mGarageGo;

    protected override void Awake()
    {
        base.Awake();
        // Built once. Each array holds a single entry with only lightmapFar set, and
        // SwitchSceneObjects assigns one array or the other.
        mLobbyLightmaps = new LightmapData[]{ new LightmapData(){lightmapFar = LobbyLightmapTexture}};
        mGarageLightMaps = new LightmapData[]{ new LightmapData(){lightmapFar = GarageLightmapTexture}};
        // Found by name, so HideLobbyObjectsAll and RestoreLobbyObjects need an active object
        // named "3DGarage" at Awake.
        mGarageGo = GameObject.Find("3DGarage");
    }

    void Start()
    {
        if (TouchNoticePrefab == null)
        {
        }
        else if (AccountPrefs.GetInt(TOUCH_NOTICE, 0) == 0)//不在已經出現提示訊息的狀況下就執行，直到自願脫離。
        {
            StartCoroutine(DelayTouchNotice());
        }

        // One banner per board, in list order. Board i later reads the key "banner" + (i + 1).
        mBanners = new List<FrontPageBanner>();
        BannerBoards.ForEach(br => {
            mBanners.Add(br.AddComponent<FrontPageBanner>());
        });

        // Subscribes before writing the request so the reply has a handler.
        Client.Instance.OnShowLobbyBanner += Instance_OnShowLobbyBanner;
        Ixvirex.Networking.NetworkManager.Instance.WriteSocket("show_lobby_banner");
    }

    IEnumerator DelayTouchNotice()
    {
        // Polls every frame until Lobby2 and its Reborn transform exist, then parents the notice
        // under Reborn.
        while (MonoSingleton<Lobby2>.Instance == null || MonoSingleton<Lobby2>.Instance.Reborn == null)
        {
            yield return 0;
        }
        TouchNotice = Instantiate(TouchNoticePrefab) as GameObject;
        TouchNotice.transform.parent = Lobby2.Instance.Reborn;
        TouchNotice.transform.position = Vector3.zero;
        TouchNotice.transform.localScale = Vector3.one;
        TouchNotice.transform.localRotation = Quaternion.identity;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Client.Instance.OnShowLobbyBanner -= Instance_OnShowLobbyBanner;
    }

    void Instance_OnShowLobbyBanner (int result, Dictionary<string, object> dict)
    {
        if (result == (int)Client.OnRequestShhowLobbyBannerCode.OK && dict != null)
        {
            for(int i = 0; i < mBanners.Count; i ++) 
            {
                // Example: the third board (i = 2) reads "banner3", with null passed as the
                // default argument. On failure or a null dictionary every banner gets null.
                mBanners[i].Setup(Ixvirex.Utility.GetListValue(dict, "banner" + (i + 1).ToString(), (List<object>)null));
            }
        }
        else
        {
            mBanners.ForEach(b => {
                b.Setup(null);
            });
        }
    }

    public void SwitchScene(bool isLobby)
    {
        // Re-initialized on every switch, before either trigger.
        CameraMgr.Initialize();
        if (isLobby)
        {
            CameraMgr.LobbyTrigger(Controller);
            SwitchSceneObjects(true);
        }
        else
        {
            CameraMgr.GarageTrigger(Controller);
            // Garage objects and the tank are applied 0.5 s after the camera trigger rather than
            // immediately.
            StartCoroutine(DelaySwitchToGarage(0.5f));
        }
    }

    void SwitchSceneObjects(bool isLobby)
    {
        LightmapSettings.lightmaps = isLobby ? mLobbyLightmaps : mGarageLightMaps;
        // The lobby light probes are used in both scenes.
        LightmapSettings.lightProbes = LobbyLightProbes;

        BannerRoot.SetActive(isLobby);
        TankFrame.position = isLobby ? LobbyTankFrame.position : GarageTankFrame.position;
        if (TouchNotice != null)
        {
            // The notice gets "startTrigger" on entering the lobby and "endTrigger" on leaving it.
            TouchNotice.GetComponent<Animator>().SetTrigger(isLobby ? "startTrigger" : "endTrigger");
        }
    }

    IEnumerator DelaySwitchToGarage(float delay)
    {
        yield return new WaitForSeconds(delay);
        Lobby2.Instance.ShowTank(true);
        CameraMgr.SetOrbitMode();
        SwitchSceneObjects(false);
    }

    public void HideLobbyObjectsAll()
    {
        // camera is Component's shortcut to this GameObject's Camera.
        camera.enabled = false;
        Lobby2.Instance.ShowTank(false);
        mGarageGo.SetActive(false);
    }

    public void RestoreLobbyObjects()
    {
        Lobby2.Instance.ShowTank(true);
        // Restoring always returns to the garage state, not the lobby.
        SwitchSceneObjects(false);
        mGarageGo.SetActive(true);
        camera.enabled = true;
    }
}
