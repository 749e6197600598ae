/*
 * Holds integer codes for tutorial and guide buttons, grouped by a Tn prefix whose number is the
 * hundreds digit, so T4 codes run from 401 to 410 and T11 codes start at 1101. The values are C#
 * constants, so code compiled against them keeps the old numbers until it is rebuilt.
 */
namespace Ixvirex.Tank.UI.V3
{
    public static class CompleteCode
    {
        /// <summary>
        /// RETURN_BTN, T2_RETURN_BTN and T4_RETURN_BTN all equal 1, so a switch cannot hold
        /// separate case labels for them, and a code of 1 cannot tell which of them was meant.
        /// </summary>
        public const int RETURN_BTN = 1;

        public const int T1_LEVEL_REWARD_BTN = 101;
        public const int T1_LEVEL_REWARD_RECEIVE_BTN = 102;
        public const int T1_LEVEL_REWARD_CLOSE_BTN = 103;

        public const int T2_GARAGE_BTN = 201;
        public const int T2_SUB_WEAPON_BTN = 202;
        public const int T2_BUY_SUB_WEAPON_40006 = 203;
        public const int T2_RETURN_BTN = 1;

        /// <summary>
        /// These three carry no T prefix yet take the 104 to 106 range, right after the T1 codes
        /// 101 to 103.
        /// </summary>
        public const int SELECT_SUB_WEAPON_BTN = 104;
        public const int REMOVE_LAST_SUB_WEAPON = 105;
        public const int PICK_SUB_WEAPON_40006 = 106;

        public const int T3_MISSION_BTN = 301;
        public const int T3_ACHIEVEMENT_BTN = 302;
        public const int T3_MISSION_ITEM_BTN = 303;

        public const int T4_REWARD_BTN = 401;
        public const int T4_GET_GIFT_BTN = 402;
        public const int T4_RETURN_BTN = 1;
        public const int T4_DEATH_MATCH_BTN = 403;
        public const int T4_SUBWEAPON_SLOT_BTN2 = 404;
        public const int T4_SUBWEAPON_40001 = 405;
        public const int T4_SUBWEAPON_UNEQUIP = 406;
        public const int T4_SUBWEAPON_40006 = 407;
        public const int T4_SUBWEAPON_EQUIP = 408;
        public const int T4_SUBWEAPON_BACK = 409;
        public const int T4_GARAGE_BATTLE_BTN = 410;

        public const int T5_NEW_USER_BONUS_BTN = 501;
        public const int T5_NEW_USER_BONUS_RECEIVE_BTN = 502;
        public const int T5_NEW_USER_BONUS_CLOSE_BTN = 503;

        /// <summary>
        /// The 600 range has no T prefix; its five codes run from 601 to 605.
        /// </summary>
        public const int MONEY_BTN = 601;
        public const int CREW_BTN = 602;
        public const int RECRUIT_BTN = 603;
        public const int RECRUIT_SUBMIT_BTN = 604;
        public const int RECRUIT_END = 605;

        public const int T11_EXPERIENCE_MODE_BTN = 1101;
        public const int T11_EXP_LEVEL_1_BTN = 1102;
    }
}
