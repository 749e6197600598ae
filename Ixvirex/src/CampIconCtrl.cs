using UnityEngine;

/// <summary>
/// 基地挂载在Icon,界面心的图标控制!
/// </summary>
public class CampIconCtrl : ScreenIconCtrl
{

}
