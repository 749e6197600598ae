/// <summary>
/// Holds string names of UI buttons and elements, grouped into regions for the tank helper,
/// level-up rewards and the new-user bonus. Many names line up with constants in CompleteCode, such
/// as GARAGE_BTN with T2_GARAGE_BTN and SUBWEAPON_40006 with T4_SUBWEAPON_40006, though nothing in
/// this class links the two. Any lookup or comparison against these strings is exact and
/// case-sensitive, so the text in each value matters, not the constant's name. Being C# constants,
/// the values are copied into every assembly compiled against them, so a changed value takes effect
/// there only after that code is rebuilt.
/// </summary>
public static class Tags
{
    public const string HOME_BTN = "HomeBtn";
    public const string GARAGE_BTN = "GarageBtn";
    public const string SUB_WEAPON_BTN = "SubWeaponBtn";
    public const string BUY_SUB_WEAPON_40006 = "BuySubWeapon40006";
    public const string SELECT_SUB_WEAPON_BTN = "SelectSubWeaponBtn";
    public const string REMOVE_LAST_SUB_WEAPON = "RemoveLastSubWeapon";
    public const string PICK_SUB_WEAPON_40006 = "PickSubWeapon40006";
    public const string SUBWEAPON_SLOT_BTN2 = "SubWeaponSlotBtn2";
    public const string GARAGE_BATTLE_BTN = "GarageBattleBtn";
    public const string MISSION_BTN = "MissionBtn";
    public const string ACHIEVEMENT_BTN = "AchievementBtn";
    public const string MISSION_ITEM_BTN = "MissionItem";
    public const string REWARD_CLOSE_BTN = "RewardCloseBtn";
    public const string SIDE_BTN = "SideBtn";
    public const string REWARD_BTN = "RewardBtn";
    public const string GET_GIFT_BTN = "GetGiftBtn";
    public const string INBOX_RETURN_BTN = "InboxReturnBtn";
    public const string DEATH_MATCH_BTN = "DeathMathcMode";
    public const string EXPERIENCE_MODE_BTN = "ExperienceMode";
    public const string EXP_LEVEL_1_BTN = "ExpLevel1Btn";
    public const string MONEY_BTN = "MoreMoneyBtn";
    public const string CREW_BTN = "CrewBtn";
    public const string RECRUIT_BTN = "RecruitBtn";
    public const string RECRUIT_SUBMIT_BTN = "RecruitSubmitBtn";
    public const string MISSION_RETURN_BTN = "MissionReturnBtn";

    #region Helper
    #region Tank
    public const string SUBWEAPON_40001 = "SubWeapon_40001";
    public const string SUBWEAPON_UNEQUIP_BTN = "SbSelector_UnEquipBtn";
    public const string SUBWEAPON_40006 = "SubWeapon_40006";
    public const string SUBWEAPON_EQUIP_BTN = "SbSelector_EquipBtn";
    public const string SUBWEAPON_BACK_BTN = "SbSelector_BackBtn";

    #region 升等獎勵
    /// <summary>
    /// Main Ui升等獎勵按钮
    /// </summary>
    public const string LEVEL_REWARD_BTN = "LevelReward_Btn";
    /// <summary>
    /// Main Ui升等獎勵領取按钮
    /// </summary>
    public const string LEVEL_REWARD_RECEIVE_BTN = "LevelReward_ReceiveBtn";
    /// <summary>
    /// Main Ui升等獎勵按钮  
    /// </summary>
    public const string LEVEL_REWARD_CLOSE_BTN = "LevelReward_CloseBtn";
    #endregion
    #endregion

    #region NewUserBonus
    /// <summary>
    /// Main Ui新手登入按鈕
    /// </summary>
    public const string NEW_USER_BONUS_BTN = "NewUserBonus_Btn";
    /// <summary>
    /// Main Ui新手登入獎勵領取按钮
    /// </summary>
    public const string NEW_USER_BONUS_RECEIVE_BTN = "NewUserBonus_ReceiveBtn";
    /// <summary>
    /// Main Ui新手登入按钮  
    /// </summary>
    public const string NEW_USER_BONUS_CLOSE_BTN = "NewUserBonus_CloseBtn";
    #endregion

    #endregion
}
