using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boot download (V3 Load adds it): tableCRC.csv, then every table bundle it lists into
/// GameDataDownloader's tables. The bundle list stays in assetBundleData for the map and asset
/// downloads. OnProgress gives the share of tables done (0 to 1); OnDownloadError is raised when
/// tableCRC.csv cannot be fetched, and ExecuteLoad then retries.
/// </summary>
public class CsvDownloader : GameDataDownloader
{
	public static List<AssetBundleData> assetBundleData;

	public new event Action<float> OnProgress;
	public event Action OnDownloadError;

	protected override void Awake()
	{
		base.OnProgress += NotifyProgress;
		base.Awake();
	}

	protected override void SingleCsvFinish(WWW www, string csvName)
	{
		assetBundleData = mParser.Parse(www.bytes);
		base.SingleCsvFinish(www, csvName);
	}

	protected override void SingleCsvFail()
	{
		base.SingleCsvFail();
		if (OnDownloadError != null)
			OnDownloadError();
	}

	private void NotifyProgress(string fileName, float progress)
	{
		if (OnProgress != null)
			OnProgress(progress);
	}
}
