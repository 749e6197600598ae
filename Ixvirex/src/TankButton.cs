/*
 * Overrides ScrollButton's three state names with fixed strings for the default, selected and
 * locked states.
 */
using UnityEngine;

public class TankButton : ScrollButton {
	
	public override string BTN_DEFAULT {
		get {
			return "btn1";
		}
	}
	
	public override string BTN_SELECTED {
		get {
			return "btn2";
		}
	}
	
	public override string BTN_LOCK {
		get {
			return "btn3";
		}
	}
}
