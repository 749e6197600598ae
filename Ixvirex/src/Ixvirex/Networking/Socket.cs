using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex.Networking
{
	/// <summary>
	/// Static helpers over NetworkManager for the screens, and the queue of tank model loads in a
	/// match (see NetworkManager.UpdateTankLoading).
	/// </summary>
	public class Socket
	{
		protected Socket()
		{
		}

		public static readonly Queue<TankReplacer.TankLoadParam> LoadingQueue = new Queue<TankReplacer.TankLoadParam>();

		// The tank whose model is loading, null when none.
		public static GameObject TankLoadingTask;

		/// <summary>
		/// True while the persistent "Socket" object, and so a lobby session, exists.
		/// </summary>
		public static bool SocketExists
		{
			get { return NetworkManager.Instance != null; }
		}

		public static void WriteSocket(string command)
		{
			if (NetworkManager.Instance != null)
				NetworkManager.Instance.WriteSocket(command);
		}

		public static void Write(string command)
		{
			WriteSocket(command);
		}

		/// <summary>
		/// Example: CombineString("login", "id", "pw") gives login ["id","pw"]; each argument is a JSON
		/// string, escaped, and a null argument is null.
		/// </summary>
		public static string CombineString(string command, params string[] args)
		{
			return command + " " + JsonWriter.Serialize(args);
		}

		public static void Logout()
		{
			CommonUIMgr.Logout();
		}
	}
}

/// <summary>
/// Most of the game's files name the helpers without the namespace, as global::Socket.
/// </summary>
public class Socket : Ixvirex.Networking.Socket
{
}
