using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Ixvirex;

/// <summary>
/// Battle emotes on the uGUI HUD: the emote buttons send the chosen emote to the Judge
/// (C2S_UseEmotion, [account, serial, emote id] as EmotionMgr sends it), and each emote the Judge
/// passes on plays over its player's tank. Emotes are forbidden while the own tank is dead or
/// not yet there.
/// </summary>
public class U_BattleExpressionMgr : UGUISingleton<U_BattleExpressionMgr>
{
    public U_ExpressionButton[] Buttons = new U_ExpressionButton[0];
    public GameObject ExpressionHUDPrefab;

    private List<U_ExpressionHUD> mHUDs = new List<U_ExpressionHUD>();

    public bool IsForbid
    {
        get { return MainGame.RefTank == null || MainGame.RefTank.IsDeath; }
    }

    private void Start()
    {
        foreach (U_ExpressionButton button in Buttons)
        {
            button.OnShow += UseExpression;
        }
    }

    private void UseExpression(string expressionId)
    {
        var protocal = new List<object>();
        protocal.Add(Client.Instance.SessionInfo.Account);
        protocal.Add(string.Empty);
        protocal.Add(expressionId);
        GameFlowMgr.Instance.NetworkFooBehaviour.networkView.RPC("C2S_UseEmotion", RPCMode.Server, Utility.ToJson(protocal));
    }

    /// <summary>
    /// An emote of a player without a tank here is dropped. A tank's running emote is replaced.
    /// </summary>
    public void S2C_UseExpression(byte[] raw)
    {
        var protocal = new MemoryStream(raw).ToList();
        string account = protocal.GetStringValue(0, string.Empty);
        string expressionId = protocal.GetStringValue(2, string.Empty);
        Tank tank = GameFlowMgr.GetAssignTank(account);
        if (tank == null || string.IsNullOrEmpty(expressionId))
            return;

        U_ExpressionHUD hud = mHUDs.Find(h => h.IsVisible && h.RefTank == tank);
        if (hud == null)
            hud = mHUDs.Find(h => !h.IsVisible);
        if (hud == null)
        {
            hud = uGUITools.AddPrefab(RectTrans, ExpressionHUDPrefab).GetComponent<U_ExpressionHUD>();
            mHUDs.Add(hud);
        }
        hud.Play(tank, expressionId);
    }
}
