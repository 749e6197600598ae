/*
 * Ping creates a persistent GameObject, attaches this component and runs Run on it as a coroutine.
 * Run tests the locations one after another and keeps the lowest average as TheFastest. It then
 * destroys the object and passes the result to the callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
	/// <summary>
	/// Times the game server of each location: three GETs of its server.inc.php, averaged in
	/// milliseconds (a failed request counts as TIMEOUT), and reports all locations and the fastest.
	/// </summary>
	public class PingTester : MonoBehaviour
	{
		public enum Location
		{
			Unknown,
			TW,
			RU
		}

		public class DomainData
		{
			public Location Location;
			public float Average;
		}

		public class PingResult
		{
			public DomainData[] PingList;
			public DomainData TheFastest;
		}

		private const int TRIES = 3;
		private const float TIMEOUT = 10000f;

		public static void Ping(Action<PingResult> callback)
		{
			GameObject go = new GameObject("PingTester");
			DontDestroyOnLoad(go);
			go.AddComponent<PingTester>().StartCoroutine(go.GetComponent<PingTester>().Run(callback));
		}

		private static string GetUrl(Location location)
		{
			return string.Format("http://{0}.tank-server.example/tank/server.inc.php", location == Location.RU ? "ru501" : "www");
		}

		private IEnumerator Run(Action<PingResult> callback)
		{
			Location[] locations = { Location.TW, Location.RU };
			PingResult result = new PingResult { PingList = new DomainData[locations.Length] };
			for (int i = 0; i < locations.Length; i++)
			{
				float total = 0f;
				for (int n = 0; n < TRIES; n++)
				{
					float start = Time.realtimeSinceStartup;
					WWW www = new WWW(GetUrl(locations[i]));
					// Waits one frame at a time. The loop ends when the request finishes or after
					// 10000 ms, whichever comes first.
					while (!www.isDone && (Time.realtimeSinceStartup - start) * 1000f < TIMEOUT)
						yield return null;
					// For example, tries of 120 ms and 150 ms plus one failure give (120 + 150 +
					// 10000) / 3 = 3423.3 ms.
					total += www.isDone && string.IsNullOrEmpty(www.error) ? (Time.realtimeSinceStartup - start) * 1000f : TIMEOUT;
					www.Dispose();
				}
				DomainData data = new DomainData { Location = locations[i], Average = total / TRIES };
				result.PingList[i] = data;
				// The comparison is strictly less-than, so on a tie the earlier location wins.
				// That makes TW the pick when both locations have equal averages.
				if (result.TheFastest == null || data.Average < result.TheFastest.Average)
					result.TheFastest = data;
			}
			Destroy(gameObject);
			callback(result);
		}
	}
}
