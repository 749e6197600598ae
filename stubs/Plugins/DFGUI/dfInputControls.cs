// Replacement for DFGUI: dfTextbox, dfSlider, dfCheckbox and dfProgressBar.
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>A text field; the player's typing sets its text and submits it.</summary>
public class dfTextbox : dfControl, ITypeTextHandler
{
	[SerializeField] protected string text = "";

	public event PropertyChangedEventHandler<string> TextChanged;
	public event PropertyChangedEventHandler<string> TextSubmitted;

	public int MaxLength { get; set; } = 1024;
	public bool IsPasswordField { get; set; }
	public Color32 TextColor { get; set; } = new Color32(255, 255, 255, 255);

	public string Text
	{
		get { return text; }
		set
		{
			value = value ?? "";
			if (value.Length > MaxLength) value = value.Substring(0, MaxLength);
			if (value == text) return;
			text = value;
			Engine.TraceText(this, IsPasswordField ? new string('*', value.Length) : value);
			if (TextChanged != null) TextChanged(this, value);
			Signal("OnTextChanged", this, value);
		}
	}

	/// <summary>The player typed: focus the box, set the text, submit it.</summary>
	public void OnTypeText(string typed)
	{
		if (!IsEnabled) return;
		Focus();
		Text = typed;
		if (TextSubmitted != null) TextSubmitted(this, text);
		Signal("OnTextSubmitted", this, text);
	}
}

public class dfSlider : dfControl
{
	float value;

	public event PropertyChangedEventHandler<float> ValueChanged;

	public float MinValue { get; set; }
	public float MaxValue { get; set; } = 1f;

	public float Value
	{
		get { return value; }
		set
		{
			// The value is only clamped here, while DFGUI's dfSlider also rounds it to its
			// StepSize, which this stub lacks.
			float clamped = Mathf.Clamp(value, MinValue, MaxValue);
			if (clamped == this.value) return;
			this.value = clamped;
			if (ValueChanged != null) ValueChanged(this, clamped);
			Signal("OnValueChanged", this, clamped);
		}
	}

	/// <summary>The control that shows the filled part of the track.</summary>
	public dfControl Progress { get; set; }
}

public class dfCheckbox : dfControl
{
	bool isChecked;

	public event PropertyChangedEventHandler<bool> CheckChanged;

	public dfLabel Label;

	public bool IsChecked
	{
		get { return isChecked; }
		set
		{
			if (value == isChecked) return;
			isChecked = value;
			if (CheckChanged != null) CheckChanged(this, value);
			Signal("OnCheckChanged", this, value);
		}
	}

	/// <summary>A click toggles the box.</summary>
	protected internal override void OnClick(dfMouseEventArgs args)
	{
		if (args != null) IsChecked = !IsChecked;
		base.OnClick(args);
	}
}

public class dfProgressBar : dfControl
{
	float value;

	public float MinValue { get; set; }
	public float MaxValue { get; set; } = 1f;
	/// <summary>
	/// The value is clamped and stored silently, with no ValueChanged event or signal, unlike
	/// DFGUI's dfProgressBar.
	/// </summary>
	public float Value { get { return value; } set { this.value = Mathf.Clamp(value, MinValue, MaxValue); } }
}
