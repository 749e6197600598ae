/*
 * Runs the lobby's beginner tutorial prompts in a fixed order: daily loss, upgrade, driver, then
 * legion. Each run queues at most one prompt. Each step is a coroutine that decides from play
 * count, account prefs and session info whether its prompt applies. The upgrade and driver steps
 * also send a socket request and wait while the shared mBlocking flag stays set, so that the reply
 * handlers can decide mShowUI. A step that shows its prompt clears mRunNext, which makes Runner
 * skip the later steps; the prompt is queued through UIWaitingOpenManager and drawn by
 * BeginnerTutorialUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.Driver;

using UnityEngine;

public class BeginnerTutorial : MonoBehaviour
{
    /// <summary>
    /// Account pref keys. The day-lose key stores a day of the month, and the others store 1 once
    /// their prompt has been opened.
    /// </summary>
    const string TUTORIAL_DAY_LOSE  = "TUTORIAL_DAY_LOSE";
    const string TUTORIAL_UPGRADE   = "TUTORIAL_UPGRADE";
    const string TUTORIAL_DRIVER    = "TUTORIAL_DRIVER";
    const string TUTORIAL_LEGION    = "TUTORIAL_LEGION";

    /// <summary>
    /// Ids of owned tanks whose garage reply is still pending during the upgrade check.
    /// </summary>
    List<string> mTanks = new List<string>();

    /// <summary>
    /// Shared by the running step and the socket handlers: mBlocking keeps the step waiting, and
    /// mShowUI carries whether its prompt should appear.
    /// </summary>
    bool mShowUI;
    bool mBlocking = true;
    /// <summary>
    /// Cleared by a step that shows its prompt, so Runner stops the chain there.
    /// </summary>
    bool mRunNext = true;

    #region DayLose

    /// <summary>
    /// Read by CheckDailyLose, where the daily-loss prompt applies only while this is false;
    /// DailyLose sets it back to true when it queues the prompt.
    /// </summary>
    public static bool Win = true;

    #endregion

    /// <summary>
    /// Stops any step that is still waiting and unhooks the reply handlers, so a reply that arrives
    /// later no longer reaches this object.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();

        Client.Instance.OnTankOwnInfo        -= Instance_OnTankOwnInfo;
        Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
        Client.Instance.OnGetDriverAllInfo   -= Instance_OnGetDriverAllInfo;
    }

    public void CheckAllTutorial()
    {
        // Play count minus one. For example, a full play count of 3 gives 2, which is enough for
        // the upgrade prompt but not for the driver (3) or legion (5) prompts.
        int playCount = ClientObserver.GetFullGamePlayCount() - 1;

        List<IEnumerator> list = new List<IEnumerator>();
        list.Add(DailyLose());
        list.Add(Upgrade(playCount));
        list.Add(Driver(playCount));
        list.Add(Legion(playCount));

        StartCoroutine(Runner(list));
    }

    /// <summary>
    /// Runs the steps one after another and waits for each to finish. mRunNext is reset before each
    /// step, so only a step that showed its prompt ends the loop.
    /// </summary>
    IEnumerator Runner(List<IEnumerator> list)
    {
        foreach (IEnumerator each in list) {
            mRunNext = true;
            yield return StartCoroutine(each);
            if (!mRunNext) break;
        }
    }

    IEnumerator DailyLose()
    {
        // This step needs no server data, so it never blocks.
        if (CheckDailyLose()) {
            Win = true;

            mBlocking = false;
            mShowUI   = true;
        }
        else {
            mBlocking = false;
            mShowUI   = false;
        }

        while (mBlocking) yield return null;

        ////////////////////

        if (mShowUI) {
            string context = string.Format(dfGuiTools.GetLang("inf125"), Client.Instance.SessionInfo.Nickname);
            string btnText = dfGuiTools.GetLang("btn074");

            ShowUI(context, btnText,
                   () => {
                // Stores only the day of the month, so the check also matches the same day number
                // in a later month.
                AccountPrefs.SetInt(TUTORIAL_DAY_LOSE, DateTime.Today.Day);
            }, () => {
                Lobby2.Instance.SysMenu2.OpenUpgrade();
            });

            mRunNext = false;
        }
    }

    /// <summary>
    /// True only when Win is false, the player is level 5 or higher, and the stored day differs
    /// from today's day of the month; the default of 0 when nothing is stored matches no real day.
    /// </summary>
    public static bool CheckDailyLose()
    {
        return !Win &&
               Client.Instance.SessionInfo.Level >= 5 &&
               !(AccountPrefs.GetInt(TUTORIAL_DAY_LOSE, 0) == DateTime.Today.Day);
    }

    /// <summary>
    /// Applies from playCount 2 while the upgrade prompt has never been opened; the final decision
    /// waits on the tank replies.
    /// </summary>
    IEnumerator Upgrade(int playCount)
    {
        if (playCount >= 2
            && AccountPrefs.GetInt(TUTORIAL_UPGRADE, 0) == 0)
        {
            mBlocking = true;
            mShowUI   = true;

            // The reply reaches Instance_OnTankOwnInfo, which then requests garage data for each
            // owned tank.
            NetworkManager.Instance.WriteSocket("get_tank_own_info");
            Client.Instance.OnTankOwnInfo         += Instance_OnTankOwnInfo;
            Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
        }
        else {
            mBlocking = false;
            mShowUI   = false;
        }

        while (mBlocking) yield return null;
        
        ////////////////////

        Client.Instance.OnTankOwnInfo         -= Instance_OnTankOwnInfo;
        Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;

        if (mShowUI) {
            string context = string.Format(dfGuiTools.GetLang("inf127"), Client.Instance.SessionInfo.Nickname);
            string btnText = dfGuiTools.GetLang("btn074");

            ShowUI(context, btnText,
                   () => {
                // Recorded when the prompt opens rather than when its button is pressed, so a
                // prompt dismissed by the back button still counts as shown.
                AccountPrefs.SetInt(TUTORIAL_UPGRADE, 1);
            }, () => {
                Lobby2.Instance.SysMenu2.OpenUpgrade();
            });

            mRunNext = false;
        }
    }

    IEnumerator Driver(int playCount)
    {
        // Applies from playCount 3 with Recruitment of at least 10 while the driver prompt has
        // never been opened; the driver-list reply decides whether it shows.
        if (playCount >= 3
            && AccountPrefs.GetInt(TUTORIAL_DRIVER, 0) == 0
            && Client.Instance.SessionInfo.Recruitment >= 10)
        {
            mBlocking = true;
            mShowUI   = true;

            NetworkManager.Instance.WriteSocket("get_driver_all_info");
            Client.Instance.OnGetDriverAllInfo += Instance_OnGetDriverAllInfo;
        }
        else {
            mBlocking = false;
            mShowUI   = false;
        }

        while (mBlocking) yield return null;
        Client.Instance.OnGetDriverAllInfo -= Instance_OnGetDriverAllInfo;

        ////////////////////

        if (mShowUI) {
            string context = string.Format(dfGuiTools.GetLang("inf129"), Client.Instance.SessionInfo.Nickname);
            string btnText = dfGuiTools.GetLang("btn076");

            ShowUI(context, btnText,
                   () => {
                AccountPrefs.SetInt(TUTORIAL_DRIVER, 1);
            }, () => {
                Lobby2.Instance.Menu.DriverBtn.DoClick();
            });

            StartCoroutine(ShowDriverFinger());
            
            mRunNext = false;
        }
    }

    /// <summary>
    /// The driver portal may not exist until the prompt's button opens it, so this polls each frame
    /// until it does. The uGUI portal that replaced the DFGUI one has no elite recruit button to
    /// point a finger at, so the prompt alone leads the player there.
    /// </summary>
    IEnumerator ShowDriverFinger()
    {
        while (Ixvirex.Tank.UI.V3.DriverPortal.Instance == null) yield return null;
    }

    IEnumerator Legion(int playCount)
    {
        // Applies from playCount 5 to players whose LegionID is "0"; it needs no reply, so it
        // never blocks.
        if (playCount >= 5
            && AccountPrefs.GetInt(TUTORIAL_LEGION, 0) == 0
            && Client.Instance.SessionInfo.LegionID == "0")
        {
            mBlocking = false;
            mShowUI   = true;
        }
        else {
            mBlocking = false;
            mShowUI   = false;
        }

        while (mBlocking) yield return null;

        ////////////////////

        if (mShowUI) {
            string context = string.Format(dfGuiTools.GetLang("inf128"), Client.Instance.SessionInfo.Nickname);
            string btnText = dfGuiTools.GetLang("btn075");

            ShowUI(context, btnText,
                   () => {
                AccountPrefs.SetInt(TUTORIAL_LEGION, 1);
            }, () => {
                FrontPage.Instance.LegionBtn_Click(null, null);
            });

            mRunNext = false;
        }
    }


    /// <summary>
    /// Queues the prompt under this type instead of opening it now. When the queued action runs,
    /// onOpenUI records the pref, the interactive panel opens, and BeginnerTutorialUI's Close
    /// becomes that panel's close callback.
    /// </summary>
    void ShowUI(string contect, string btnText, Action onOpenUI, Action onClick)
    {
        UIWaitingOpenManager.AddWaitingUI(new KeyValuePair<Type,Action>(typeof(BeginnerTutorial), () => {
            if (onOpenUI != null) onOpenUI();
            Lobby2.Instance.SysMenu2.OpenUserInteractivePanel(true);
            Lobby2.Instance.SysMenu2.SetCloseCallback(BeginnerTutorialUI.Initial(Lobby2.Instance.Panels.UserInteractivePanel, contect, btnText, onClick));
        }));
    }

    #region OnSocket

    /// <summary>
    /// Tracks each owned tank id in mTanks and requests that tank's garage data.
    /// </summary>
    void Instance_OnTankOwnInfo(bool success, Dictionary<string, object> owned, object[] discounts, string errMsg)
    {
        if (success) {
            foreach (var key in owned.Keys) {
                mTanks.Add(key);
                NetworkManager.Instance.WriteSocket("get_garage_tank_number [\"" + key + "\"]");
            }
        }
    }

    /// <summary>
    /// Keeps mShowUI only while every tank seen so far has all four levels at zero. For example,
    /// with two tanks pending, an all-zero first reply leaves one pending and the step keeps
    /// waiting; a second reply with ArmorLv 1 turns mShowUI false, clears the list and ends the
    /// wait.
    /// </summary>
    void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo tank)
    {
        if (success) {
            mTanks.Remove(tank.Id);
            mShowUI = mShowUI && tank.ArmorLv == 0
                              && tank.PowerLv == 0
                              && tank.ReloadLv == 0
                              && tank.SpeedLv == 0;
            if (!mShowUI) mTanks.Clear();
            if (mTanks.Count == 0)
                mBlocking = false;
        }
    }

    /// <summary>
    /// Ends the driver wait whatever the return code. The prompt shows only if no driver in
    /// LobbyData.AllDrivers has rank 3 or higher.
    /// </summary>
    void Instance_OnGetDriverAllInfo(int returnCode, Dictionary<string, object> dict, string errMsg)
    {
        mBlocking = false;
        mShowUI   = !LobbyData.AllDrivers.Exists(d => d.Element.Rank >= 3);
    }

    #endregion
}
