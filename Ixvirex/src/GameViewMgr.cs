using UnityEngine;
using System.Collections.Generic;

public class GameViewMgr : MonoSingleton<GameViewMgr> {

	private List<string> mViewList = new List<string>();

	/// <summary>
	/// Registers the view.
	/// </summary>
	/// <param name="viewName">View name.</param>
	public static void RegisterView(string viewName)
	{
		// Does nothing when no manager exists.
		if(MonoSingleton<GameViewMgr>.Instance == null) { return; }

		MonoSingleton<GameViewMgr>.Instance.mViewList.Add(viewName);
	}

	/// <summary>
	/// Removes the view.
	/// </summary>
	/// <param name="viewName">View name.</param>
	public static void RemoveView(string viewName)
	{
		if(MonoSingleton<GameViewMgr>.Instance == null) { return; }

		// Removes only the first matching name, so a view registered twice needs two removals.
		MonoSingleton<GameViewMgr>.Instance.mViewList.Remove(viewName);
	}
}
