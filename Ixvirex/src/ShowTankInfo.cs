/*
 * Reads the camouflage, paint and decal ids and the gun, gun2, hull and turret entries of one
 * vehicle dictionary into strings, each converted through Utility.ConvertToString.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;


public class ShowTankInfo {

    public string Camouflage;
    public string Paint;
    public string Decal;
    public string Gun2;
    public string Hull;
    public string Gun;
    public string Turret;
    public ShowTankInfo(object obj)
    {
        Dictionary<string, object> dic = obj as Dictionary<string, object>;
        if (null != dic)
        {
            object val;
            // A missing key gives an empty string, which is also the fallback passed to the
            // conversion.
            Camouflage = dic.TryGetValue("camouflage", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            Turret = dic.TryGetValue("turret", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            Paint = dic.TryGetValue("paint", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            Decal = dic.TryGetValue("decal", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            Gun2 = dic.TryGetValue("gun2", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            Hull = dic.TryGetValue("hull", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            Gun = dic.TryGetValue("gun", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
        }
        else
        {
            // A null or non-dictionary input leaves every field as an empty string rather than
            // null.
            Clear();
        }
    }
    private void Clear()
    {
        Camouflage = Paint = Decal = Gun2 = Hull = Gun = Turret = string.Empty;
    }
}
