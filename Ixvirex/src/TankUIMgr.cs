using System;
using UnityEngine;

/// <summary>
/// The DFGUI battle HUD on the tank input object: its panels (the centre panel for emotes, the
/// panel that tutorial prompts are added to, the modal panel of announcements and results) and
/// the HUD parts, each initialised once the player's own tank exists.
/// </summary>
public class TankUIMgr : MonoSingleton<TankUIMgr>
{
    /// <summary>
    /// The modal panel over the HUD: a dimming overlay and a close button.
    /// </summary>
    [Serializable]
    public class UserInterActivePanel
    {
        public dfPanel ThisPanel;
        public dfSprite OverlaySprite;
        public dfButton CloseBtn;
    }

    public UserInterActivePanel UserInterActive = new UserInterActivePanel();
    public dfPanel CenterF;
    public dfPanel CompletePanel;
    public TankUIBase[] UIs = new TankUIBase[0];

    private bool mInitialized;

    private void Update()
    {
        if (!mInitialized && MainGame.RefTank != null)
        {
            mInitialized = true;
            foreach (TankUIBase ui in UIs)
            {
                ui.Initial();
            }
        }
    }
}
