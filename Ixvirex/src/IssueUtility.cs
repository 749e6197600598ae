/*
 * Turns issue codes into fixed description text, packs extra arguments into one bracketed string,
 * and passes both to GoogleTracker. IssueDL first works out an IP from a URL on a worker thread,
 * then hands the result to IssueIP through UnityThreadHelper.Dispatcher. Every public method is
 * Conditional on SUPPORT_GAME_ISSUE, so the compiler drops calls from any file that does not
 * define that symbol itself.
 */
#define SUPPORT_GAME_ISSUE
#define SUPPORT_GAME_ANALYTICS

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using UnityThreading;

public static class IssueUtility {
    /// <summary>
    /// Must spell the symbol exactly as the #define does, because the Conditional attributes below
    /// use this constant as the symbol name.
    /// </summary>
    private const string SUPPORT_GAME_ISSUE = "SUPPORT_GAME_ISSUE";

    /// <summary>
    /// An IssueCode that has no entry here does not fail; it reports the fallback text from
    /// GetErrorTypeText.
    /// </summary>
    private static readonly Dictionary<IssueCode, string> ISSUE_DICT = new Dictionary<IssueCode, string> {
        { IssueCode.test, "錯誤測試" },

        { IssueCode.dl_csv_fail, "csv下載失敗" },
        { IssueCode.dl_table_fail, "表格下載失敗" },
        { IssueCode.dl_ab_fail, "資源包下載失敗" },
        { IssueCode.request_location_fail, "取得下載路徑失敗" },
    };

    private static readonly Dictionary<GameIssueCode, string> GAME_ISSUE_DICT = new Dictionary<GameIssueCode, string> {
        { GameIssueCode.test, "錯誤測試" },

        { GameIssueCode.respawn, "坦克復活錯誤" },
        { GameIssueCode.killer, "坦克被擊殺 出現錯誤 Killer Is Null" },
        { GameIssueCode.startGame, "遊戲開始時間出現錯誤" },
        { GameIssueCode.takedamage, "坦克受到攻擊時 找不到 IFire(開火目標)" },
        { GameIssueCode.takedamagedie, "被擊殺時 找不到 IFire(開火目標)" },
        { GameIssueCode.battlealertmanager, "找不到擊殺自己的坦克" },
    };

    [Conditional(SUPPORT_GAME_ISSUE)]
    public static void IssueDL(IssueCode code, string url, params string[] args) {
        UnityThreadHelper.EnsureHelper();
        // The host lookup runs on a worker thread, and GoogleTracker is reached only through
        // Dispatch, never from this thread.
        UnityThreadHelper.CreateThread(t => {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute)) {
                string host = NetTools.GetHost(url);
                string ip = NetTools.GetHostEntry(host);

                UnityThreadHelper.Dispatcher.Dispatch(() => {
                    IssueIP(code, ip, args);
                });
            } else {
                IPAddress ip;

                if (IPAddress.TryParse(url, out ip)) {
                    string sIp = ip.ToString();

                    UnityThreadHelper.Dispatcher.Dispatch(() => {
                        IssueIP(code, sIp, args);
                    });
                } else {
                    UnityThreadHelper.Dispatcher.Dispatch(() => {
                        IssueIP(code, "unknow", args);
                    });
                }
            }
        });
    }

    [Conditional(SUPPORT_GAME_ISSUE)]
    public static void IssueIP(IssueCode code, string ip, params string[] errList) {
        GoogleTracker.IssueDL(GetErrorTypeText(ISSUE_DICT, code), ip, ConnectArg(errList));
    }

    [Conditional(SUPPORT_GAME_ISSUE)]
    public static void Issue(IssueCode code, params string[] errList) {
        GoogleTracker.Issue(GetErrorTypeText(ISSUE_DICT, code), ConnectArg(errList));
    }

    [Conditional(SUPPORT_GAME_ISSUE)]
    public static void GameIssue(GameIssueCode code, params string[] errList) {
        GoogleTracker.GameIssue(GetErrorTypeText(GAME_ISSUE_DICT, code), ConnectArg(errList));
    }

    /// <summary>
    /// For {"a","b"} this returns "[a][b]", and an empty array gives "". A null array throws in the
    /// foreach.
    /// </summary>
    static string ConnectArg(string[] errList) {
        StringBuilder sb = new StringBuilder();

        foreach (var err in errList) {
            sb.AppendFormat("[{0}]", err);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Both dictionaries share this lookup. Any code missing from the given dictionary returns the
    /// same fixed fallback string.
    /// </summary>
    static string GetErrorTypeText<T>(Dictionary<T, string> dict, T code) where T : struct {
        string err;
        if (dict.TryGetValue(code, out err)) {
            return err;
        }

        return "Unknow GameIssueCode";
    }

    #region Enum
    /// <summary>
    /// Each new member needs a matching dictionary entry, or it reports the fallback text.
    /// </summary>
    public enum GameIssueCode {
        test,

        respawn,
        killer,
        startGame,
        takedamage,
        takedamagedie,
        battlealertmanager,
    }

    public enum IssueCode {
        test,

        dl_csv_fail,
        dl_table_fail,
        dl_ab_fail,
        request_location_fail,
    }
    #endregion
}
