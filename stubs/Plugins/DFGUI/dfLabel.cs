// Replacement for DFGUI: dfLabel (a text control) and dfFontBase.
using System.Collections;
using UnityEngine;

/// <summary>A font asset a label can name; nothing is drawn, so it holds nothing.</summary>
public class dfFontBase : MonoBehaviour
{
}

public class dfLabel : dfControl
{
	[SerializeField] protected string text = "";
	int fontSize;

	public event PropertyChangedEventHandler<string> TextChanged;

	/// <summary>The shown text; a change is traced and raises TextChanged.</summary>
	public string Text
	{
		get { return text; }
		set
		{
			value = value ?? "";
			if (value == text) return;
			text = value;
			Engine.TraceText(this, value);
			if (TextChanged != null) TextChanged(this, value);
		}
	}

	public float TextScale { get; set; } = 1f;
	public TextAlignment TextAlignment { get; set; }
	public dfVerticalAlignment VerticalAlignment { get; set; }
	public dfFontBase Font { get; set; }
	public bool ProcessMarkup { get; set; }
	public bool Outline { get; set; }
	public int OutlineSize { get; set; }

	public void SetFontSize(int size) { fontSize = size; }

	/// <summary>Jitters the label by up to magnitude for half a second, then puts it back.</summary>
	public void Shake(Vector2 magnitude, float interval)
	{
		if (gameObject.activeInHierarchy) StartCoroutine(ShakeRoutine(magnitude, interval));
	}

	IEnumerator ShakeRoutine(Vector2 magnitude, float interval)
	{
		Vector3 origin = RelativePosition;
		for (float elapsed = 0f; elapsed < 0.5f; elapsed += Mathf.Max(interval, Time.deltaTime))
		{
			RelativePosition = origin + new Vector3(Random.Range(-magnitude.x, magnitude.x), Random.Range(-magnitude.y, magnitude.y), 0f);
			yield return new WaitForSeconds(interval);
		}
		RelativePosition = origin;
	}
}
