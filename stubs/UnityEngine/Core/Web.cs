// Stand-in for Unity: WWW and WWWForm, real HTTP through HttpClient (its default proxy comes from the http_proxy environment variable); file:// reads a file.
// Caching: the bundle cache LoadFromCacheOrDownload fills, a file per URL and version in the player's data folder (Engine.PlayerDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		byte[] data = new byte[0];
		string errorText;
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null, null) {}
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) {}

		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
		{
			this.url = url;
			Engine.Trace((File.Exists(cacheFile) ? "www (cached) " : "www ") + url);
			responseHeaders = new Dictionary<string, string>();
			task = Task.Run(() => Fetch(postData, headers, cacheFile));
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers, string cacheFile)
		{
			try
			{
				if (File.Exists(cacheFile)) { data = File.ReadAllBytes(cacheFile); return; }
				Uri uri = new Uri(url);
				if (uri.IsFile) { data = File.ReadAllBytes(uri.LocalPath); return; }
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					foreach (KeyValuePair<string, string> header in headers) request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
						responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
					if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					else if (cacheFile != null) { Directory.CreateDirectory(Path.GetDirectoryName(cacheFile)); File.WriteAllBytes(cacheFile, data); }
				}
			}
			catch (Exception e) { errorText = (e.InnerException ?? e).Message; }
		}

		void Wait() { task.Wait(); }

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>
		/// Reports only 0 or 1, while Unity reports fractional progress during the download.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// These getters block until the request has finished; Unity's WWW does not wait.
		/// </summary>
		public string error { get { Wait(); return errorText; } }
		public byte[] bytes { get { Wait(); return data; } }
		public string text { get { Wait(); return Encoding.UTF8.GetString(data); } }
		public Dictionary<string, string> responseHeaders { get; private set; }
		/// <summary>
		/// Always a new blank 2x2 texture, whatever was downloaded; Unity decodes the received
		/// image data.
		/// </summary>
		public Texture2D texture { get { Wait(); return new Texture2D(2, 2); } }
		public AssetBundle assetBundle { get { Wait(); return bundle ?? (bundle = errorText == null ? AssetBundle.FromBytes(data) : null); } }

		/// <summary>
		/// Does nothing here; in Unity, Dispose aborts a request that is still running.
		/// </summary>
		public void Dispose() {}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		// The bundle of that URL and version from the cache, else downloaded and then kept there.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, null, Caching.FileOf(url, version)); }
		/// <summary>
		/// The crc is ignored; Unity checks the bundle against it.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return LoadFromCacheOrDownload(url, version); }
	}

	public static class Caching
	{
		internal static string FileOf(string url, int version)
		{
			return Path.Combine(Engine.PlayerDataPath, "Caching", Uri.EscapeDataString(url) + "." + version);
		}

		public static bool IsVersionCached(string url, int version) { return File.Exists(FileOf(url, version)); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
