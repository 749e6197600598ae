using System;

/// <summary>
/// i18n Element
/// </summary>
[Serializable]
public class i18nElement : Element
{
    /// <summary>
    /// 目前支援的語系資料
    /// 目前支援的語系有二種
    /// 1：是使用 LangTag  en-US|zh-TW|zh-CH
    /// 2：是使用 CountryCode ko-KR|th-TH|vi-VN
    /// </summary>
    public string[] Values;
}
