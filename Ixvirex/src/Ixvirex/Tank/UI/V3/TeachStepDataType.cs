namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// Tutorial completion codes the special weapon selector hands to TeachManager.StepEndGoNext:
    /// the steps of the fourth curriculum, and the purchase of weapon 40006 of the second.
    /// </summary>
    public static class TeachStepDataType
    {
        /// <summary>Closing the selector.</summary>
        public const int GUID_DATA_01 = CompleteCode.T4_SUBWEAPON_BACK;
        /// <summary>Picking weapon 40001.</summary>
        public const int GUID_DATA_02 = CompleteCode.T4_SUBWEAPON_40001;
        /// <summary>Buying weapon 40006.</summary>
        public const int GUID_DATA_03 = CompleteCode.T2_BUY_SUB_WEAPON_40006;
        /// <summary>The selector opened from the second slot.</summary>
        public const int GUID_DATA_04 = CompleteCode.T4_SUBWEAPON_SLOT_BTN2;
        /// <summary>Picking weapon 40006.</summary>
        public const int GUID_DATA_05 = CompleteCode.T4_SUBWEAPON_40006;
        /// <summary>Unequipping.</summary>
        public const int GUID_DATA_06 = CompleteCode.T4_SUBWEAPON_UNEQUIP;
        /// <summary>Equipping.</summary>
        public const int GUID_DATA_08 = CompleteCode.T4_SUBWEAPON_EQUIP;
    }
}
