// Replacement for DFGUI: dfControl, the base of every widget (state, hierarchy, focus, input events).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public delegate void DragEventHandler(dfControl control, dfDragEventArgs dragEvent);
public delegate void FocusEventHandler(dfControl control, dfFocusEventArgs args);
public delegate void ChildControlEventHandler(dfControl container, dfControl child);

/// <summary>
/// A widget: holds its state and raises its events; nothing is drawn. Its position lives in the
/// transform (RelativePosition is the local position in pixels with y pointing down), its
/// visibility is the GameObject's active flag, and its z-order is the sibling order.
/// </summary>
public class dfControl : MonoBehaviour, IDFControlHost, IPointerClickHandler
{
	[SerializeField] protected Vector2 size;
	[SerializeField] protected Color32 color = new Color32(255, 255, 255, 255);
	[SerializeField] protected float opacity = 1f;
	[SerializeField] protected bool isEnabled = true;
	[SerializeField] protected bool isInteractive = true;
	[SerializeField] protected dfPivotPoint pivot = dfPivotPoint.TopLeft;
	[SerializeField] protected dfAnchorStyle anchor = dfAnchorStyle.Top | dfAnchorStyle.Left;

	public event MouseEventHandler Click;
	public event MouseEventHandler DoubleClick;
	public event MouseEventHandler MouseDown;
	public event MouseEventHandler MouseUp;
	public event MouseEventHandler MouseEnter;
	public event MouseEventHandler MouseLeave;
	public event MouseEventHandler MouseMove;
	public event MouseEventHandler MouseWheel;
	public event DragEventHandler DragStart;
	public event DragEventHandler DragEnd;
	public event DragEventHandler DragDrop;
	public event FocusEventHandler EnterFocus;
	public event FocusEventHandler LeaveFocus;
	public event FocusEventHandler GotFocus;
	public event FocusEventHandler LostFocus;
	public event KeyPressHandler KeyDown;
	public event KeyPressHandler KeyPress;
	public event PropertyChangedEventHandler<bool> IsVisibleChanged;
	public event PropertyChangedEventHandler<Vector2> SizeChanged;
	public event PropertyChangedEventHandler<Vector2> PositionChanged;
	public event ChildControlEventHandler ControlAdded;

	#region State

	public bool IsVisible
	{
		get { return gameObject.activeSelf; }
		set
		{
			if (gameObject.activeSelf == value) return;
			gameObject.SetActive(value);
			if (IsVisibleChanged != null) IsVisibleChanged(this, value);
			Signal("OnIsVisibleChanged", this, value);
		}
	}

	public void Show() { IsVisible = true; }
	public void Hide() { IsVisible = false; }

	/// <summary>A control is enabled when it and every control above it are.</summary>
	public bool IsEnabled
	{
		get { return isEnabled && (Parent == null || Parent.IsEnabled); }
		set { isEnabled = value; Invalidate(); }
	}

	public void Enable() { IsEnabled = true; }
	public void Disable() { IsEnabled = false; }

	public bool IsInteractive { get { return isInteractive; } set { isInteractive = value; } }
	public float Opacity { get { return opacity; } set { opacity = Mathf.Clamp01(value); } }
	public Color32 Color { get { return color; } set { color = value; Invalidate(); } }
	public dfPivotPoint Pivot { get { return pivot; } set { pivot = value; } }
	public dfAnchorStyle Anchor { get { return anchor; } set { anchor = value; } }

	public Vector2 Size
	{
		get { return size; }
		set
		{
			if (size == value) return;
			size = value;
			OnSizeChanged();
		}
	}

	public float Width { get { return size.x; } set { Size = new Vector2(value, size.y); } }
	public float Height { get { return size.y; } set { Size = new Vector2(size.x, value); } }

	/// <summary>Top-left position inside the parent control, in pixels, y pointing down.</summary>
	public Vector3 RelativePosition
	{
		get { Vector3 local = transform.localPosition; return new Vector3(local.x, -local.y, local.z); }
		set
		{
			Vector3 local = new Vector3(value.x, -value.y, value.z);
			if (transform.localPosition == local) return;
			transform.localPosition = local;
			if (PositionChanged != null) PositionChanged(this, new Vector2(value.x, value.y));
		}
	}

	/// <summary>The same position with y pointing up.</summary>
	public Vector3 Position
	{
		get { return transform.localPosition; }
		set { RelativePosition = new Vector3(value.x, -value.y, value.z); }
	}

	public void SetRelativePosition(Vector3 position) { RelativePosition = position; }
	public void SetRelativePosition(float x, float y) { RelativePosition = new Vector3(x, y, RelativePosition.z); }

	/// <summary>Sibling order among the parent's children.</summary>
	public int ZOrder
	{
		get { return transform.GetSiblingIndex(); }
		set
		{
			if (value < 0 || transform.parent == null || value >= transform.parent.childCount) transform.SetAsLastSibling();
			else transform.SetSiblingIndex(value);
		}
	}

	public void BringToFront() { transform.SetAsLastSibling(); }
	public void SendToBack() { transform.SetAsFirstSibling(); }

	/// <summary>Nothing is drawn, so there is nothing to redraw.</summary>
	public void Invalidate() { }

	public void FitToParent()
	{
		dfControl parent = Parent;
		Vector2 parentSize = parent != null ? parent.Size : GetManager() != null ? GetManager().GetScreenSize() : size;
		RelativePosition = Vector3.zero;
		Size = parentSize;
	}

	/// <summary>The control's rectangle in screen pixels (y pointing down).</summary>
	public Rect GetScreenRect()
	{
		Vector3 position = Vector3.zero;
		for (dfControl control = this; control != null; control = control.Parent)
			position += control.RelativePosition;
		dfGUIManager manager = GetManager();
		float scale = manager != null ? manager.GuiToScreenScale : 1f;
		return new Rect(position.x * scale, position.y * scale, size.x * scale, size.y * scale);
	}

	#endregion

	#region Hierarchy

	/// <summary>The nearest control above this one (found on inactive objects too).</summary>
	public dfControl Parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				dfControl control = t.GetComponent<dfControl>();
				if (control != null) return control;
			}
			return null;
		}
	}

	/// <summary>The controls directly below this one, in sibling order.</summary>
	public List<dfControl> Controls
	{
		get
		{
			List<dfControl> list = new List<dfControl>();
			for (int i = 0; i < transform.childCount; i++)
			{
				dfControl control = transform.GetChild(i).GetComponent<dfControl>();
				if (control != null) list.Add(control);
			}
			return list;
		}
	}

	public dfControl AddControl(dfControl child)
	{
		child.transform.SetParent(transform, false);
		child.transform.SetAsLastSibling();
		if (ControlAdded != null) ControlAdded(this, child);
		return child;
	}

	public T AddControl<T>() where T : dfControl
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(transform, false);
		T child = go.AddComponent<T>();
		if (ControlAdded != null) ControlAdded(this, child);
		return child;
	}

	public void RemoveControl(dfControl child)
	{
		if (child != null && child.transform.parent == transform) child.transform.SetParent(null, false);
	}

	/// <summary>Instantiates the prefab under this control and returns its control.</summary>
	public dfControl AddPrefab(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab, transform);
		dfControl child = go.GetComponent<dfControl>() ?? go.AddComponent<dfPanel>();
		if (ControlAdded != null) ControlAdded(this, child);
		return child;
	}

	/// <summary>The first control named so below this one, at any depth.</summary>
	public dfControl Find(string controlName) { return Find<dfControl>(controlName); }

	public T Find<T>(string controlName) where T : dfControl
	{
		foreach (T control in GetComponentsInChildren<T>(true))
			if (control != this && control.name == controlName) return control;
		return null;
	}

	public dfGUIManager GUIManager { get { return GetManager(); } }

	public dfGUIManager GetManager()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			dfGUIManager manager = t.GetComponent<dfGUIManager>();
			if (manager != null) return manager;
		}
		return FindObjectOfType<dfGUIManager>();
	}

	public Camera GetCamera()
	{
		dfGUIManager manager = GetManager();
		return manager != null ? manager.RenderCamera : Camera.main;
	}

	#endregion

	#region Focus

	public bool HasFocus { get { return dfGUIManager.ActiveControl == this; } }

	/// <summary>True when the focused control is this one or lies below it.</summary>
	public bool ContainsFocus { get { return Contains(dfGUIManager.ActiveControl); } }

	public bool Contains(dfControl control)
	{
		for (; control != null; control = control.Parent)
			if (control == this) return true;
		return false;
	}

	public void Focus() { dfGUIManager.SetFocus(this); }

	public void Unfocus()
	{
		if (ContainsFocus) dfGUIManager.SetFocus(null);
	}

	protected internal virtual void OnEnterFocus(dfFocusEventArgs args)
	{
		if (EnterFocus != null) EnterFocus(this, args);
		Signal("OnEnterFocus", this, args);
	}

	protected internal virtual void OnLeaveFocus(dfFocusEventArgs args)
	{
		if (LeaveFocus != null) LeaveFocus(this, args);
		Signal("OnLeaveFocus", this, args);
	}

	protected internal virtual void OnGotFocus(dfFocusEventArgs args)
	{
		if (GotFocus != null) GotFocus(this, args);
		Signal("OnGotFocus", this, args);
	}

	protected internal virtual void OnLostFocus(dfFocusEventArgs args)
	{
		if (LostFocus != null) LostFocus(this, args);
		Signal("OnLostFocus", this, args);
	}

	#endregion

	#region Input

	/// <summary>
	/// The player's click: the nearest interactive, enabled control takes focus and gets MouseDown,
	/// MouseUp and Click, each bubbling up the controls above until one marks it used.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		dfControl target = this;
		while (target != null && !target.isInteractive) target = target.Parent;
		if (target == null || !target.IsEnabled || !target.gameObject.activeInHierarchy) return;
		Vector2 position = eventData != null ? eventData.position : Vector2.zero;
		target.Focus();
		target.OnMouseDown(new dfMouseEventArgs(target, dfMouseButtons.Left, 0, position, 0));
		target.OnMouseUp(new dfMouseEventArgs(target, dfMouseButtons.Left, 0, position, 0));
		target.OnClick(new dfMouseEventArgs(target, dfMouseButtons.Left, 1, position, 0));
	}

	/// <summary>Clicks the control from code: raises Click as the player's click would.</summary>
	public void DoClick() { OnClick(new dfMouseEventArgs(this, dfMouseButtons.Left, 1, Vector2.zero, 0f)); }

	protected internal virtual void OnClick(dfMouseEventArgs args) { if (RaiseMouse(Click, "OnClick", args)) Parent.OnClick(args); }
	protected internal virtual void OnDoubleClick(dfMouseEventArgs args) { if (RaiseMouse(DoubleClick, "OnDoubleClick", args)) Parent.OnDoubleClick(args); }
	protected internal virtual void OnMouseDown(dfMouseEventArgs args) { if (RaiseMouse(MouseDown, "OnMouseDown", args)) Parent.OnMouseDown(args); }
	protected internal virtual void OnMouseUp(dfMouseEventArgs args) { if (RaiseMouse(MouseUp, "OnMouseUp", args)) Parent.OnMouseUp(args); }
	protected internal virtual void OnMouseMove(dfMouseEventArgs args) { if (RaiseMouse(MouseMove, "OnMouseMove", args)) Parent.OnMouseMove(args); }
	protected internal virtual void OnMouseWheel(dfMouseEventArgs args) { if (RaiseMouse(MouseWheel, "OnMouseWheel", args)) Parent.OnMouseWheel(args); }
	protected internal virtual void OnMouseEnter(dfMouseEventArgs args) { RaiseMouse(MouseEnter, "OnMouseEnter", args); }
	protected internal virtual void OnMouseLeave(dfMouseEventArgs args) { RaiseMouse(MouseLeave, "OnMouseLeave", args); }

	protected internal virtual void OnDragStart(dfDragEventArgs args)
	{
		if (DragStart != null) DragStart(this, args);
		Signal("OnDragStart", this, args);
	}

	protected internal virtual void OnDragEnd(dfDragEventArgs args)
	{
		if (DragEnd != null) DragEnd(this, args);
		Signal("OnDragEnd", this, args);
	}

	protected internal virtual void OnDragDrop(dfDragEventArgs args)
	{
		if (DragDrop != null) DragDrop(this, args);
		Signal("OnDragDrop", this, args);
	}

	protected internal virtual void OnKeyDown(dfKeyEventArgs args)
	{
		if (KeyDown != null) KeyDown(this, args);
		Signal("OnKeyDown", this, args);
	}

	protected internal virtual void OnKeyPress(dfKeyEventArgs args)
	{
		if (KeyPress != null) KeyPress(this, args);
		Signal("OnKeyPress", this, args);
	}

	protected virtual void OnSizeChanged()
	{
		if (SizeChanged != null) SizeChanged(this, size);
		Signal("OnSizeChanged", this, size);
	}

	/// <summary>
	/// Raises a mouse event here and says whether it goes on to the parent (not used, and there
	/// is a parent). Without arguments (a bare "OnClick" message) nothing happens.
	/// </summary>
	bool RaiseMouse(MouseEventHandler handler, string eventName, dfMouseEventArgs args)
	{
		if (args == null) return false;
		if (handler != null) handler(this, args);
		Signal(eventName, this, args);
		return !args.Used && Parent != null;
	}

	/// <summary>
	/// Calls the method of that name on the object's other components whose parameters take
	/// exactly these arguments, as DFGUI lets scripts beside a control handle its events by name.
	/// </summary>
	protected internal void Signal(string eventName, params object[] args)
	{
		foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
		{
			if (component == null || component == this || !component.enabled) continue;
			for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = FindSignalMethod(type, eventName, args);
				if (method == null) continue;
				method.Invoke(component, args);
				break;
			}
		}
	}

	static MethodInfo FindSignalMethod(Type type, string name, object[] args)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		foreach (MethodInfo method in type.GetMethods(flags))
		{
			if (method.Name != name) continue;
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length != args.Length) continue;
			bool fits = true;
			for (int i = 0; i < args.Length && fits; i++)
				fits = args[i] == null ? !parameters[i].ParameterType.IsValueType : parameters[i].ParameterType.IsInstanceOfType(args[i]);
			if (fits) return method;
		}
		return null;
	}

	#endregion
}
