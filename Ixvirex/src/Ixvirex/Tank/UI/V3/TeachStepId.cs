namespace Ixvirex.Tank.UI.V3
{
    /// <summary>Tutorial completion codes the mode screens hand to TeachManager.StepEndGoNext.</summary>
    public static class TeachStepId
    {
        /// <summary>The death match button of the fourth curriculum.</summary>
        public const int Start_Battle = CompleteCode.T4_DEATH_MATCH_BTN;
    }
}
