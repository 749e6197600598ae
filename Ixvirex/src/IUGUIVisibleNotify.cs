using UnityEngine;

/// <summary>
/// Item 是否可見 通知
/// </summary>
public partial interface IUGUIVisibleNotify
{
    /// <summary>
    /// This is called with false as well as true, so implementers must handle both changes.
    /// </summary>
    void OnVisible(bool isVisible);
}
