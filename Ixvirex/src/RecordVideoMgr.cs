/*
 * Keeps static recording and sharing flags for one scene object. Awake registers the component as
 * Instance and clears both flags, and OnDestroy clears Instance again. IsRecordingSupported
 * reports false, so IsButtonVisible reports false whatever IsRecord holds.
 */
using UnityEngine;
using System;

public class RecordVideoMgr : MonoBehaviour {

    private static RecordVideoMgr m_instance;

    public static RecordVideoMgr Instance {
        get { return m_instance; }
        private set { m_instance = value; }
    }

    private static bool m_is_record;
    /// <summary>
    /// 是否在錄自己的影片
    /// </summary>
    /// <value><c>true</c> if this instance is record; otherwise, <c>false</c>.</value>
    public static bool IsRecord {
        get { return m_is_record; }
        private set { m_is_record = value; }
    }

    /// <summary>
    /// 設備是否支持录屏功能
    /// </summary>
    public static bool IsRecordingSupported {
        get { return false; }
    }

    public static bool IsButtonVisible {
        get { return IsRecordingSupported && IsRecord; }
    }

    public static event Action ShareNotify;

    private static bool m_is_share;

    public static bool IsShare {
        get { return m_is_share; }
        private set { m_is_share = value; }
    }

    /// <summary>
    /// Static flags outlive the component, so each new instance resets them when it wakes.
    /// </summary>
    void Awake() {
        Instance = this;
        IsRecord = false;
        IsShare = false;
    }

    /// <summary>
    /// Once the object is gone, callers see a null Instance.
    /// </summary>
    void OnDestroy() {
        Instance = null;
    }

    public static void PlayLastRecording() {

    }

    public static void ShareVideo() {

    }

    public static void GameCompleteEnd() {
    }

    public static void GameLeave() {
    }

}
