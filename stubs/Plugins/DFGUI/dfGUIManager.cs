// Replacement for DFGUI: dfGUIManager (the root of a UI, focus, GUI coordinates), IDFControlHost, dfGUICamera, dfInputManager.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Anything new controls can be instantiated under: the manager and every control.</summary>
public interface IDFControlHost
{
	dfControl AddPrefab(GameObject prefab);
}

/// <summary>
/// The root of a UI. GUI coordinates have their origin at the top left, y pointing down, and are
/// scaled so that the screen is FixedHeight pixels high.
/// </summary>
public class dfGUIManager : MonoBehaviour, IDFControlHost
{
	public int FixedHeight = 768;
	public float UIScale = 1f;

	/// <summary>The control that has the input focus, in any manager.</summary>
	public static dfControl ActiveControl { get; private set; }

	public Camera RenderCamera
	{
		get
		{
			Camera camera = GetComponentInChildren<Camera>();
			return camera != null ? camera : Camera.main;
		}
	}

	/// <summary>Screen pixels per GUI pixel.</summary>
	internal float GuiToScreenScale
	{
		get { return Screen.height > 0 ? Screen.height / (FixedHeight * UIScale) : 1f; }
	}

	public dfControl AddPrefab(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab, transform);
		dfControl control = go.GetComponent<dfControl>();
		return control != null ? control : go.AddComponent<dfPanel>();
	}

	/// <summary>The GUI size of the whole screen.</summary>
	public Vector2 GetScreenSize()
	{
		float scale = GuiToScreenScale;
		return new Vector2(Screen.width / scale, Screen.height / scale);
	}

	/// <summary>Screen pixels (origin bottom left) to GUI pixels (origin top left).</summary>
	public Vector2 ScreenToGui(Vector2 screenPosition)
	{
		float scale = GuiToScreenScale;
		return new Vector2(screenPosition.x / scale, (Screen.height - screenPosition.y) / scale);
	}

	/// <summary>Where a point of the world shows on the GUI, seen through the main camera.</summary>
	public Vector2 WorldPointToGUI(Vector3 worldPoint)
	{
		Camera camera = Camera.main;
		if (camera == null) return Vector2.zero;
		return ScreenToGui(camera.WorldToScreenPoint(worldPoint));
	}

	/// <summary>
	/// Moves the focus: the old control gets LostFocus and each control above it that no longer
	/// holds the focus LeaveFocus; the new one gets GotFocus and each control above it that did not
	/// hold the focus before EnterFocus.
	/// </summary>
	internal static void SetFocus(dfControl control)
	{
		dfControl previous = ActiveControl;
		if (previous == control) return;
		ActiveControl = control;
		if (previous != null)
		{
			previous.OnLostFocus(new dfFocusEventArgs(previous, previous, control));
			for (dfControl c = previous; c != null; c = c.Parent)
				if (control == null || !c.Contains(control)) c.OnLeaveFocus(new dfFocusEventArgs(c, previous, control));
		}
		if (control != null)
		{
			control.OnGotFocus(new dfFocusEventArgs(control, previous, control));
			for (dfControl c = control; c != null; c = c.Parent)
				if (previous == null || !c.Contains(previous)) c.OnEnterFocus(new dfFocusEventArgs(c, previous, control));
		}
	}
}

/// <summary>Marks the camera a UI renders with.</summary>
public class dfGUICamera : MonoBehaviour
{
}

public class dfInputManager : MonoBehaviour
{
	/// <summary>Controls the game lets take input while others are blocked; kept across screens until cleared.</summary>
	public static List<dfControl> PrivilegeControls = new List<dfControl>();
}
