/*
 * Base for a decoration panel of one DecorationType: it listens to the client's unlock and equip
 * results and passes only successful ones to the subclass hooks. Results are filtered by matching
 * type, a visible control and a loaded tank, and equip results also by tank id. Failed results are
 * dropped without any action.
 */
using UnityEngine;

public abstract class DecorationManager : MonoBehaviour
{
	public abstract DecorationType Type			{ get; }

	public dfControl Control;

	/// <summary>
	/// Null until a subclass assigns it; while null both handlers ignore every result.
	/// </summary>
	protected ClientTankInfo mTankInfo;

	protected virtual void Start()
	{
		Client.Instance.OnOpenLockDecoration	+= Instance_OnOpenLockDecoration;
		Client.Instance.OnSetDecoration			+= Instance_OnSetDecoration;
	}

	protected virtual void OnDestroy()
	{
		Client.Instance.OnOpenLockDecoration -= Instance_OnOpenLockDecoration;
		Client.Instance.OnSetDecoration -= Instance_OnSetDecoration;
	}

	void Instance_OnOpenLockDecoration(bool success, int decorationType, string itemId, string errMsg)
	{
		if (decorationType != (int)Type)
		{
			return;
		}

		if (success)
		{
			if (!Control.IsVisible || mTankInfo == null)
			{
				return;
			}

			OnOpenLockDecoration(itemId);
		}
	}

	void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errMsg)
	{
		if (decorationType != (int)Type)
		{
			return;
		}

		if (success)
		{
			// Equip results for another tank are ignored, unlike unlock results, which are not
			// filtered by tank.
			if (!Control.IsVisible || mTankInfo == null || mTankInfo.Id != tankId)
			{
				return;
			}

			OnSetDecoration(itemId);
		}
	}

	public abstract void OnOpenLockDecoration(string itemId);

	public abstract void OnSetDecoration(string itemId);
}
