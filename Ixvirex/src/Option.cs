/*
 * Holds the player's settings as static fields, each mirrored to PlayerPrefs under a fixed key
 * whenever its property is set. The static constructor reads every key with a default and assigns
 * it through the same setters, so loading also writes each value back, applies the quality level
 * and raises the music and sound events. Setting MusicEnable or SoundEnable later passes the new
 * value to subscribers of OnMusicEnable and OnSoundEnable. Booleans are stored as 1 or 0 and read
 * back as true only when the stored integer is exactly 1.
 */
using System;

public static class Option
{
    /// <summary>
    /// Quality levels handed to QualitySettings.SetQualityLevel. They are ordered so that
    /// IsReachRequestQuality can compare them with &gt;=.
    /// </summary>
    public const int QualityLow = 0;
    public const int QualityMedium = 1;
    public const int QualityHigh = 2;

    private static bool mIsNotification;
    private static bool mIsSavePassword;
    private static bool mMusicEnable;
    private static bool mSoundEnable;
    private static int mQuality;
    private static bool mSimpleMoveMode;
    private static float mCameraSensitivity;
    private static bool mSingleTapShoot;
    private static bool mAimAndRelease;
    private static bool mY_AxisBehavior;
    /// <summary>
    /// Starts at 1, but the static constructor replaces it with the stored or default value.
    /// </summary>
    private static float mButtonOpacity = 1f; 
    private static float mControlButtonX; 
    private static float mControlButtonY; 
    private static float mFireButtonX;  
    private static float mFireButtonY; 
    private static float mSeconderyButtonX; 
    private static float mSeconderyButtonY;
    private static float mTelescopeX;  
    private static float mTelescopeY; 
    private static bool mAutoRecordVideo;

    /// <summary>
    /// Default on-screen positions of the movable controls. The static constructor uses them as
    /// PlayerPrefs defaults for the matching X and Y keys when nothing is stored.
    /// </summary>
    public static readonly UnityEngine.Vector2 DefaultControlButtonPos = new UnityEngine.Vector2(183, 183);
    public static readonly UnityEngine.Vector2 DefaultFirePos = new UnityEngine.Vector2(145, 230);
    public static readonly UnityEngine.Vector2 DefaultSpFirePos = new UnityEngine.Vector2(246, 80.5f); 
    public static readonly UnityEngine.Vector2 DefaultTelescopePos = new UnityEngine.Vector2(285, 210);

    /// <summary>
    /// Raised from the setters with the new value. The static constructor runs before any handler
    /// can be added, so handlers added later are not called for the loaded values.
    /// </summary>
    public static event Action<bool> OnMusicEnable;
    public static event Action<bool> OnSoundEnable;

    #region property
    public static bool IsNotification
    {
        get 
        { 
            return mIsNotification; 
        }
        set 
        { 
            mIsNotification = value;
            // PlayerPrefs writes to disk when the application quits or PlayerPrefs.Save is called,
            // not on each set.
            UnityEngine.PlayerPrefs.SetInt("IsNotification", value ? 1 : 0);
        }
    }
 
    public static bool IsSavePassword
    {
        get
        {
            return mIsSavePassword;
        }
        set
        {
            mIsSavePassword = value;
            UnityEngine.PlayerPrefs.SetInt("IsSavePassword", value ? 1 : 0);
        }
    }

    public static bool MusicEnable
    {
        get
        {
            return mMusicEnable;
        }
        set
        {
            mMusicEnable = value;
            UnityEngine.PlayerPrefs.SetInt("MusicEnable", value ? 1 : 0);

            // Skips the call when nobody has subscribed, because invoking an event with no
            // handlers would throw.
            if (OnMusicEnable != null)
            {
                OnMusicEnable(mMusicEnable);
            }
        }
    }

    public static bool SoundEnable
    {
        get
        {
            return mSoundEnable;
        }
        set
        {
            mSoundEnable = value;
            UnityEngine.PlayerPrefs.SetInt("SoundEnable", value ? 1 : 0);

            if (OnSoundEnable != null)
            {
                OnSoundEnable(mSoundEnable);
            }
        }
    }
    
    public static int Quality
    {
        set
        {
            mQuality = value;
            UnityEngine.PlayerPrefs.SetInt("Quality", value);
            // Applies the level to Unity at once. The value is used as an index into the project's
            // quality levels (QualitySettings.names).
            UnityEngine.QualitySettings.SetQualityLevel(value);
        }
        get
        {
            return mQuality;
        }
    }
  
    public static bool SimpleMoveMode
    {
        set
        {
            mSimpleMoveMode = value;
            UnityEngine.PlayerPrefs.SetInt("SimpleMoveMode", value ? 1 : 0);
        }
        get
        {
            return mSimpleMoveMode;
        }
    }

    public static float CameraSensitivity
    {
        set
        {
            mCameraSensitivity = value;
            UnityEngine.PlayerPrefs.SetFloat("CameraSensitivity", value);
        }
        get
        {
            return mCameraSensitivity;
        }
    }

    public static bool SingleTapShoot
    {
        set
        {
            mSingleTapShoot = value;
            UnityEngine.PlayerPrefs.SetInt("SingleTapShoot", value ? 1 : 0);
        }
        get
        {
           return mSingleTapShoot;
        }
    }

    public static bool AimAndRelease
    {
        set 
        {
            mAimAndRelease =value;
            UnityEngine.PlayerPrefs.SetInt("AimAndRelease",value ?1 :0);
        }
        get
        {
            return mAimAndRelease;
        }
    }

    public static bool Y_AxisBehavior 
    {
        set
        {
            mY_AxisBehavior = value;
            UnityEngine.PlayerPrefs.SetInt("Y_AxisBehavior", value ? 1 : 0);
        }
        get
        {
            return mY_AxisBehavior;
        }
    }

    public static float ButtonOpacity
    {
        set
        {
            mButtonOpacity = value;
            UnityEngine.PlayerPrefs.SetFloat("ButtonOpacity", value);
        }
        get
        {
            return mButtonOpacity;
        }
    }

    public static float ControlButtonX
    {
        set
        {
            mControlButtonX = value;
            // Each position key string appears both here and in the static constructor. The two
            // must stay identical, or saved positions would not be read back.
            UnityEngine.PlayerPrefs.SetFloat("ControlButtonX_V3.1.0", value); 
        }
        get
        {
			return mControlButtonX;
        }
    }

    public static float ControlButtonY
    {
        set
        {
            mControlButtonY = value;
            UnityEngine.PlayerPrefs.SetFloat("ControlButtonY_V3.1.0", value);
        }
        get
        {
			return mControlButtonY; 
        }
    }

    public static float FireButtonX
    {
        set
        {
            mFireButtonX = value;
            UnityEngine.PlayerPrefs.SetFloat("FireButtonX_V3.1.0", value); 
        }
        get
        {
			return mFireButtonX ;
        }
    }

    public static float FireButtonY
    {
        set
        {
            mFireButtonY = value;
            UnityEngine.PlayerPrefs.SetFloat("FireButtonY_V3.1.0", value); 
        }
        get
        {
			return mFireButtonY; 
        }
    }

    public static float SeconderyButtonX
    {
        set
        {
            mSeconderyButtonX = value;
            UnityEngine.PlayerPrefs.SetFloat("SeconderyButtonX_V3.1.0", value);
        }
        get
        {
			return mSeconderyButtonX; 
        }
    }

    public static float SeconderyButtonY
    {
        set
        {
            mSeconderyButtonY = value;
            UnityEngine.PlayerPrefs.SetFloat("SeconderyButtonY_V3.1.0", value); 
        }
        get
        {
			return mSeconderyButtonY; 
        }
    }

    public static float TelescopeX
    {
        set
        {
            mTelescopeX = value;
            UnityEngine.PlayerPrefs.SetFloat("TelescopeX_V3.1.0", value); 
        }
        get
        {
			return mTelescopeX;
        }
    }

    public static float TelescopeY
    {
        set
        {
            mTelescopeY = value;
            UnityEngine.PlayerPrefs.SetFloat("TelescopeY_V3.1.0", value);
        }
        get
        {
			return mTelescopeY; 
        }
    }

    public static bool AutoRecordVideo 
    {
        set
        {
            mAutoRecordVideo = (value);
            UnityEngine.PlayerPrefs.SetInt("AutoRecordVideo", mAutoRecordVideo ?1:0);
        }
        get
        {
            return mAutoRecordVideo;
        }
    }
    #endregion

    /// <summary>
    /// Each line reads a stored value with a default and routes it through the property setter,
    /// which writes it back to PlayerPrefs. With nothing stored, every toggle defaults to on except
    /// AutoRecordVideo, Quality defaults to 1 (QualityMedium) and CameraSensitivity to 0.5.
    /// </summary>
    static Option()
    {
        IsSavePassword = UnityEngine.PlayerPrefs.GetInt("IsSavePassword", 1) == 1;
        IsNotification = UnityEngine.PlayerPrefs.GetInt("IsNotification", 1) == 1;

        MusicEnable = UnityEngine.PlayerPrefs.GetInt("MusicEnable", 1) == 1;
        SoundEnable = UnityEngine.PlayerPrefs.GetInt("SoundEnable", 1) == 1;

        // Calls SetQualityLevel during loading, so the first access to any Option member applies
        // the saved quality level.
        Quality = UnityEngine.PlayerPrefs.GetInt("Quality", 1);
        SimpleMoveMode = UnityEngine.PlayerPrefs.GetInt("SimpleMoveMode", 1) == 1;
        CameraSensitivity = UnityEngine.PlayerPrefs.GetFloat("CameraSensitivity", 0.5f);

        SingleTapShoot = UnityEngine.PlayerPrefs.GetInt("SingleTapShoot", 1) == 1;
        AimAndRelease = UnityEngine.PlayerPrefs.GetInt("AimAndRelease", 1) == 1;
        Y_AxisBehavior =  UnityEngine.PlayerPrefs.GetInt("Y_AxisBehavior",1) ==1;

        ButtonOpacity = UnityEngine.PlayerPrefs.GetFloat("ButtonOpacity", 1); 
        // Positions fall back to the default vectors one component at a time, so a stored X with a
        // missing Y mixes a saved value with a default one.
        ControlButtonX = UnityEngine.PlayerPrefs.GetFloat("ControlButtonX_V3.1.0", DefaultControlButtonPos.x);
        ControlButtonY = UnityEngine.PlayerPrefs.GetFloat("ControlButtonY_V3.1.0", DefaultControlButtonPos.y);
        FireButtonX = UnityEngine.PlayerPrefs.GetFloat("FireButtonX_V3.1.0", DefaultFirePos.x);
        FireButtonY = UnityEngine.PlayerPrefs.GetFloat("FireButtonY_V3.1.0", DefaultFirePos.y);
        SeconderyButtonX = UnityEngine.PlayerPrefs.GetFloat("SeconderyButtonX_V3.1.0", DefaultSpFirePos.x); 
        SeconderyButtonY = UnityEngine.PlayerPrefs.GetFloat("SeconderyButtonY_V3.1.0", DefaultSpFirePos.y); 
        TelescopeX = UnityEngine.PlayerPrefs.GetFloat("TelescopeX_V3.1.0", DefaultTelescopePos.x); 
        TelescopeY = UnityEngine.PlayerPrefs.GetFloat("TelescopeY_V3.1.0", DefaultTelescopePos.y);
        AutoRecordVideo = UnityEngine.PlayerPrefs.GetInt("AutoRecordVideo", 0) == 1;
    }

    /// <summary>
    /// True when the current level is at or above the requested one. With Quality 1, a request of
    /// QualityHigh (2) returns false and QualityLow (0) returns true.
    /// </summary>
    public static bool IsReachRequestQuality(int requestQuality)
    {
        return mQuality >= requestQuality;
    }
}
