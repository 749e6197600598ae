/*
 * Offers a debug dropdown of alternative servers that overrides SwitchServer.LINK. TryOpen shows
 * it only when an instance exists and DebugWindow.Unlocked is set, then restores the saved choice.
 * Every selection saves its index to PlayerPrefs and recomputes LINK from the caption text. The
 * first option is renamed to the built-in label, which SwitchServer.SelectServer checks before
 * writing LINK itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SwitchServerEx : MonoBehaviour
    {
        public const string USE_BUILD_IN_SERVER_SWITCH = "使用內建選項";
        private const string SERVER_INDEX = "SwitchServerEx_SERVER_INDEX";

        public Dropdown DropdownList;

        public static void TryOpen()
        {
            SwitchServerEx ex = (SwitchServerEx)FindObjectOfType(typeof(SwitchServerEx));

            if (ex && DebugWindow.Unlocked)
            {
                Utility.SetActive(ex.DropdownList, true);
                ex.LoadFromPlayerPref();
            }
        }

        void Awake()
        {
            // Renaming option 0 and the caption lets GetUrl and SwitchServer recognize the
            // built-in choice by text; an empty option list skips this.
            if (DropdownList.options.Count > 0)
            {
                DropdownList.options[0].text = USE_BUILD_IN_SERVER_SWITCH;
                DropdownList.captionText.text = USE_BUILD_IN_SERVER_SWITCH;
            }
        }

        void Start()
        {
            DropdownList.onValueChanged.AddListener((int index) =>
            {
                PlayerPrefs.SetInt(SERVER_INDEX, index);
                SwitchServer.LINK = GetUrl();
            });
        }

        /// <summary>
        /// Clamps the stored index to the list, so a saved 12 with 5 options selects index 4.
        /// Setting value raises onValueChanged only when it changes, so LINK is also set here
        /// directly.
        /// </summary>
        void LoadFromPlayerPref()
        {
            int index = PlayerPrefs.GetInt(SERVER_INDEX, 0);
            DropdownList.value = Mathf.Min(DropdownList.options.Count - 1, index);
            SwitchServer.LINK = GetUrl();
        }


        /// <summary>
        /// Chooses the URL by the caption text rather than the index. The built-in choice follows
        /// SwitchServer.Location, giving the TW server for TW and the RU server for any other
        /// location. An unmatched caption falls to the default link.
        /// </summary>
        string GetUrl()
        {
            switch (DropdownList.captionText.text)
            {
                case USE_BUILD_IN_SERVER_SWITCH:
                    if (SwitchServer.Location == PingTester.Location.TW)
                    {
                        return "http://www.tank-server.example/tank/server.inc.php";
                    }
                    else
                    {
                        return "http://ru501.tank-server.example/tank/server.inc.php";
                    }
                case "TesterA":
                    return "http://tester-a.test.example/tank/server.inc.php?test=tester_a";
                case "TesterATable":
                    return "http://tester-a.test.example/tank/server.inc.php?test=tester_a_table";
                case "TesterB":
                    return "http://tester-b.test.example/tank/server.inc.php?test=tester_b";
                case "TesterB_PM":
                    return "http://tester-b.test.example/tank/server.inc.php?test=tester_b_pm";
                case "TesterB_PM2":
                    return "http://tester-b.test.example/tank/server.inc.php?test=tester_b_pm2";
                case "TesterC":
                    return "http://tester-c.test.example/tank/server.inc.php?test=tester_c";
                case "TesterC2":
                    return "http://tester-c.test.example/tank/server.inc.php?test=tester_c2";
                case "TesterD":
                    return "http://tester-d.test.example/tank/server.inc.php?test=tester_d";
                case "TesterE":
                    return "http://tester-a.test.example/tank/server.inc.php?test=tester_e";
                case "TesterF":
                    return "http://tester-a.test.example/tank/server.inc.php?test=tester_f";
                case "TesterG":
                    return "http://tester-a.test.example/tank/server.inc.php?test=tester_g";
                case "TesterH":
                    return "http://tester-a.test.example/tank/server.inc.php?test=tester_h";
                case "TesterI":
                    return "http://tester-a.test.example/tank/server.inc.php?test=tester_i";
                case "TesterJ":
                    return "http://tester-a.test.example/tank/server.inc.php?test=tester_j";

                case "Taiwan":
                    return "http://www.tank-server.example/tank/server.inc.php";
                case "Russian":
                    return "http://ru501.tank-server.example/tank/server.inc.php";
                case "Ixvirex":
                default:
                    return "http://www.tank-server.example/tank/server.inc.php";
            }
        }
    }
}
