using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Reads the list of downloadable bundles from its text (tableCRC.csv).</summary>
public interface IAssetBundleDataParser
{
	List<AssetBundleData> Parse(byte[] bytes);
}

/// <summary>
/// Base of the data downloaders: on Start (after its owner has subscribed to its events, and again
/// on ExecuteLoad) it runs DownloadAllCsv,
/// whose first step is usually DownloadSingleCsv: each location's GetAssetURL(i) + csvName is
/// tried in turn, the first success goes to SingleCsvFinish; when all fail mError is set and
/// SingleCsvFail runs.
/// </summary>
public abstract class Downloader : MonoBehaviour
{
	protected IAssetBundleDataParser mParser;
	protected bool mError;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		ExecuteLoad();
	}

	protected virtual void OnDestroy()
	{
	}

	public void ExecuteLoad()
	{
		mError = false;
		StartCoroutine(DownloadAllCsv());
	}

	protected abstract IEnumerator DownloadAllCsv();

	protected abstract void SingleCsvFinish(WWW www, string csvName);

	protected abstract void SingleCsvFail();

	protected IEnumerator DownloadSingleCsv(string csvName)
	{
		for (int i = 0; i < AssetLoader.LocationNum; i++)
		{
			string url = AssetLoader.GetAssetURL(i) + csvName;
			WWW www = new WWW(url);
			while (!www.isDone)
				yield return null;
			if (string.IsNullOrEmpty(www.error))
			{
				SingleCsvFinish(www, csvName);
				www.Dispose();
				yield break;
			}
			IssueUtility.IssueDL(IssueUtility.IssueCode.dl_csv_fail, url, new string[] { www.error });
			www.Dispose();
		}
		mError = true;
		SingleCsvFail();
	}
}
