// Replacement for NGUI: the controls (UIButton, UIImageButton, UIInput, UICheckbox, UISlider, UIPopupList) and UIEventListener.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color disabledColor = Color.grey;

	/// <summary>Enabled means clickable: the collider that receives the clicks is on.</summary>
	public bool isEnabled
	{
		// With no collider this reports the button as enabled, unlike NGUI, which then reports it
		// disabled.
		get
		{
			Collider col = GetComponent<Collider>();
			return enabled && (col == null || col.enabled);
		}
		// NGUI only switches the collider and tints tweenTarget with the matching color. This stub
		// also switches the component and changes no color, so hover, disabledColor and
		// tweenTarget are never read.
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
			enabled = value;
		}
	}
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string disabledSprite;

	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
			if (target != null)
				target.spriteName = value ? normalSprite : disabledSprite;
		}
	}
}

/// <summary>Text entry; the label shows the text, the default text when empty, or stars for a password.</summary>
public class UIInput : MonoBehaviour, ITypeTextHandler
{
	public UILabel label;
	public int maxChars;
	public bool isPassword;
	private string mDefaultText = "";
	private string mText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars)
				mText = mText.Substring(0, maxChars);
			UpdateLabel();
		}
	}

	public void OnTypeText(string typed)
	{
		text = typed;
		SendMessage("OnSubmit", mText, SendMessageOptions.DontRequireReceiver);
	}

	private void UpdateLabel()
	{
		if (label == null)
			return;
		if (mText.Length == 0)
			label.text = mDefaultText;
		else
			label.text = isPassword ? new string('*', mText.Length) : mText;
	}
}

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public static UICheckbox current;

	public OnStateChange onStateChange;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public Transform radioButtonRoot;
	[SerializeField] private bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set { Set(value); }
	}

	/// <summary>A click toggles it; a checked radio button stays checked.</summary>
	private void OnClick()
	{
		if (enabled && (radioButtonRoot == null || !mChecked))
			Set(!mChecked);
	}

	private void Set(bool state)
	{
		if (mChecked == state)
			return;
		mChecked = state;
		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
			{
				if (other != this && other.radioButtonRoot == radioButtonRoot)
					other.Set(false);
			}
		}
		current = this;
		if (onStateChange != null)
			onStateChange(state);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
		current = null;
	}
}

public class UISlider : MonoBehaviour
{
	[SerializeField] private float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		// Unlike NGUI, this only clamps the value to 0..1 and stores it: no foreground is resized
		// and no change message or callback is sent.
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	private string mSelection;

	public string selection
	{
		get { return mSelection; }
		set
		{
			if (mSelection == value)
				return;
			mSelection = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelection, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>Turns the object's NGUI messages (OnClick, OnPress, OnDrag) into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	private void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}

	private void OnPress(bool isPressed)
	{
		if (onPress != null)
			onPress(gameObject, isPressed);
	}

	private void OnDrag(Vector2 delta)
	{
		if (onDrag != null)
			onDrag(gameObject, delta);
	}
}
