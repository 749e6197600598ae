/*
 * Serializable row of one broadcast message in three languages.
 */
using System;

[Serializable]
public class BroadcastElement : Element {
    public string zh_TW;        // 中文
    public string en_US;        // 英文
    public string RU;           // 俄文
}
