/*
 * Keeps the last Decoration passed to Refresh and refreshes it again when a decoration is unlocked
 * or set. Both callbacks do nothing until Refresh has run once, and Type returns whatever SetType
 * last stored.
 */
using UnityEngine;

public class DecalPaintManager : DecorationManager
{
	private DecorationType mType;

	public override DecorationType Type { get { return mType; } }

	private Decoration mDecoration;

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnOpenLockDecoration(string itemId)
	{
		if (mDecoration != null)
			Refresh(mDecoration);
	}

	public override void OnSetDecoration(string itemId)
	{
		if (mDecoration != null)
			Refresh(mDecoration);
	}

	public void SetType(DecorationType decorationType)
	{
		mType = decorationType;
	}

	public void Refresh(Decoration decoration)
	{
		// Stored so the unlock and set callbacks can refresh this same decoration later.
		mDecoration = decoration;
		Control.IsVisible = true;

		var level = Client.Instance.SessionInfo.Level;
		var chart = 1;
		var cash = Client.Instance.SessionInfo.Cash;
		var GMoney = Client.Instance.SessionInfo.GMoney;
	}
}
