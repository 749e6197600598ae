using System;
using System.Collections.Generic;
using System.IO;
using CsvHelper;
using UnityEngine;

/// <summary>
/// The game's texts by key, filled from the i18n table bundle (GameDataDownloader hands its main
/// TextAsset to Seti18nFromBundle).
///
/// i18n text format: CSV (RFC 4180 quoting, UTF-8). The first row is the header: "key" followed by
/// one column per language, named as dfLanguageCode names them (en_US, zh_TW, th_TH, RU), e.g.
///     key,en_US,zh_TW
///     cnt001,Loading,讀取中
///     tip004,"Aim for the tracks, they break first",...
/// Texts may hold string.Format placeholders ({0}); a line break inside a text is written as a
/// quoted newline. The language used is en_US when the table has it, else the first language
/// column; an empty cell falls back to the first language column. A key with no text gives the
/// key itself. Until the bundle comes, the texts are the app's own (Resources/Csv/i18n, the same
/// format): those shown before the tables are downloaded, as the loading screen's.
/// </summary>
public class Localization2
{
	private static Localization2 mInstance;

	private Dictionary<string, string> mTexts = new Dictionary<string, string>();

	public static Localization2 instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new Localization2();
				TextAsset own = Resources.Load<TextAsset>("Csv/i18n");
				if (own != null)
					mInstance.Seti18n(own.text);
			}
			return mInstance;
		}
	}

	public IEnumerable<string> Keys
	{
		get { return mTexts.Keys; }
	}

	public static string GetLang(string key)
	{
		return instance.Get(key);
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}

	public string Get(string key)
	{
		string text;
		if (key != null && mTexts.TryGetValue(key, out text))
			return text;
		return key;
	}

	public void Seti18nFromBundle(TextAsset asset)
	{
		if (asset == null)
		{
			Debug.LogError("Localization2: the i18n bundle holds no text");
			return;
		}
		Seti18n(asset.text);
	}

	public void Seti18n(string csv)
	{
		Dictionary<string, string> texts = new Dictionary<string, string>();
		using (CsvParser parser = new CsvParser(new StringReader(csv)))
		{
			string[] header = parser.Read();
			if (header == null || header.Length < 2)
				return;
			int column = Array.IndexOf(header, "en_US");
			if (column < 1)
				column = 1;
			string[] row;
			while ((row = parser.Read()) != null)
			{
				if (row.Length < 2 || string.IsNullOrEmpty(row[0]))
					continue;
				string text = column < row.Length ? row[column] : string.Empty;
				if (string.IsNullOrEmpty(text))
					text = row[1];
				texts[row[0]] = text;
			}
		}
		mTexts = texts;
	}
}

public static class LocalizationExtension
{
	public static string GetLang(this string key)
	{
		return Localization2.GetLang(key);
	}

	public static string Localize(this string key)
	{
		return Localization2.Localize(key);
	}
}
