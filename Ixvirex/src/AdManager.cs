/*
 * Forwards Unity application lifecycle events to static ad routines. Pausing the app pauses ads,
 * resuming resumes them, and quitting destroys them. The public ShowAd(handle, show) chooses
 * between showing and hiding one ad by its handle. The integer constants are size and
 * screen-position codes for the size and position arguments of SetupAdView.
 */
using UnityEngine;

public class AdManager : MonoBehaviour {

    public const int ADSIZE_BANNER			= 1;
    public const int ADSIZE_IAB_BANNER		= 2;
    public const int ADSIZE_IAB_LEADERBOARD	= 3;
    public const int ADSIZE_IAB_MRECT		= 4;
    public const int ADSIZE_SMART_BANNER	= 5;
    
    /// <summary>
    /// Position codes 1 to 9 run left, center, right within each row, with rows ordered bottom,
    /// vertical center, top.
    /// </summary>
    public const int AD_POSITION_LEFT_BOTTOM	= 1;
    public const int AD_POSITION_HCENTER_BOTTOM	= 2;
    public const int AD_POSITION_RIGHT_BOTTOM	= 3;
    public const int AD_POSITION_LEFT_VCENTER	= 4;
    public const int AD_POSITION_HCENTER_VCENTER= 5;
    public const int AD_POSITION_RIGHT_VCENTER	= 6;
    public const int AD_POSITION_LEFT_TOP		= 7;
    public const int AD_POSITION_HCENTER_TOP	= 8;
    public const int AD_POSITION_RIGHT_TOP		= 9;
    
    #region Native APIs
    static void SetupAdView(int size, string unitId, bool isInterstitial, int position,
                                string objectName, string methodName)
    {
       
    }

    static void ShowAd(int handle)
    {
        
    }

    static void HideAd(int handle)
    {
       
    }

    static void PauseAd()
    {
       
    }

    static void ResumeAd()
    {
       
    }

    static void DestroyAd()
    {
       
    }

    static void AddTestDevice(string deviceId)
    {

    }
    #endregion // Native APIs

    void Awake()
    {

    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
            PauseAd();
        else
            ResumeAd();
    }

    void OnApplicationQuit()
    {
        DestroyAd();
    }
   
    /// <summary>
    /// For true, overload resolution picks the static one-argument ShowAd, so this two-argument
    /// method does not call itself.
    /// </summary>
    public void ShowAd (int handle, bool show) {
        if (show)
            ShowAd(handle);
        else
            HideAd(handle);
    }
}
