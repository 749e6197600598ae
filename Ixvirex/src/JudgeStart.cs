// The Judge's start: the script of the Judge's scene (on the persistent "Socket" object, beside
// NetworkManager). It makes this run the Judge, connects to the lobby at Setting.xml's Host and
// Port, greets it (helo_judge), loads each room's map as the Unity network server on ListenPort
// (LevelLoader hosts when given an empty address) and, once the server is up, announces the
// players with judge_ready (SceneReady).
using System.Collections;
using Ixvirex.Networking;
using UnityEngine;

public class JudgeStart : MonoBehaviour
{
	void Awake()
	{
		NetworkManager.BuildAsJudge = true;
		Judge.Instance.OnRoomInfo += RoomInfo;
	}

	void OnDestroy()
	{
		Judge.Instance.OnRoomInfo -= RoomInfo;
	}

	IEnumerator Start()
	{
		JudgeSettings settings = Judge.Instance.Settings;
		NetworkManager.Instance.Connect(settings.ProxyAddress, settings.ProxyPort);
		while (NetworkManager.Instance.ConnectionStatus == ConnectionState.Connecting)
			yield return null;
		if (NetworkManager.Instance.ConnectionStatus == ConnectionState.Connected)
			Judge.Instance.StartJudge();
	}

	void RoomInfo(int result, params string[] messages)
	{
		if (result == 1)
			LevelLoader.LazyLoad(string.Empty, Judge.Instance.Settings.ListenPort, Judge.Instance.SceneName);
	}

	void OnServerInitialized(NetworkPlayer server)
	{
		Judge.Instance.SceneReady();
	}
}
