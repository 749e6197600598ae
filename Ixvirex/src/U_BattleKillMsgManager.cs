/*
 * Shows a stack of kill and chat notices built from prefab instances that are kept in a list and
 * reused. Both public entry points build a GD_BattlesVO and pass it to AddMessage. AddMessage
 * first closes old entries when the visible count reaches the limit, then fills the first hidden
 * instance, or a new one, with the next slot number. Each instance's callback makes every instance
 * restart its position tween.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 揪舖訊息管理區
/// </summary>
public class U_BattleKillMsgManager : UGUISingleton<U_BattleKillMsgManager>
{
    /// <summary>
    /// 支持訊息最大數量
    /// </summary>
    private const float MESSAGE_MAX = 5f;
    /// <summary>
    /// 訊息視窗
    /// </summary>
    public GameObject MessagePrefab;

    /// <summary>
    /// 目前視窗
    /// </summary>
    private List<U_KillerMessage> mMessageList = new List<U_KillerMessage>();

    /// <summary>
    /// 目前正在被使用的訊息數
    /// </summary>
    public int MsgActiveCount
    {
        get
        {
            // Counts only visible entries; hidden ones stay in the list as a pool for later reuse.
            int count = 0;
            for (int i = 0; i < this.mMessageList.Count; i++)
            {
                if (this.mMessageList[i].IsVisible)
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// 戰鬥訊息推播
    /// </summary>
    public void OnBattleMessage(IFire killer, Tank killed)
    {
        GD_BattlesVO _battlesVO = new GD_BattlesVO();
        string killerLevelName = string.Empty;

        // Only a Tank killer gets its legion name prefixed; any other IFire source shows its
        // FireName alone.
        if (killer is Tank)
        {
            killerLevelName = ((Tank)killer).LegionName;
        }

        // Either side may be null, in which case that half of the message is left unset.
        if (killer != null)
        {
            _battlesVO.killer = new GD_BattlesVO.GD_BattleMessageVO(killerLevelName + killer.FireName, MainGame.GetTeamLabelColor(killer.TeamID));
        }
        
        if (killed != null)
        {
            _battlesVO.killed = new GD_BattlesVO.GD_BattleMessageVO(killed.LegionName + killed.PlayerName, MainGame.GetTeamLabelColor(killed.TeamID));
        }

        _battlesVO.icon = "icon_info_kill";
        this.AddMessage(_battlesVO);
    }

    public void OnTankMessage(string talkName, string msg)
    {
        GD_BattlesVO _battlesVO = new GD_BattlesVO();
        _battlesVO.icon = string.Empty;
        _battlesVO.killer = new GD_BattlesVO.GD_BattleMessageVO(talkName +":"+ msg, UnityEngine.Color.white);
        this.AddMessage(_battlesVO);
    }

    /// <summary>
    /// 新增訊息道清單內
    /// </summary>
    private void AddMessage(GD_BattlesVO _battlesVO)
    {
        //檢查訊息清單有沒有溢出
        this.CheckOverflow();
        //將訊息插道清單內
        this.InsertMessage(_battlesVO);
    }

    /// <summary>
    /// 插入訊息道清單內
    /// </summary>
    private void InsertMessage(GD_BattlesVO _battlesVO)
    {
        //進行訊息查表
        U_KillerMessage _message = this.mMessageList.Find(_msg => !_msg.IsVisible);
        //如果訊息清單內沒有可使用的訊息
        if (_message == null)
        {
            //建立訊息
            _message = this.CreateMessage();
        }
        //設定訊息
        _message.SetMessage(_battlesVO, MsgActiveCount + 1);
    }

    /// <summary>
    /// 移除此訊息
    /// </summary>
    private void RemvoeMessage(U_KillerMessage _bmessage)
    {
        // Every message restarts its position tween, not just the one passed in.
        this.PositionUpdate();
    }

    /// <summary>
    /// 檢查是否超出訊息支持量
    /// </summary>
    private void CheckOverflow()
    {
        // Once five or more messages are visible, every entry whose Index is 0 is closed before
        // the new message is inserted.
        if (this.MsgActiveCount >= U_BattleKillMsgManager.MESSAGE_MAX)
        {
            for (int i = 0; i < this.mMessageList.Count; i++)
            {
                if (this.mMessageList[i].Index == 0)
                {
                    this.mMessageList[i].CloseThis();
                }
            }
        }
    }

    /// <summary>
    /// 重新定位位置
    /// </summary>
    private void PositionUpdate()
    {
        for (int i = 0; i < this.mMessageList.Count; i++)
        {
            this.mMessageList[i].TweenStart();
        }
    }

    /// <summary>
    /// 建立訊息視窗
    /// </summary>
    private U_KillerMessage CreateMessage()
    {
        // New instances are created under this manager's RectTransform and kept in the list for
        // reuse. They are wired so that their callback repositions all messages.
        U_KillerMessage msg = uGUITools.AddPrefab(this.RectTrans, this.MessagePrefab).GetComponent<U_KillerMessage>();
        this.mMessageList.Add(msg);
        msg.callback = this.RemvoeMessage;
        return msg;
    }
}
