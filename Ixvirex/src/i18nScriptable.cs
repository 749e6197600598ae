/*
 * Localization table asset. Content entries map an Id to per-language strings, looked up by locale
 * index through a lazily cached dictionary, and DefinedLangs maps locale strings to language ids
 * and indexes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class i18nScriptable : ScriptableBase<i18nElement>
{
    /// <summary>
    /// Not stored with the asset, so it is null until the first GetDictionary call and then reused;
    /// later Content changes are not picked up.
    /// </summary>
    [NonSerialized]
    private Dictionary<string, string[]> mCachedDictionary;

    /// <summary>
    /// 預設語系
    /// </summary>
    public List<LangElement> DefinedLangs;
    /// <summary>
    /// 版本
    /// </summary>
    public string Version;

    /// <summary>
    /// CreatedReason:Make sure that there is such a key in Content.
    /// </summary>
    public bool ContainsKey(string key)
    {
        return GetDictionary().ContainsKey(key);
    }

    public Dictionary<string, string[]> GetDictionary()
    {
        Dictionary<string, string[]> dict;

        if (null == mCachedDictionary)
        {
            // The field is set before filling, so a duplicate Id, which makes Add throw, leaves a
            // partly filled cache for later calls.
            dict = mCachedDictionary = new Dictionary<string, string[]>();

            for (int i = 0; i < Content.Count; i++)
            {
                dict.Add(Content[i].Id, Content[i].Values);
            }
        }
        else
        {
            dict = mCachedDictionary;
        }

        return dict;
    }

    /// <summary>
    /// 取得翻譯
    /// </summary>
    /// <param name="localeIndex"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetValue(int localeIndex, string key)
    {
        string[] value;

        var dict = GetDictionary();

        if (dict.TryGetValue(key, out value))
        {
            // localeIndex must fit the entry's Values array; a missing key returns the key itself.
            return value[localeIndex];
        }

        return key;
    }

    /// <summary>
    /// 以Locale取得語言名稱
    /// </summary>
    /// <param name="locale"></param>
    /// <returns></returns>
    public string GetLang(string locale)
    {
        int langIndex = GetLangIndex(locale);

        if (langIndex >= 0)
        {
            return DefinedLangs[langIndex].Id;
        }

        return null;
    }

    /// <summary>
    /// 以Locale取得語言編號
    /// </summary>
    /// <param name="locale"></param>
    /// <returns></returns>
    public int GetLangIndexByLocale(string locale)
    {
        // Exact Id match ignoring case; -1 when none matches.
        return DefinedLangs.FindIndex(lang => lang.Id.Equals(locale, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// 以Locale取得語言編號
    /// </summary>
    /// <param name="locale"></param>
    /// <returns></returns>
    public int GetLangIndex(string locale)
    {
        // The first language with a non-empty tag that locale starts with, ignoring case, wins;
        // e.g. zh-TW matches a tag zh, so list order settles overlaps.
        return DefinedLangs.FindIndex(lang => lang.LangTags.Exists(tag => !string.IsNullOrEmpty(tag) && locale.StartsWith(tag, StringComparison.OrdinalIgnoreCase)));
    }
}
