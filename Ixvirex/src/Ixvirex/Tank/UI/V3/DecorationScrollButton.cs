/*
 * Scroll button for decorations that supplies its own sprite names for the default, selected and
 * locked states.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
	public class DecorationScrollButton : StoreItemScrollButton
	{
		public override string BTN_DEFAULT { get { return "painting_btn0"; } }
		public override string BTN_SELECTED { get { return "painting_btn2"; } }
		public override string BTN_LOCK { get { return "painting_btn1"; } }
	}
}
