/*
 * Base for one entry of a scrolling list: subclasses name the background sprites for normal,
 * selected and locked states, and the owner supplies the click callback and the fill routine.
 * Status keeps the resting state, so Selected(false) can restore it after a selection.
 */
using System;
using UnityEngine;

public abstract class ScrollButton : MonoBehaviour
{
	public enum ButtonStatus { Normal = 1, Selected = 2, Lock = 3 }
	public abstract string BTN_DEFAULT			{ get; }
	public abstract string BTN_SELECTED			{ get; }
	public abstract string BTN_LOCK				{ get; }

	/// <summary>
	/// NonSerialized keeps Unity from saving these in the scene or prefab; the owner sets them at
	/// run time.
	/// </summary>
	[NonSerialized]
	public string				Id;
	[NonSerialized]
	public int					Index;

	public dfPanel				Panel;

	public dfButton				Button;
	public dfTextureSprite		MainTexture;
	public dfLabel				MainLabel;

	public dfSprite				LockIcon;
	public dfSprite				IsUseIcon;
	public dfSprite				RepairIcon;
	public dfSprite				UpgradIcon;
	public dfSprite				DiscountSprite;
	public dfLabel				DiscountLabel;

	public Action<ScrollButton, bool>	OnClick;

	public ButtonStatus			Status;
	/// <summary>
	/// Must be set before Refresh, which calls it with this button and its Index.
	/// </summary>
	public Action<ScrollButton, int> FillFunction;

	/// <summary>
	/// An unlisted value leaves the background sprite unchanged.
	/// </summary>
	public void SetButtonStatus(ButtonStatus status)
	{
		switch (status)
		{
			case ButtonStatus.Normal:
				Button.BackgroundSprite = BTN_DEFAULT;
				break;
			case ButtonStatus.Selected:
				Button.BackgroundSprite = BTN_SELECTED;
				break;
			case ButtonStatus.Lock:
				Button.BackgroundSprite = BTN_LOCK;
				break;
			default:
				break;
		}
	}

	protected virtual void Start()
	{
		Button.Click += Button_Click;
	}

	/// <summary>
	/// The bool passed on is true for a real click and false when this method is called directly
	/// with a null control.
	/// </summary>
	public void Button_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (OnClick != null)
		{
			OnClick(this, control != null);
		}
	}

	public void Selected(bool b)
	{
		if (b)
		{
			SetButtonStatus(ButtonStatus.Selected);
		}
		else
		{
			SetButtonStatus(Status);
		}
	}

	public void Refresh()
	{
		FillFunction(this, Index);
	}
}
