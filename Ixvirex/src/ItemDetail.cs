/*
 * Singleton popup that shows an item's description inside the lobby's user-interactive panel.
 * OpenDeatail loads the prefab on first use, shows the panel and close button and brings them to
 * the front, fills the text and registers for back-key handling. Close runs from the close sprite,
 * the back key or the returned delegate, and it hides the popup and unregisters it.
 */
using UnityEngine;

public class ItemDetail : MonoSingleton<ItemDetail> ,IBackClickHandler
{
    public dfPanel ThisPanel;
    public dfLabel DetailLabel;
    public dfSprite ClosePanel;
    /// <summary>
    /// When set, Close also hides the shared user-interactive panel.
    /// </summary>
    bool mIsCloseUserInteractive;


    protected override void Awake()
    {
        base.Awake();
        // The close sprite takes the same path as the back key.
        ClosePanel.Click += (df, e) => { OnBackClick();  };
    }

    public static System.Func<bool> OpenDeatail(string itemId, bool closeUserInteractive= false)
    {
        if (ItemDetail.Instance == null && Lobby2.Instance != null)
        {
            // Adding the prefab creates the Instance that the following lines use.
            Lobby2.Instance.Panels.UserInteractivePanel.AddPrefab(Resources.Load("Prefab/Lobby/ItemDetailPanel") as GameObject);
        }
        Lobby2.Instance.Panels.UserInteractivePanel.Show();
        ItemDetail.Instance.mIsCloseUserInteractive = closeUserInteractive;
        ItemDetail.Instance.ThisPanel.BringToFront();
        ItemDetail.Instance.SetInfo(itemId);
        Lobby2.Instance.Panels.UserInteractivePanelCloseBtn.Show();
        Lobby2.Instance.Panels.UserInteractivePanelCloseBtn.BringToFront();
        BackClickHandler.Register(ItemDetail.Instance);
        // The caller gets Close as a delegate so it can dismiss the popup later.
        return ItemDetail.Instance.Close;
    }

    public bool OnBackClick()
    {
        return Close();
    }

    void SetInfo(string itemId)
    {
        ThisPanel.Show();
        // Text comes from the language table under the item ID plus "i", so ID "sword" reads key
        // "swordi".
        DetailLabel.Text = dfGuiTools.GetLang(itemId + "i");
    }

    public  bool Close()
    {
        ThisPanel.Hide();
        BackClickHandler.Remove(ItemDetail.Instance);
        if (mIsCloseUserInteractive)
        {
            Lobby2.Instance.Panels.UserInteractivePanel.Hide();
        }
        return true;
    }
}
