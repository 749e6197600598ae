// The lobby connection.
//
// Protocol (the server stand-in follows it):
// - Connect(url) GETs url (server.inc.php) through WWW and expects a JSON object
//   {"host":"127.0.0.1","port":12346,"drt":0}: the lobby socket's address, and drt, the purchase
//   flag handed on as NeedDrt (0 when missing).
// - Then one TCP connection, UTF-8 text, one message per line ending in "\n".
//   Client to server: "<command> <json>" or the bare "<command>", as the game builds them.
//   Server to client: "<key> <json>" or the bare "<key>"; the first line the server sends is
//   "lobby501connected". Each line is handed, on the main thread in Update, to
//   Client.Instance.ClientSocket (and to Tactics' TacticsSocket while one exists); in the judge
//   (BuildAsJudge, set by the Judge's start) to Judge.Instance.JudgeSocket instead. The Judge
//   connects straight to the host and port of its Setting.xml with Connect(host, port).
// - After StartPingPong the client writes "ping" every PING_INTERVAL seconds while no ping is
//   outstanding; the server answers a bare "pong", and PingTime is the round trip in milliseconds.
// - A connection that fails or closes without Disconnect sets MainGame.IsDisconnect: in a match
//   DisconnectUI shows; elsewhere the login scene is loaded, which shows the disconnect message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex.Networking
{
	/// <summary>
	/// Lives on the persistent "Socket" object. Replies are read on a background thread, queued,
	/// and handed on in Update.
	/// </summary>
	public class NetworkManager : MonoBehaviour
	{
		const float PING_INTERVAL = 5f;
		// A ping unanswered this long shows the network alert in a match.
		const float PING_ALERT_TIME = 10f;

		static NetworkManager mInstance;

		/// <summary>
		/// True in the Judge (the battle server), which Unity built with BUILD_AS_JUDGE.
		/// </summary>
		public static bool BuildAsJudge;

		public static NetworkManager Instance { get { return mInstance; } }

		readonly object mLock = new object();
		// A null entry marks the connection lost.
		readonly Queue<SocketCommand> mReceived = new Queue<SocketCommand>();
		// Raised by Connect and Disconnect so replies and losses from an older connection are dropped.
		int mGeneration;

		TcpClient mClient;
		NetworkStream mStream;
		ConnectionState mState = ConnectionState.Disconnected;
		int mNeedDrt;

		bool mPingPong;
		float mNextPingTime;
		float mPingSentTime = -1f;
		float mPingTime;
		bool mPingAlert;

		public ConnectionState ConnectionStatus { get { return mState; } }

		public int NeedDrt { get { return mNeedDrt; } }

		public float PingTime { get { return mPingTime; } }

		void Awake()
		{
			if (mInstance != null && mInstance != this)
			{
				Destroy(gameObject);
				return;
			}
			mInstance = this;
			DontDestroyOnLoad(gameObject);
		}

		void OnDestroy()
		{
			if (mInstance == this)
			{
				Close();
				mInstance = null;
			}
		}

		#region Connection

		public void Connect(string url)
		{
			Close();
			mState = ConnectionState.Connecting;
			StartCoroutine(ConnectRoutine(url, mGeneration));
		}

		public void Connect(string host, int port)
		{
			Close();
			mState = ConnectionState.Connecting;
			StartCoroutine(OpenSocket(host, port, mGeneration));
		}

		public void Disconnect()
		{
			Close();
		}

		IEnumerator ConnectRoutine(string url, int generation)
		{
			WWW www = new WWW(url);
			yield return www;
			if (generation != mGeneration)
				yield break;

			Dictionary<string, object> info = null;
			if (string.IsNullOrEmpty(www.error))
			{
				try
				{
					info = new JsonReader(www.text).Deserialize() as Dictionary<string, object>;
				}
				catch (JsonDeserializationException e)
				{
					Debug.LogWarning("server.inc.php: " + e.Message);
				}
			}
			else
			{
				Debug.LogWarning("server.inc.php: " + www.error);
			}
			if (info == null || !info.ContainsKey("host") || !info.ContainsKey("port"))
			{
				ConnectionLost();
				yield break;
			}
			mNeedDrt = info.ContainsKey("drt") ? Convert.ToInt32(info["drt"]) : 0;
			yield return StartCoroutine(OpenSocket(Convert.ToString(info["host"]), Convert.ToInt32(info["port"]), generation));
		}

		IEnumerator OpenSocket(string host, int port, int generation)
		{
			TcpClient client = new TcpClient();
			Task task = client.ConnectAsync(host, port);
			while (!task.IsCompleted)
				yield return null;
			if (generation != mGeneration)
			{
				client.Close();
				yield break;
			}
			if (task.IsFaulted || task.IsCanceled)
			{
				Debug.LogWarning("lobby socket: " + (task.Exception != null ? task.Exception.GetBaseException().Message : "canceled"));
				client.Close();
				ConnectionLost();
				yield break;
			}

			mClient = client;
			mStream = client.GetStream();
			mState = ConnectionState.Connected;
			Thread thread = new Thread(() => ReadLoop(mStream, generation));
			thread.IsBackground = true;
			thread.Start();
		}

		void ReadLoop(NetworkStream stream, int generation)
		{
			try
			{
				StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					line = line.TrimEnd('\r');
					if (line.Length == 0)
						continue;
					int space = line.IndexOf(' ');
					SocketCommand command = space < 0
						? new SocketCommand(line, string.Empty)
						: new SocketCommand(line.Substring(0, space), line.Substring(space + 1));
					lock (mLock)
					{
						if (generation != mGeneration)
							return;
						mReceived.Enqueue(command);
					}
				}
			}
			catch (Exception)
			{
				// A read failing is the connection lost, as is the end of the stream.
			}
			lock (mLock)
			{
				if (generation == mGeneration)
					mReceived.Enqueue(null);
			}
		}

		void Close()
		{
			lock (mLock)
			{
				mGeneration++;
				mReceived.Clear();
			}
			if (mClient != null)
				mClient.Close();
			mClient = null;
			mStream = null;
			mState = ConnectionState.Disconnected;
			mPingPong = false;
			mPingSentTime = -1f;
		}

		/// <summary>
		/// A connection failed or closed by the other side.
		/// </summary>
		void ConnectionLost()
		{
			Close();
			MainGame.IsDisconnect = true;
			if (SceneMgr.InGame)
				DisconnectUI.Show(true);
			else if (Application.loadedLevelName != SceneMgr.SCENE_LOGIN)
				SceneMgr.LoadLevel(SceneMgr.SCENE_LOGIN);
		}

		#endregion

		#region Writing

		/// <summary>
		/// Writes one command line, "<command> <json>" or a bare command. Dropped with a warning
		/// while not connected.
		/// </summary>
		public void WriteSocket(string data)
		{
			if (mState != ConnectionState.Connected)
			{
				Debug.LogWarning("lobby socket not connected, dropped: " + data);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(data + "\n");
			try
			{
				mStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception)
			{
				ConnectionLost();
			}
		}

		public void StartPingPong()
		{
			mPingPong = true;
			mPingSentTime = -1f;
			mNextPingTime = Time.realtimeSinceStartup;
		}

		#endregion

		void Update()
		{
			while (true)
			{
				SocketCommand command;
				lock (mLock)
				{
					if (mReceived.Count == 0)
						break;
					command = mReceived.Dequeue();
				}
				if (command == null)
				{
					ConnectionLost();
					break;
				}
				Handle(command);
			}

			UpdatePingPong();
			UpdateTankLoading();
		}

		void Handle(SocketCommand command)
		{
			if (command.Key == "pong")
			{
				if (mPingSentTime >= 0f)
					mPingTime = (Time.realtimeSinceStartup - mPingSentTime) * 1000f;
				mPingSentTime = -1f;
				if (mPingAlert)
				{
					mPingAlert = false;
					NetworkAlertUI.Show(false);
				}
				return;
			}
			try
			{
				if (BuildAsJudge)
					Judge.Instance.JudgeSocket(command);
				else
				{
					Client.Instance.ClientSocket(command);
					TacticsSocket.Receive(command);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		void UpdatePingPong()
		{
			if (!mPingPong || mState != ConnectionState.Connected)
				return;
			float now = Time.realtimeSinceStartup;
			if (mPingSentTime < 0f)
			{
				if (now >= mNextPingTime)
				{
					mPingSentTime = now;
					mNextPingTime = now + PING_INTERVAL;
					WriteSocket("ping");
				}
			}
			else if (!mPingAlert && now - mPingSentTime > PING_ALERT_TIME)
			{
				mPingAlert = true;
				NetworkAlertUI.Show(true);
			}
		}

		/// <summary>
		/// Tanks entering a match queue their model loads on Socket.LoadingQueue; one loads at a
		/// time, and TankReplacer clears Socket.TankLoadingTask when it is done (a destroyed tank
		/// frees it too).
		/// </summary>
		void UpdateTankLoading()
		{
			if (Socket.TankLoadingTask != null || Socket.LoadingQueue.Count == 0)
				return;
			TankReplacer.TankLoadParam param = Socket.LoadingQueue.Dequeue();
			if (param.Replace == null)
				return;
			Socket.TankLoadingTask = param.Replace.gameObject;
			param.Replace.ReplacePart(param.TankInfo, true);
		}
	}
}
