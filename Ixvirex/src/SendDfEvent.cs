/*
 * Forwards clicks and mouse presses on one control to another. The target's own handlers for these
 * events mark each event as used.
 */
using UnityEngine;

public class SendDfEvent : MonoBehaviour 
{
	public dfControl Control;
	public dfControl Target;
	
	void Start()
	{
		Control.Click += Control_Click;
		Control.MouseDown += Control_MouseDown;
		Control.MouseUp += Control_MouseUp;
		
		// These handlers run for events forwarded from Control as well as for direct input on
		// Target.
		Target.Click += Target_Action;
		Target.MouseDown += Target_Action;
		Target.MouseUp += Target_Action;
	}
	
	void Control_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Target.OnClick(mouseEvent);
	}
	
	void Control_MouseDown(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Target.OnMouseDown(mouseEvent);
	}
	
	void Control_MouseUp(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Target.OnMouseUp(mouseEvent);
	}
	
	void Target_Action(dfControl control, dfMouseEventArgs mouseEvent)
	{
		mouseEvent.Use();
	}
}
