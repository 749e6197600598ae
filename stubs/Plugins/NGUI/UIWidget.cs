// Replacement for NGUI: the widgets (UIWidget, UILabel, UISprite, UITexture) and the sprite atlas.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;

	public Color color { get { return mColor; } set { mColor = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	/// <summary>Sizes the widget to its content's pixels; there is no pixel content here, so the size stays.</summary>
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	[SerializeField] protected string mText = "";
	public bool password;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null)
				value = "";
			if (mText == value)
				return;
			mText = value;
			Engine.TraceText(this, value);
		}
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public bool invert;
	[SerializeField] protected float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Shader shader;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

/// <summary>A set of named sprites packed in one texture.</summary>
public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		return spriteList.Find(sprite => sprite.name == name);
	}
}
