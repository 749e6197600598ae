/*
 * Keeps a list of Beams and, unless this peer is a network client, sends it as JSON through
 * GameFlowMgr's NetworkFooBehaviour. A send happens after a beam was added or once BEAM_DURATION
 * seconds of real time have passed since the last send. UpdateTrackedBeams reconciles the list
 * with a JSON list of beams. Awake has to run first because it creates the list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 雷达
/// </summary>
public class Radar : MonoBehaviour {

    /* ==================== Sttaic Member ==================== */
	public static Radar		Instance = null;
    public const float      BEAM_DURATION = 8F;

    /* ==================== Member ==================== */
    private List<Beam>      mTrackedBeams   = null;
    private bool            mModified       = false;
    private float           mLastUpdate     = 0F;

    /* ==================== Property ==================== */
    public int TrackedBeams = 0;

    /* ==================== MonoBehaviour ==================== */
    private void Awake()
    {
        Instance = this;
        mTrackedBeams = new List<Beam>();
        mModified = false;
    }

    private void Update()
    {
        if (Network.isClient)
            return;
        
        // Example: with the last sync at 10s and nothing added, the next sync fires on the first
        // frame after 18s.
        if (mModified || Time.realtimeSinceStartup - mLastUpdate > Radar.BEAM_DURATION)
        {
            SyncRadar();
        }
    }

    private void SyncRadar()
    {
        // If either object is missing, mModified and mLastUpdate stay unchanged, so the sync is
        // tried again on every later frame.
        if (GameFlowMgr.Instance != null && GameFlowMgr.Instance.NetworkFooBehaviour != null)
        {
            mModified = false;
            mLastUpdate = Time.realtimeSinceStartup;
            GameFlowMgr.Instance.NetworkFooBehaviour.SyncRadar(Beam.Serialize(mTrackedBeams));
        }
    }

    /* ==================== 處理發現、丟失敵方坦克 ==================== */
    /// <summary>
    /// 當在線時過一陣子自動刷新一次現存的敵方坦克
    /// 客戶端的Network才會呼叫到這裡
    /// </summary>
    /// <param name="json">已序列化成string的當前雷達偵測到的坦克列表</param>
    public void UpdateTrackedBeams(string json)
    {
        // A beam whose tank is no longer live reads back as null and is skipped.
        Beam[] beams = Beam.Deserialize(json) ?? new Beam[0];
        // 不在列表中的坦克已丟失, 移出追蹤列表
        mTrackedBeams.RemoveAll(delegate(Beam b) {
            // A tracked beam survives only if the incoming array holds a non-null beam for the
            // same Tank reference; null list entries are dropped too.
            return (b == null) || !System.Array.Exists(beams, n => (n != null) && (n.BeamTank == b.BeamTank));
        });
        // 尚未被追蹤的坦克將被加入追蹤列表
        foreach (Beam beam in beams)
        {
            if (beam == null) continue;
            Tank t = beam.BeamTank;
            // Matching is by Tank reference, so an already tracked tank keeps its existing Beam
            // and BeamTime rather than the incoming one.
            if (!mTrackedBeams.Exists(delegate(Beam b) {
                return (b != null) && (b.BeamTank == t);
            }))
            {
                mTrackedBeams.Add(beam);
                mModified = true;
            }
        }
    }

    /* ==================== 被動事件 ==================== */
    private void OnDestroy()
    {
        Instance = null;
    }
}
