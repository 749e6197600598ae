/*
 * Handles server region choice and account lookup before login. Clicking the switch button opens a
 * list of SwitchServerBtn rows. Each row starts blinking and asks its region for the last account
 * used on this device, and one ping then stops all rows and marks the fastest. SelectServer saves
 * the region in the static Location and in PlayerPrefs, updates the flag and label images, and
 * sets the static LINK unless SwitchServerEx has a non-built-in choice active. SwitchServerEx also
 * reads Location and writes LINK. The static coroutines pick a region from recent account times,
 * from the system language, or from the ping.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace Ixvirex.Tank.UI.V3
{
    public class SwitchServer : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key under which SelectServer stores the chosen location as an int.
        /// </summary>
        private const string SWITCH_SERVER_SELECTED = "SWITCH_SERVER_SELECTED";

        public static string LINK = "http://www.tank-server.example/tank/server.inc.php";

        /// <summary>
        /// Starts as TW and is replaced by SelectServer. SwitchServerEx.GetUrl reads it to choose
        /// its built-in URL.
        /// </summary>
        public static PingTester.Location Location = PingTester.Location.TW; // dafult

        public Button SwitchServerBtn;
        public GameObject ServerListPanel;
        public Text InTesting;
        public Button BackBtn;
        public SwitchServerBtn[] ServerBtns;

        // Button interface
        public Image BtnFlag;
        public Image CurFlag;
        public Text BtnText;
        public Text CurText;

        void Start()
        {
            SwitchServerBtn.onClick.AddListener(SwitchServerBtn_Click);
            BackBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                ServerListPanel.SetActive(false);
            });
        }

        void SwitchServerBtn_Click()
        {
            SoundMgr.ClickSound();

            ServerListPanel.SetActive(true);

            // StartBlink runs before the account request because StartBlink calls
            // StopAllCoroutines on the row, which would also stop a request already started there.
            for (int i = 0; i < ServerBtns.Length; i++)
            {
                ServerBtns[i].StartBlink();
                ServerBtns[i].RequestAccountByUUID(); //得到使用過的手機
            }
            Utility.SetActive(InTesting, true);
            PingTester.Ping((PingTester.PingResult pingResult) =>
            {
                for (int i = 0; i < ServerBtns.Length; i++)
                {
                    // Pairs each row with the ping entry of the same Location, and flags that row
                    // as recommended when its entry is the one reported as TheFastest.
                    PingTester.DomainData data = Array.Find<PingTester.DomainData>(pingResult.PingList, (PingTester.DomainData result) =>
                    {
                        return result.Location == ServerBtns[i].Location;
                    });
                    ServerBtns[i].StopBlinkAndShowSpeed(data, pingResult.TheFastest == data);
                }
                Utility.SetActive(InTesting, false);
            });
        }

        public void SelectServer(PingTester.Location location)
        {
            Location = location;

            PlayerPrefs.SetInt(SWITCH_SERVER_SELECTED, (int)location);
            PlayerPrefs.Save();

            SwitchServerEx ex = (SwitchServerEx)FindObjectOfType(typeof(SwitchServerEx));
            // The built-in link is used when no SwitchServerEx exists, when its dropdown is not
            // active in the hierarchy, or when its caption still shows the built-in label;
            // otherwise LINK is left to SwitchServerEx's choice.
            bool selectBuildIn = ex == null || !ex.DropdownList.gameObject.activeInHierarchy || ex.DropdownList.captionText.text == SwitchServerEx.USE_BUILD_IN_SERVER_SWITCH;
            
            // Every location other than TW and RU goes to the default branch, which shows the "OT"
            // flag and uses the TW server link.
            switch (Location)
            {
                case PingTester.Location.TW:
                    UGUISpriteTool.ChangerSprite(BtnFlag, "TW");
                    UGUISpriteTool.ChangerSprite(CurFlag, "TW");
                    BtnText.text = Localization2.GetLang("inf177");
                    CurText.text = Localization2.GetLang("inf177");
                    if (selectBuildIn)
                    {
                        LINK = "http://www.tank-server.example/tank/server.inc.php";
                    }
                    break;
                case PingTester.Location.RU:
                    UGUISpriteTool.ChangerSprite(BtnFlag, "RU");
                    UGUISpriteTool.ChangerSprite(CurFlag, "RU");
                    BtnText.text = Localization2.GetLang("inf178");
                    CurText.text = Localization2.GetLang("inf178");
                    if (selectBuildIn)
                    {
                        LINK = "http://ru501.tank-server.example/tank/server.inc.php";
                    }
                    break;
                default:
                    UGUISpriteTool.ChangerSprite(BtnFlag, "OT");
                    UGUISpriteTool.ChangerSprite(CurFlag, "OT");
                    BtnText.text = Localization2.GetLang("OTHER SERVER");
                    CurText.text = Localization2.GetLang("OTHER SERVER");
                    if (selectBuildIn)
                    {
                        LINK = "http://www.tank-server.example/tank/server.inc.php";
                    }
                    break;
            }
            ServerListPanel.SetActive(false);
        }
        //取得最有可能的地區
        public static IEnumerator RequestRecentAccountByUUID(MonoBehaviour script, Action<AccountData, int> cb)
        {
            // Each flag is set as soon as its callback runs, even when the request failed, so the
            // wait below ends once both regions have answered in any way.
            bool ru = false;
            bool tw = false;
            List<AccountData> accounts = new List<AccountData>();
            script.StartCoroutine(RequestAccountByUUID(PingTester.Location.TW, (AccountData account, string error) =>
            {
                tw = true;
                if (account != null)
                {
                    accounts.Add(account);
                }
            }));
            script.StartCoroutine(RequestAccountByUUID(PingTester.Location.RU, (AccountData account, string error) =>
            {
                ru = true;
                if (account != null)
                {
                    accounts.Add(account);
                }
            }));
            // Polls once per frame until both requests have returned.
            while (!ru || !tw)
            {
                yield return null;
            }
            // Accounts with Time 0 are dropped and are not counted in the number passed to cb.
            List<AccountData> legalAccounts = accounts.FindAll((AccountData a) =>
            {
                return a.Time != 0;
            });
            // cb receives null and 0 when neither region returned an account with a nonzero time.
            if (legalAccounts.Count == 0)
            {
                cb.Invoke(null, 0);
            }
            else
            {
                // The parameters are declared as (b, a), so comparing a to b sorts newest first.
                // For example, times 100 and 250 put the 250 account at index 0.
                legalAccounts.Sort((AccountData b, AccountData a) =>
                {
                    return a.Time.CompareTo(b.Time);
                });
                cb.Invoke(legalAccounts[0], legalAccounts.Count);
            }
        }

        /// <summary>
        /// Calls cb exactly once: with an AccountData on success, with (null, null) when the reply
        /// is not a JSON array or has an empty account, and with (null, error text) when the
        /// request fails.
        /// </summary>
        public static IEnumerator RequestAccountByUUID(PingTester.Location location, Action<AccountData, string> cb)
        {
            string domain = null;
            switch (location)
            {
                case PingTester.Location.TW:
                    domain = "www";
                    break;
                case PingTester.Location.RU:
                    domain = "ru501";
                    break;
                default:
                    domain = "www";
                    DebugHelper.LogError("unknown domain," + location);
                    break;
            }
            // The query carries the device UUID, the app bundle id and a random integer from 0 to
            // 9999 (the upper bound of Random.Range is exclusive for ints).
            string url = string.Format("http://{0}.tank-server.example/tank/last_play_userid.php?machineid={1}&bundleid={2}&rand={3}", domain, Platform.getUUID(), Platform.getAppBundleId(), UnityEngine.Random.Range(0, 10000));
            WWW www = new WWW(url);
            yield return www;

            if (www.error == null)
            {
                JsonReader reader = new JsonReader(www.text);
                // The reply is read by position: 0 account, 1 time, 2 type, 3 nickname, 4 level. A
                // missing position gives the default passed to the getter.
                object[] array = reader.Deserialize() as object[];
                List<object> json = array == null ? null : new List<object>(array);


                if (json != null)
                {
                    string account = json.GetStringValue<object>(0, string.Empty);
                    if (string.IsNullOrEmpty(account))
                    {
                        cb.Invoke(null, null);
                        yield break;
                    }
                    int time = json.GetIntValue<object>(1, 0);
                    int type = json.GetIntValue<object>(2, 0);
                    string nickname = json.GetStringValue<object>(3, string.Empty);
                    string level = json.GetStringValue<object>(4, string.Empty);

                    // Type 1 maps to Trial, 2 to Normal, 3 and 4 to their own login types, and any
                    // other value falls back to Trial.
                    emLoginType loginType = emLoginType.Trial;
                    if (type == 1)
                    {
                        loginType = emLoginType.Trial;
                    }
                    else if (type == 2)
                    {
                        loginType = emLoginType.Normal;
                    }
                    else if (type == 3)
                    {
                        loginType = emLoginType.Facebook;
                    }
                    else if (type == 4)
                    {
                        loginType = emLoginType.Twitter;
                    }
                    else
                    {
                        loginType = emLoginType.Trial;
                    }
                    cb.Invoke(new AccountData { Account = account, Nickname = nickname, Level = level, Location = location, Time = time, LoginType = loginType }, null);
                }
                else
                {
                    cb.Invoke(null, null);
                }
            }
            else
            {
                cb.Invoke(null, www.error);
            }
        }

        /// <summary>
        /// Tries the system language first and pings only when the language gives Unknown; cb is
        /// called once with the result.
        /// </summary>
        public static IEnumerator GetServerFromLanguageSpeed(MonoBehaviour script, Action<PingTester.Location> cb)
        {
            PingTester.Location location = GetServerByLanguage();
            if (location == PingTester.Location.Unknown)
            {
                yield return script.StartCoroutine(GetServerBySpeed((PingTester.Location loc) =>
                {
                    location = loc;
                }));
            }
            cb.Invoke(location);
        }

        static PingTester.Location GetServerByLanguage()
        {
            // Matches by prefix after upper-casing, so "zh-TW" becomes "ZH-TW" and maps to TW, and
            // "ru" maps to RU.
            string localization = Platform.getSystemLanguage().ToUpper();
            if (localization.StartsWith("ZH"))
            {
                return PingTester.Location.TW;
            }
            else if (localization.StartsWith("RU"))
            {
                return PingTester.Location.RU;
            }
            else
            {
                return PingTester.Location.Unknown;
            }
        }

        /// <summary>
        /// Waits frame by frame until the ping callback has passed the fastest location to cb.
        /// </summary>
        static IEnumerator GetServerBySpeed(Action<PingTester.Location> cb)
        {
            bool done = false;
            PingTester.Ping((PingTester.PingResult pingResult) =>
            {
                cb.Invoke(pingResult.TheFastest.Location);
                done = true;
            });
            while (!done)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Holds one parsed reply from the last-played-account lookup; Time orders the accounts by
    /// recency, and 0 excludes an account.
    /// </summary>
    public class AccountData
    {
        public string Account;
        public string Nickname;
        public string Level;
        public PingTester.Location Location;
        public int Time;
        public emLoginType LoginType;
    }
}
