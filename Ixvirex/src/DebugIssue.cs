using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using JsonFx.Json;
using UnityEngine;
/// <summary>
/// 遊戲中的問題回報類別
/// <br>另外有 DebugWindow 為問題分析類別，所以有 DebugIssue</br>
/// </summary>
public sealed class DebugIssue
{
    HashSet<string> mSendMessage = new HashSet<string>();

    /// <summary>
    /// 單例實例
    /// </summary>
    public static DebugIssue Instance { get; private set; }

    static DebugIssue()
    {
        Instance = new DebugIssue();
    }

    /// <summary>
    /// constructor
    /// </summary>
    public DebugIssue()
    {
    }

    /// <summary>
    /// 清除已經回報記錄
    /// </summary>
    public void ClearRecord()
    {
        mSendMessage.Clear();
    }

    /// <summary>
    /// 回報問題
    /// 內部使用
    /// </summary>
    /// <param name="message"></param>
    public void LogToIssue(string message)
    {
        // Coroutines run on AssetLibrary.Instance because this class is not a MonoBehaviour.
        AssetLibrary.Instance.StartCoroutine(LogToIssueRoutine(message,string.Empty));
    }

    /// <summary>
    /// 回報問題
    /// 會連同 - ex.Message, ex.StackTrace
    /// </summary>
    /// <param name="issueKey"></param>
    /// <param name="ex"></param>
    public void TraceIssue(string issueKey, Exception ex = null)
    {
        string exDetail = string.Empty;
        if(null != ex)
        {
            exDetail = ex.Message + System.Environment.NewLine + ex.StackTrace;
        }
        AssetLibrary.Instance.StartCoroutine(LogToIssueRoutine(issueKey, exDetail));
    }

    /// <summary>
    /// 回報問題
    /// </summary>
    /// <param name="issueKey"></param>
    /// <param name="issueValue"></param>
    public void TraceIssue(string issueKey, string issueValue)
    {
        AssetLibrary.Instance.StartCoroutine(LogToIssueRoutine(issueKey, issueValue));
    }

    /// <summary>
    /// 回應時使用 取得回應資訊文字
    /// </summary>
    /// <param name="keyMessage"></param>
    /// <param name="valueMessage"></param>
    /// <returns></returns>
    private string GetContentJsonObj(string keyMessage,string valueMessage)
    {
        Dictionary<string, object> final = new Dictionary<string, object>();
        final.Add("key", keyMessage);
        if(!string.IsNullOrEmpty(valueMessage))
        {
            final.Add("value", valueMessage);
        }
        // "room_id" is added here and may be replaced by the in-game branch below. When both
        // conditions hold, the in-game value is kept.
        if (null != GameFlowMgr.Instance && !string.IsNullOrEmpty(Judge.Instance.RoomId))
        {
            final.Add("room_id", Judge.Instance.RoomId);
        }
        final.Add("client_ver", Platform.getAppVersion());
        final.Add("account", Client.Instance.SessionInfo.Account);
        if(SceneMgr.InGame)
        {
            final["room_id"] = UGUISingleton<U_GameInfoUI>.Instance.BattleSession.text;
            final.Add("judge_ver", MainGame.JudgeVersion);
        }
        return JsonWriter.Serialize(final); // JSON object serialized
    }

    /// <summary>
    /// 回報問題 已經回報的 key 不再回報，因此不會一直請求 api
    /// </summary>
    /// <param name="keyMessage"></param>
    /// <param name="valueMessage"></param>
    /// <returns></returns>
    IEnumerator LogToIssueRoutine(string keyMessage,string valueMessage)
    {
        // Each key is reported only once per session until ClearRecord. The key is recorded before
        // the request, so a failed send is not retried.
        if (mSendMessage.Contains(keyMessage))
            yield break;

        mSendMessage.Add(keyMessage);

        WWWForm form = new WWWForm();
        string base64Str = string.Empty;
        string jsonStr = GetContentJsonObj(keyMessage,valueMessage);

        byte[] raw = System.Text.Encoding.UTF8.GetBytes(jsonStr);
        // The JSON payload is sent as UTF-8 bytes encoded in Base64, in the form field "content".
        base64Str = Convert.ToBase64String(raw);

        form.AddField("content", base64Str);
        form.AddField("type", 2);
        WWW www = new WWW("http://www.ixvirex.example/tank/tank_client_detail.php", form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            DebugWindow.Instance.Log(DebugWindow.Debugger.None, "Success Send Log: " + keyMessage);
        }
        else
        {
            DebugWindow.Instance.Log(DebugWindow.Debugger.UnityError, "Failed Send Log: " + keyMessage);
        }

    }
}
