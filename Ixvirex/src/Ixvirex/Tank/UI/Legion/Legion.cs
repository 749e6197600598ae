/*
 * Shows the legion panel, loaded on demand from a prefab. Initial creates the panel under the
 * given parent when no instance exists, stretches its container over the parent, shows it, asks
 * the server for legion info and registers with PopManager2. It returns OnBackClick as the close
 * callback. The server's reply arrives through OnGetLegionInfo, which keeps the data in mLegion.
 */
using Ixvirex.Networking;
using UnityEngine;
namespace Ixvirex.Tank.UI.Legion
{
	using System;
	using System.Collections.Generic;

	[NullCheckable]
	public class Legion : MonoSingleton<Legion>, IPopBackClickHandler
	{
		const string PREFAB = "Prefab/Lobby/Legion";

		public dfControl Container;

		LegionData mLegion;

		public static Func<bool> Initial(dfControl parent)
		{
			if (MonoSingleton<Legion>.Instance == null)
			{
				// The lines below depend on the added prefab's Legion becoming
				// MonoSingleton<Legion>.Instance.
				parent.AddPrefab(Resources.Load<GameObject>(PREFAB));
			}

			MonoSingleton<Legion>.Instance.Container.Size = 
				MonoSingleton<Legion>.Instance.Container.Parent.Size;

			MonoSingleton<Legion>.Instance.Container.RelativePosition = Vector3.zero;
			MonoSingleton<Legion>.Instance.Container.IsVisible = true;
			MonoSingleton<Legion>.Instance.Container.BringToFront();
			MonoSingleton<Legion>.Instance.RequestData();
			PopManager2.Register(MonoSingleton<Legion>.Instance.Container, MonoSingleton<Legion>.Instance);
			return MonoSingleton<Legion>.Instance.OnBackClick;
		}

		#region MonoBehaviour
		void Start()
		{
			Client.Instance.OnGetLegionInfo += Instance_OnGetLegionInfo;
			Client.Instance.OnCreateLegion += Instance_OnCreateLegion;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Client.Instance.OnGetLegionInfo -= Instance_OnGetLegionInfo;
			Client.Instance.OnCreateLegion -= Instance_OnCreateLegion;
		}
		#endregion

		#region Callback.
		void Instance_OnGetLegionInfo(int returnCode, string errMsg, object legionData)
		{
			// Return code 0 is treated as an error and its message is shown; any other code is
			// read as the player's legion status.
			if (returnCode == 0)
			{
				LobbyAlert.AddSocketError(errMsg);
			}
			else
			{
				// A null payload clears mLegion; otherwise the payload is wrapped in a new
				// LegionData.
				mLegion = null == legionData ? null : new LegionData(legionData);

				switch ((LegionData.PlayerLegeionStatus)returnCode)
				{
					case LegionData.PlayerLegeionStatus.NotInLegion:
					case LegionData.PlayerLegeionStatus.InLegion:
					case LegionData.PlayerLegeionStatus.WaitForVerifing:
						break;
				}
			}
		}

		void Instance_OnCreateLegion(int returnCode, object legionData, string errMsg)
		{
			Debug.LogError("Instance_OnCreateLegion: " + (returnCode == 1));
		}
		#endregion

		void RequestData()
		{
			NetworkManager.Instance.WriteSocket("get_legion_info");
		}

		public bool OnBackClick()
		{
			// Unregisters from PopManager2 and reports the back press as handled.
			PopManager2.Remove(this);
			return true;
		}
	}
}
