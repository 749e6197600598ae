using UnityEngine;

#region Animation event delegates

/// <summary>
/// Delegate type for tween animation events
/// </summary>
/// <param name="sender">The <see cref="dfTweenPlayableBase"/> that is sending the notification</param>
[dfEventCategory( "Animation Events" )]
public delegate void TweenNotification( dfTweenPlayableBase sender );

#endregion

// ||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||

#region Mouse input events

/// <summary>
/// Delegate for mouse events
/// </summary>
[dfEventCategory("Mouse Input")]
public delegate void MouseEventHandler( dfControl control, dfMouseEventArgs mouseEvent );

#endregion

// ||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||

#region Gesture events

/// <summary>
/// Delegate raised by a gesture recognizer
/// </summary>
public delegate void dfGestureEventHandler<T>( T gesture ) where T : dfGestureBase;

#endregion

// ||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||

#region Property notification events

/// <summary>
/// Delegate raised whenever a property value has changed
/// </summary>
[dfEventCategory("Properties")]
public delegate void PropertyChangedEventHandler<T>( dfControl control, T value );

// The parameters for this event delegate are as follows:
// 
// object SENDER: The IObservableValueSource object that is sending the notification
// T VALUE: The new value that the property has been changed to

/// <summary>
/// Delegate raised whenever an observable value has changed (See TrackedProperty)
/// </summary>
[dfEventCategory("Properties")]
public delegate void ValueChangedEventHandler<T>( object sender, T value );

#endregion
