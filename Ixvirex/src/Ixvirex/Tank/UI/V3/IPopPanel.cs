namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// UI面板 統一管理的狀態
    /// </summary>
    public interface IPopPanel
    {
        /// <summary>
        /// UI ID
        /// </summary>
        global::UIEnum.UI UID { get; }

        /// <summary>
        /// UI介面 _fadeSprite_Fadein ，需要資料，透過 args
        /// </summary>
        /// <param name="args"></param>
        void OpenPopUI(bool isPush, params object[] args);

        /// <summary>
        /// UI介面 _fadeSprite_Fadeout
        /// </summary>
        void ClosePopUI();
    }
}
