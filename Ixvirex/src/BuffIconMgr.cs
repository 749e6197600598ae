using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The buff icons of the player's own tank on the DFGUI HUD: one sprite ("icon_" + buff id) per
/// buff shown, removed when the buff ends.
/// </summary>
public class BuffIconMgr : MonoBehaviour
{
    public static BuffIconMgr Instance { get; private set; }

    public dfPanel IconPanel;

    private Dictionary<string, dfSprite> mIcons = new Dictionary<string, dfSprite>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// A buff already shown is left as it is.
    /// </summary>
    public void AddBuff(string buffId)
    {
        if (mIcons.ContainsKey(buffId))
            return;

        dfSprite icon = IconPanel.AddControl<dfSprite>();
        icon.SpriteName = "icon_" + buffId;
        mIcons.Add(buffId, icon);
    }

    public void CloseBuffID(string buffId)
    {
        dfSprite icon;
        if (mIcons.TryGetValue(buffId, out icon))
        {
            mIcons.Remove(buffId);
            Destroy(icon.gameObject);
        }
    }
}
