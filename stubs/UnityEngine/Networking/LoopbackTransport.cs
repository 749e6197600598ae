// Stand-in for Unity: the legacy networking's transport — plain TCP on 127.0.0.1 between one server (the Judge) and its clients.
// One JSON object per line, "t" naming the kind:
//   welcome {player, started}   server -> a client just accepted: its player number and the server's clock start
//   rpc {view, owner, group, name, args, mode | to, from, time}
//   inst {prefab, components, views, pos, rot, group, from, time}   Network.Instantiate
//   destroy {view, from}     Network.Destroy
//   remove {view | player}   client -> server: drop buffered messages (Network.RemoveRPCs)
//   state {view, owner, group, values, from, time}   an observed view's OnSerializeNetworkView, at Network.sendRate
//   bye                      the sender closes the connection on purpose
// Arguments and state values are [type, value] pairs (int, float, double, string, bool, Vector3, Quaternion,
// NetworkViewID, NetworkPlayer, byte[]). The server runs what a client sends, relays it to the other clients as
// the RPC mode says, and keeps buffered RPCs and instantiates for clients that join later. Sockets are read on
// background threads; everything else happens on the main thread in Update, which Engine.Tick calls each frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class LoopbackTransport : INetworkTransport
	{
		class Peer
		{
			public NetworkPlayer player;
			public TcpClient client;
			public StreamWriter writer;
			public int generation;
			public bool leaving;
		}

		readonly ConcurrentQueue<KeyValuePair<Peer, JObject>> inbox = new ConcurrentQueue<KeyValuePair<Peer, JObject>>();
		readonly List<Peer> peers = new List<Peer>();     // the server's clients, or a client's server
		readonly List<JObject> buffered = new List<JObject>();
		TcpListener listener;
		int maxConnections;
		int nextPlayer = 1;
		int generation;
		double lastStateTime;

		// ---- INetworkTransport ----

		public NetworkConnectionError Connect(string host, int port)
		{
			Disconnect();
			int current = generation;
			Thread thread = new Thread(() =>
			{
				Peer peer = new Peer { player = new NetworkPlayer(0, host, port), client = new TcpClient(), generation = current };
				try { peer.client.Connect(host, port); }
				catch (SocketException) { inbox.Enqueue(new KeyValuePair<Peer, JObject>(peer, Message("#failed"))); return; }
				inbox.Enqueue(new KeyValuePair<Peer, JObject>(peer, Message("#connected")));
				Read(peer);
			}) { IsBackground = true };
			thread.Start();
			return NetworkConnectionError.NoError;
		}

		public NetworkConnectionError Listen(int connections, int port)
		{
			Disconnect();
			TcpListener server = new TcpListener(IPAddress.Loopback, port);
			try { server.Start(); }
			catch (SocketException e)
			{
				Debug.LogError("Network: can't listen on 127.0.0.1:" + port + ": " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			listener = server;
			maxConnections = connections;
			int current = generation;
			Thread thread = new Thread(() =>
			{
				try
				{
					while (true)
					{
						Peer peer = new Peer { client = server.AcceptTcpClient(), generation = current };
						inbox.Enqueue(new KeyValuePair<Peer, JObject>(peer, Message("#accepted")));
						new Thread(() => Read(peer)) { IsBackground = true }.Start();
					}
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			}) { IsBackground = true };
			thread.Start();
			return NetworkConnectionError.NoError;
		}

		public void Disconnect()
		{
			generation++;
			foreach (Peer peer in peers)
			{
				Write(peer, Message("bye"));
				peer.client.Close();
			}
			peers.Clear();
			buffered.Clear();
			if (listener != null) listener.Stop();
			listener = null;
			nextPlayer = 1;
		}

		public void CloseConnection(NetworkPlayer target)
		{
			// The reader then sees the end of the stream, and the server gets OnPlayerDisconnected.
			Peer peer = peers.FirstOrDefault(p => p.player == target);
			if (peer == null) return;
			Write(peer, Message("bye"));
			peer.client.Close();
		}

		public void SendRPC(NetworkViewID viewID, string name, object[] args, RPCMode mode)
		{
			if (mode == RPCMode.Server && Network.isServer) return;
			JObject message = Rpc(viewID, name, args);
			message["mode"] = (int)mode;
			if (Network.isServer) Relay(message, null);
			else Send(message);
		}

		public void SendRPC(NetworkViewID viewID, string name, object[] args, NetworkPlayer target)
		{
			JObject message = Rpc(viewID, name, args);
			message["to"] = target.index;
			if (Network.isServer) Relay(message, null);
			else Send(message);
		}

		public void SendInstantiate(string prefab, string[] components, NetworkViewID[] viewIDs, Vector3 position, Quaternion rotation, int group)
		{
			JObject message = Message("inst");
			message["prefab"] = prefab;
			message["components"] = new JArray(components);
			message["views"] = new JArray(viewIDs.Select(id => Encode(id)));
			message["pos"] = Encode(position);
			message["rot"] = Encode(rotation);
			message["group"] = group;
			if (Network.isServer) Relay(message, null);
			else Send(message);
		}

		public void SendDestroy(NetworkViewID viewID)
		{
			JObject message = Message("destroy");
			message["view"] = Encode(viewID);
			if (Network.isServer) Relay(message, null);
			else Send(message);
		}

		public void RemoveRPCs(NetworkPlayer player)
		{
			if (Network.isServer) buffered.RemoveAll(m => (int)m["from"] == player.index);
			else { JObject message = Message("remove"); message["player"] = player.index; Send(message); }
		}

		public void RemoveRPCs(NetworkViewID viewID)
		{
			if (Network.isServer) buffered.RemoveAll(m => Holds(m, viewID));
			else { JObject message = Message("remove"); message["view"] = Encode(viewID); Send(message); }
		}

		// Main thread: handles what arrived since the last frame, then sends the observed views' state when due.
		public void Update()
		{
			KeyValuePair<Peer, JObject> item;
			while (Network.isMessageQueueRunning && inbox.TryDequeue(out item))
			{
				if (item.Key.generation != generation) continue;
				try { Handle(item.Key, item.Value); }
				catch (Exception e) { Debug.LogException(e); }
			}
			if (peers.Count > 0 && Network.time - lastStateTime >= 1.0 / Network.sendRate)
			{
				lastStateTime = Network.time;
				SendState();
			}
		}

		// ---- what arrives ----

		void Handle(Peer peer, JObject message)
		{
			string kind = (string)message["t"];
			switch (kind)
			{
				case "#failed":
					Network.peerType = NetworkPeerType.Disconnected;
					Network.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
					return;
				case "#connected":
					peers.Add(peer);   // a client until the server's welcome
					return;
				case "#accepted":
					Accept(peer);
					return;
				case "#closed":
					Closed(peer);
					return;
				case "bye":
					peer.leaving = true;
					return;
				case "welcome":
					Network.started = new DateTime((long)message["started"], DateTimeKind.Utc);
					Network.player = new NetworkPlayer((int)message["player"], "127.0.0.1", ((IPEndPoint)peer.client.Client.LocalEndPoint).Port);
					Network.peerType = NetworkPeerType.Client;
					Network.AddConnection(peer.player);
					Network.SendToAll("OnConnectedToServer", null);
					return;
			}
			if (!peers.Contains(peer)) return;
			if (Network.isServer)
			{
				// What a client says it sent is stamped with who sent it.
				message["from"] = peer.player.index;
				if (message["group"] != null && !Network.IsReceivingEnabled(peer.player, (int)message["group"])) return;
				if (kind == "remove")
				{
					if (message["view"] != null) RemoveRPCs(DecodeViewID(message["view"]));
					else RemoveRPCs(new NetworkPlayer((int)message["player"], null, 0));
					return;
				}
				if (message["to"] != null && (int)message["to"] != Network.player.index)
				{
					Relay(message, null);   // to another client only
					return;
				}
				if (message["to"] == null) Relay(message, peer);
			}
			Run(message);
		}

		void Accept(Peer peer)
		{
			// A refused client gets no reason, only a closed socket. Closed reports that as
			// ConnectionFailed while the client is still connecting, and as a lost connection
			// otherwise. Unity tells a client that hits a full server TooManyConnectedPlayers.
			if (!Network.isServer || peers.Count >= maxConnections)
			{
				peer.client.Close();
				return;
			}
			IPEndPoint remote = (IPEndPoint)peer.client.Client.RemoteEndPoint;
			peer.player = new NetworkPlayer(nextPlayer++, remote.Address.ToString(), remote.Port);
			peer.writer = Writer(peer.client);
			peers.Add(peer);
			JObject welcome = Message("welcome");
			welcome["player"] = peer.player.index;
			welcome["started"] = Network.started.Ticks;
			Write(peer, welcome);
			foreach (JObject message in buffered) Write(peer, message);
			Network.AddConnection(peer.player);
			Network.SendToAll("OnPlayerConnected", peer.player);
		}

		void Closed(Peer peer)
		{
			if (!peers.Remove(peer)) return;
			peer.client.Close();
			Network.RemoveConnection(peer.player);
			if (Network.isServer)
				Network.SendToAll("OnPlayerDisconnected", peer.player);
			else if (Network.peerType == NetworkPeerType.Connecting)
			{
				Network.peerType = NetworkPeerType.Disconnected;
				Network.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			}
			else
			{
				Network.peerType = NetworkPeerType.Disconnected;
				Network.SendToAll("OnDisconnectedFromServer", peer.leaving ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
			}
		}

		// Runs a message on this peer.
		void Run(JObject message)
		{
			NetworkPlayer sender = new NetworkPlayer((int)message["from"], "127.0.0.1", 0);
			double time = (double)message["time"];
			switch ((string)message["t"])
			{
				case "rpc":
				{
					NetworkView view = NetworkView.Find(DecodeViewID(message["view"]));
					if (view == null) Debug.LogWarning("Network: RPC " + message["name"] + " for a view that isn't here (" + message["view"] + ")");
					else view.InvokeRPC((string)message["name"], Decode((JArray)message["args"]).ToArray(), sender, time);
					break;
				}
				case "inst":
					Instantiate(message, sender, time);
					break;
				case "destroy":
				{
					NetworkView view = NetworkView.Find(DecodeViewID(message["view"]));
					if (view != null) Object.Destroy(view.gameObject);
					break;
				}
				case "state":
				{
					NetworkView view = NetworkView.Find(DecodeViewID(message["view"]));
					if (view != null && view.observed != null && !view.isMine)
						Serialize(view, new BitStream(Decode((JArray)message["values"])), new NetworkMessageInfo(sender, time, view));
					break;
				}
			}
		}

		// The prefab by its name through Resources, given the sender's components where it lacks them (a stand-in
		// prefab that no file holds starts blank), and the sender's view ids in the same order.
		void Instantiate(JObject message, NetworkPlayer sender, double time)
		{
			string name = (string)message["prefab"];
			Vector3 position = (Vector3)DecodeValue((JArray)message["pos"]);
			Quaternion rotation = (Quaternion)DecodeValue((JArray)message["rot"]);
			GameObject prefab = Resources.Load(name) as GameObject;
			GameObject created = prefab != null ? (GameObject)Object.Instantiate(prefab, position, rotation) : new GameObject(name);
			created.transform.position = position;
			created.transform.rotation = rotation;
			foreach (string typeName in message["components"].Select(c => (string)c).OrderBy(c => !c.StartsWith(typeof(NetworkView).FullName + ",")))
			{
				Type type = Type.GetType(typeName);
				if (type == null) Debug.LogWarning("Network.Instantiate: no type " + typeName);
				else if (created.GetComponent(type) == null) created.AddComponent(type);
			}
			NetworkView[] views = created.GetComponentsInChildren<NetworkView>(true);
			JArray ids = (JArray)message["views"];
			for (int i = 0; i < views.Length && i < ids.Count; i++)
			{
				views[i].viewID = DecodeViewID(ids[i]);
				views[i].group = (int)message["group"];
			}
			created.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo(sender, time, views.FirstOrDefault()), SendMessageOptions.DontRequireReceiver);
		}

		// ---- what goes out ----

		void SendState()
		{
			foreach (NetworkView view in NetworkView.All())
			{
				if (view == null || !view.isActiveAndEnabled || view.observed == null || view.viewID.id == 0) continue;
				// Every owned view that is not Off sends its full state on each tick, whatever its
				// synchronization mode, and is skipped only when OnSerializeNetworkView writes
				// nothing. Unity's ReliableDeltaCompressed mode sends only values that changed.
				if (view.stateSynchronization == NetworkStateSynchronization.Off || !view.isMine) continue;
				BitStream stream = new BitStream();
				Serialize(view, stream, new NetworkMessageInfo(Network.player, Network.time, view));
				if (stream.values.Count == 0) continue;
				JObject message = Message("state");
				message["view"] = Encode(view.viewID);
				message["group"] = view.group;
				message["values"] = new JArray(stream.values.Select(v => Encode(v)));
				if (Network.isServer) Relay(message, null);
				else Send(message);
			}
		}

		static void Serialize(NetworkView view, BitStream stream, NetworkMessageInfo info)
		{
			System.Reflection.MethodInfo method = Engine.FindMethod(view.observed.GetType(), "OnSerializeNetworkView", 2);
			if (method != null) Engine.Invoke(view.observed, method, new object[] { stream, info });
		}

		// Server: a message (its own, or a client's) to the clients it is meant for, buffered if the mode says so.
		void Relay(JObject message, Peer from)
		{
			int group = message["group"] != null ? (int)message["group"] : 0;
			if (message["to"] != null)
			{
				Peer target = peers.FirstOrDefault(p => p.player.index == (int)message["to"]);
				if (target != null && Network.IsSendingEnabled(target.player, group)) Write(target, message);
				return;
			}
			string kind = (string)message["t"];
			RPCMode mode = message["mode"] != null ? (RPCMode)(int)message["mode"] : RPCMode.Others;
			if (kind == "rpc" && mode == RPCMode.Server) return;
			if (kind == "inst" || mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered) buffered.Add(message);
			foreach (Peer peer in peers.ToArray())
				if (peer != from && (kind != "rpc" && kind != "state" || Network.IsSendingEnabled(peer.player, group))) Write(peer, message);
		}

		// Client: a message to the server.
		void Send(JObject message)
		{
			if (Network.isClient && peers.Count > 0) Write(peers[0], message);
		}

		void Write(Peer peer, JObject message)
		{
			try
			{
				if (peer.writer == null) peer.writer = Writer(peer.client);
				peer.writer.Write(message.ToString(Formatting.None) + "\n");
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				peer.client.Close();   // the reader then reports the connection closed
			}
		}

		static StreamWriter Writer(TcpClient client)
		{
			return new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
		}

		void Read(Peer peer)
		{
			try
			{
				StreamReader reader = new StreamReader(peer.client.GetStream(), new UTF8Encoding(false));
				string line;
				while ((line = reader.ReadLine()) != null)
					if (line.Length > 0) inbox.Enqueue(new KeyValuePair<Peer, JObject>(peer, JObject.Parse(line)));
			}
			catch (Exception) { }   // a failed read, or a line that isn't JSON, ends the connection
			inbox.Enqueue(new KeyValuePair<Peer, JObject>(peer, Message("#closed")));
		}

		static JObject Message(string kind)
		{
			return new JObject { ["t"] = kind, ["from"] = Network.player.index, ["time"] = Network.time };
		}

		static JObject Rpc(NetworkViewID viewID, string name, object[] args)
		{
			NetworkView view = NetworkView.Find(viewID);
			JObject message = Message("rpc");
			message["view"] = Encode(viewID);
			message["group"] = view != null ? view.group : 0;
			message["name"] = name;
			message["args"] = new JArray((args ?? new object[0]).Select(a => Encode(a)));
			return message;
		}

		static bool Holds(JObject message, NetworkViewID viewID)
		{
			if (message["view"] != null) return DecodeViewID(message["view"]) == viewID;
			return message["views"] != null && message["views"].Any(v => DecodeViewID(v) == viewID);
		}

		// ---- values ----

		static JArray Encode(object value)
		{
			if (value == null) return new JArray("null");
			if (value is int) return new JArray("int", (int)value);
			if (value is float) return new JArray("float", (float)value);
			if (value is double) return new JArray("double", (double)value);
			if (value is string) return new JArray("string", (string)value);
			if (value is bool) return new JArray("bool", (bool)value);
			if (value is byte[]) return new JArray("bytes", Convert.ToBase64String((byte[])value));
			if (value is Vector3) { Vector3 v = (Vector3)value; return new JArray("Vector3", v.x, v.y, v.z); }
			if (value is Quaternion) { Quaternion q = (Quaternion)value; return new JArray("Quaternion", q.x, q.y, q.z, q.w); }
			if (value is NetworkViewID) { NetworkViewID id = (NetworkViewID)value; return new JArray("NetworkViewID", id.id, id.owner.index); }
			if (value is NetworkPlayer) return new JArray("NetworkPlayer", ((NetworkPlayer)value).index);
			throw new ArgumentException("Network: can't send a " + value.GetType().Name);
		}

		static IEnumerable<object> Decode(JArray values)
		{
			return values.Select(v => DecodeValue((JArray)v)).ToList();
		}

		static object DecodeValue(JArray v)
		{
			switch ((string)v[0])
			{
				case "int": return (int)v[1];
				case "float": return (float)v[1];
				case "double": return (double)v[1];
				case "string": return (string)v[1];
				case "bool": return (bool)v[1];
				case "bytes": return Convert.FromBase64String((string)v[1]);
				case "Vector3": return new Vector3((float)v[1], (float)v[2], (float)v[3]);
				case "Quaternion": return new Quaternion((float)v[1], (float)v[2], (float)v[3], (float)v[4]);
				case "NetworkViewID": return new NetworkViewID((int)v[1], new NetworkPlayer((int)v[2], "127.0.0.1", 0));
				case "NetworkPlayer": return new NetworkPlayer((int)v[1], "127.0.0.1", 0);
				default: return null;
			}
		}

		static NetworkViewID DecodeViewID(JToken value)
		{
			return (NetworkViewID)DecodeValue((JArray)value);
		}
	}
}
