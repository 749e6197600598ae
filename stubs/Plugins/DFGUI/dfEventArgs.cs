// Replacement for DFGUI: the event argument classes and the dfEventCategory attribute.
using System;
using UnityEngine;

/// <summary>Names the group an event delegate belongs to; it only labels.</summary>
[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
public class dfEventCategoryAttribute : Attribute
{
	public string Category { get; private set; }
	public dfEventCategoryAttribute(string category) { Category = category; }
}

public class dfControlEventArgs
{
	/// <summary>The control the event started on.</summary>
	public dfControl Source { get; internal set; }
	public bool Used { get; private set; }

	public dfControlEventArgs(dfControl source) { Source = source; }

	/// <summary>Marks the event handled, so it goes no further up the controls.</summary>
	public void Use() { Used = true; }
}

public class dfMouseEventArgs : dfControlEventArgs
{
	public dfMouseButtons Buttons { get; private set; }
	public int Clicks { get; private set; }
	public Vector2 Position { get; private set; }
	public Vector2 MoveDelta { get; set; }
	public float WheelDelta { get; private set; }

	public dfMouseEventArgs(dfControl source) : base(source) { }

	public dfMouseEventArgs(dfControl source, dfMouseButtons buttons, int clicks, Vector2 position, float wheelDelta) : base(source)
	{
		Buttons = buttons;
		Clicks = clicks;
		Position = position;
		WheelDelta = wheelDelta;
	}
}

public class dfFocusEventArgs : dfControlEventArgs
{
	/// <summary>The control that had the focus before.</summary>
	public dfControl LostFocus { get; private set; }
	/// <summary>The control that has the focus now.</summary>
	public dfControl GotFocus { get; private set; }

	public dfFocusEventArgs(dfControl source, dfControl lostFocus, dfControl gotFocus) : base(source)
	{
		LostFocus = lostFocus;
		GotFocus = gotFocus;
	}
}

public class dfDragEventArgs : dfControlEventArgs
{
	public dfDragDropState State { get; set; }
	public object Data { get; set; }
	public Vector2 Position { get; set; }
	public dfControl Target { get; set; }

	public dfDragEventArgs(dfControl source) : base(source) { }
}

public class dfKeyEventArgs : dfControlEventArgs
{
	public KeyCode KeyCode { get; set; }
	public char Character { get; set; }

	public dfKeyEventArgs(dfControl source, KeyCode key, char character) : base(source)
	{
		KeyCode = key;
		Character = character;
	}
}
