using UnityEngine;

#region Enumerations

/// <summary>
/// Delegate for KeyPress event
/// </summary>
[dfEventCategory("Keyboard Input")]
public delegate void KeyPressHandler( dfControl control, dfKeyEventArgs keyEvent );

#endregion
