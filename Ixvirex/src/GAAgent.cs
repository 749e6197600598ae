/*
 * Holds designer analytics hooks whose calls, argument evaluation included, are dropped by the
 * compiler unless SUPPORT_GAME_ANALYTICS is defined; their bodies are empty.
 */
using UnityEngine;
using System.Diagnostics;

public static class GAAgent {
	private const string SUPPORT_GAME_ANALYTICS = "SUPPORT_GAME_ANALYTICS";

	#region Designer
	public static class Designer {
		/// <summary>
		/// Read from the client session each time it is accessed.
		/// </summary>
		private static int UserLv { get { return Client.Instance.SessionInfo.Level; } }

		[Conditional(SUPPORT_GAME_ANALYTICS)]
		public static void PlayerReadyEvent() {
		}

		[Conditional(SUPPORT_GAME_ANALYTICS)]
		public static void FireEvent(Vector3 pos) {
		}

		[Conditional(SUPPORT_GAME_ANALYTICS)]
		public static void SpFireEvent(Vector3 pos, int bulletType, string subWeaponId) {
		}

		[Conditional(SUPPORT_GAME_ANALYTICS)]
		public static void DeadEvent(Vector3 pos) {
		}

		[Conditional(SUPPORT_GAME_ANALYTICS)]
		public static void NewEvent(string eventName, Vector3? pos) {
		}
	}
	#endregion Designer
}
