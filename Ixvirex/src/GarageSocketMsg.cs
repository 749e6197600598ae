using System;
using Ixvirex.Networking;
using UnityEngine;

/// <summary>
/// Base for garage panels that send a socket command and wait for one reply from OnGarageMesseage.
/// </summary>
public class GarageSocketMsg : MonoBehaviour
{

    #region : Setting :

    /// <summary>
    /// 開啟/關閉 系統訊息
    /// </summary>
    private bool mOpenMsg = false;

    /// <summary>
    /// 系統訊息
    /// </summary>
    protected string mSocketMsg;

    #endregion

    #region : Func :

    public void AcceptSocket()
    {
        Client.Instance.OnGarageMesseage += Instance_OnGarageMessage;
    }

    /// <summary>
    /// SOCKET 封裝
    /// </summary>
    /// <param name="command"></param>
    /// <param name="showSystemMsg">開啟系統訊息</param>
    protected void WriteSocket(string command, bool showSystemMsg)
    {
        mOpenMsg = showSystemMsg;
        NetworkManager.Instance.WriteSocket(command);
        // An earlier subscription is dropped before the handler is added, and the first reply
        // removes it, so one reply gets one callback.
        Client.Instance.OnGarageMesseage -= Instance_OnGarageMessage;
        Client.Instance.OnGarageMesseage += Instance_OnGarageMessage;
    }

    /// <summary>
    /// The reply is routed to Success, UnDesignate or Fail first; the optional system message is
    /// shown after that.
    /// </summary>
    private void Instance_OnGarageMessage(int result, string messages)
    {
        // Unsubscribes first so later garage messages are not taken as the reply to this command.
        Client.Instance.OnGarageMesseage -= Instance_OnGarageMessage;
        mSocketMsg = messages;
        if (result == SocketResult.Success)
        {
            Success();
        }
        else if (result == SocketResult.Designate)
        {
            UnDesignate();
        }
        else
        {
            Fail();
        }

        //系統訊息
        if (!string.IsNullOrEmpty(messages) && mOpenMsg)
        {
            MessageUI.Show(string.Empty,
                Localization2.instance.Get(messages),
                Localization2.instance.Get("dlg0001"));                           // 確認
        }
    }

    protected virtual void UnDesignate()
    {
    }

    protected virtual void Fail()
    {
    }

    protected virtual void Success()
    {
    }

    #endregion

}
