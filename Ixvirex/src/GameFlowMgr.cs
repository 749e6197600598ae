/*
 * Keeps one persistent flow object alive across scene loads. It holds the local player name and
 * the current map, and passes respawn requests, outgoing messages and tank lookups to the network
 * behaviour. Legacy Unity network messages also arrive here: a server spawns the network manager
 * prefab once it is initialized, and a connection lost during play leads to logout and the loading
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameFlowMgr : MonoBehaviour
{
    public GameObject NetworkManagerPrefab;

    public static GameFlowMgr Instance
    {
        get { return mInstance; }
    }

    private static GameFlowMgr mInstance;
    private NetworkFoo mNetworkFooBehaviour;

    public NetworkFoo NetworkFooBehaviour
    {
        get { return mNetworkFooBehaviour; }
        set { mNetworkFooBehaviour = value; }
    }
    private string mMyName = "Server";

    public string PlayerName
    {
        get { return mMyName; }
        set { mMyName = value; }
    }
    
    public Map Map
    {
        get;
        set;
    }
    
    private void Awake()
    {
        // A later copy destroys its own GameObject, so the first instance stays the one reachable
        // through Instance.
        if (mInstance)
        {
            Destroy(gameObject);
        }
        else
        {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
            
            // If a root object named Socket exists, the session nickname is used. Otherwise the
            // name comes from the current second, so 37 seconds past the minute gives "Tank37",
            // and only Tank0 to Tank59 are possible.
            if (GameObject.Find("/Socket"))
            {
                mMyName = Client.Instance.SessionInfo.Nickname;
            }
            else
            {
                mMyName = "Tank" + System.DateTime.Now.Second.ToString();
            }
        }
    }

    void OnDestroy()
    {
        PlayerPrefs.Save();
    }

    public void ConfirmRespawn()
    {
        // With no local tank, the server is asked to create one from the respawn UI's sub id and
        // respawn index, and nothing happens if that UI is absent. An existing tank is revived in
        // place.
        if (MainGame.RefTank == null)
        {
            if (DfRespawnUI.Instance != null)
            {
                mNetworkFooBehaviour.SendRequestCreatePlayer(
                    DfRespawnUI.Instance.SubId,
                    DfRespawnUI.Instance.RespawnIndex);
            }
        }
        else
        {
            MainGame.RefTank.Revival();
        }
    }

    //******** 以下為與Network 的接口**************

    public void SendNetworkMessage(string guid, string method, string param)
    {
        mNetworkFooBehaviour.SendNetworkMessage(guid, method, param);
    }

    //*******************************

    private void Disconnect()
    {
        // The argument is the legacy Network.Disconnect timeout in milliseconds.
        Network.Disconnect(200);
    }

    // RPC Server
    //=============================================
    private void OnServerInitialized(NetworkPlayer server)
    {
        Network.Instantiate(NetworkManagerPrefab, Vector3.zero, Quaternion.identity, 0);
    }

    // RPC Client
    //==================================

    private void OnConnectedToServer()
    {

    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        switch (info)
        {
            case NetworkDisconnection.Disconnected:
                {

                }
                break;
            // Only a lost connection before the game has ended raises the alert. A normal
            // disconnect does nothing.
            case NetworkDisconnection.LostConnection:
                {
                    // i18n error.cnt011
                    if (!MainGame.GameEnded)
                    {
                        GoogleTracker.DisconnectLogEvent("Network", info.ToString());
                        
                        UGUISingleton<U_AlertUI>.Instance.AlertI18n("cnt011", "btn001", () =>
                            {
                                // Runs when the alert button is pressed: it disconnects, logs out
                                // and then loads the NewLoad scene.
                                Ixvirex.Networking.NetworkManager.Instance.Disconnect();
                                Ixvirex.Tank.UI.V3.Login.Logout();
                                SceneMgr.LoadLevel("NewLoad");
                            });
                    }
                }
                break;
        }
    }

    public static Tank GetAssignTank(string account)
    {
        // Returns null when the flow object or the network behaviour is missing, or when no tank
        // has that owner. Otherwise it returns the first match in collection order.
        if(Instance == null || Instance.NetworkFooBehaviour == null)
        {
            return null;
        }
        Dictionary<NetworkViewID, Tank>.ValueCollection allTank = Instance.NetworkFooBehaviour.GetAllTanks();
        foreach (Tank tank in allTank)
        {
            if (tank.Owner == account)
            {
                return tank;
            }
        }

        return null;
    }
}
