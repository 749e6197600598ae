/*
 * Serializable row holding an upper and a lower title string.
 */
using System;

[Serializable]
public class AINameElement : Element {
    public string TopName;                 // 上標名稱
    public string EndName;                 // 下標名稱
}
