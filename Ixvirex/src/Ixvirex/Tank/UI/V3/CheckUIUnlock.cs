using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// The level each lobby feature opens at, from the cmd_lock_lv reply: a dictionary of
    /// AchievementLink.Link number (as a string) to level, e.g. {"6": 5, "901": 8}. A link the
    /// reply does not name is open at any level.
    /// </summary>
    public static class CheckUIUnlock
    {
        private static readonly Dictionary<int, int> mUnlockLevels = new Dictionary<int, int>();

        public static void Initial(Dictionary<string, object> dict)
        {
            mUnlockLevels.Clear();
            if (dict == null)
                return;
            foreach (var pair in dict)
            {
                int link;
                if (int.TryParse(pair.Key, out link))
                    mUnlockLevels[link] = Utility.ConvertToInt32(pair.Value, 0);
            }
        }

        /// <summary>
        /// True when the player's level reaches the link's unlock level, which comes back in
        /// neededLv. A locked check shows the needed level to the player unless showTip is false.
        /// </summary>
        public static bool CheckUnlock(AchievementLink.Link link, out int neededLv, bool showTip = true)
        {
            if (!mUnlockLevels.TryGetValue((int)link, out neededLv))
                neededLv = 0;
            bool unlocked = Client.Instance.SessionInfo.Level >= neededLv;
            if (!unlocked && showTip)
                LobbyAlertUI.AddMessage(string.Format("LV.{0}", neededLv));
            return unlocked;
        }
    }
}
