// Replacement for DFGUI: dfButton.
using UnityEngine;

public class dfButton : dfControl
{
	[SerializeField] protected string text = "";

	/// <summary>The caption; a change is traced.</summary>
	public string Text
	{
		get { return text; }
		set
		{
			value = value ?? "";
			if (value == text) return;
			text = value;
			Engine.TraceText(this, value);
		}
	}

	public Color32 TextColor { get; set; } = new Color32(255, 255, 255, 255);
	public string BackgroundSprite { get; set; }
}
