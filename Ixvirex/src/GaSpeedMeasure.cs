/*
 * Takes one timed performance sample per run. StartMeasure waits 30 seconds and then resets the
 * FPS and socket ping testers. For the next 10 seconds of in-game frames, Update feeds both
 * testers. Once that window ends, it logs their averages and the Unity network ping through
 * GoogleTracker, tagged with the scene name and player count. The component stays disabled except
 * during the sampling window.
 */
using System.Collections;
using UnityEngine;

public class GASpeedMeasure : MonoBehaviour {
    private const float DELAY_TIME = 30f;
    private const float TIME_INTERVAL = 10f;

    // ===========================================================

    private float JudgeAveragePing {
        // Only a client has a server connection to ping, so it uses the first connection. Every
        // other peer type reports 0.
        get { return (Network.peerType == NetworkPeerType.Client) ? Network.GetAveragePing(Network.connections[0]) : 0f; }
    }

    private string SceneName {
        get { return string.IsNullOrEmpty(Client.Instance.SceneName) ? "Unknow" : Client.Instance.SceneName; }
    }
    private string PlayerNum {
        get { return string.Format("玩家人數[{0}]", (U_BattleInfoInGame.BATTLE_DATA_LIST != null) ? U_BattleInfoInGame.BATTLE_DATA_LIST.Count : 0); }
    }

    // ===========================================================

    private float mTime;

    private FPSTester mFPSTester = new FPSTester();
    private SocketPingTester mSocketPingTester = new SocketPingTester();

    // ===========================================================

    private void Awake() {
        // Keeps Update from running until the delayed coroutine enables the component.
        SetEnable(false);
    }

    // ===========================================================

    public void StartMeasure() {
        // Calling again restarts the 30-second delay rather than running two measurements.
        StopAllCoroutines();
        StartCoroutine(CoStartMeasure());
    }

    private IEnumerator CoStartMeasure() {
        yield return new WaitForSeconds(DELAY_TIME);
        mTime = TIME_INTERVAL;

        mFPSTester.Start();
        mSocketPingTester.Start();
        SetEnable(true);
    }

    private void StopMeasure() {
        SetEnable(false);
    }

    // ===========================================================

    private void Update() {
        // 進入遊戲後，才會開始記錄
        if (SceneMgr.InGame && ((mTime -= Time.deltaTime) > 0f)) {
            mFPSTester.Update();
            mSocketPingTester.Update();
        } else {
            // Also reached at once if the scene is not in game, because the countdown is then
            // skipped. Disabling stops further Update calls, so the results are logged only once
            // per run.
            StopMeasure();

            RecordAverageFPS();
            RecordAverageSocketPing();
            RecordAverageJudgePing();
        }
    }

    private void SetEnable(bool enable) {
        this.enabled = enable;
    }

    // ===========================================================

    private void RecordAverageFPS() {
        // The FPS average is multiplied by 1000, so an average of 50 is logged as 50000.
        GoogleTracker.LogTiming(GoogleTracker.Timing.Category.GAME_FPS, mFPSTester.Average * 1000, SceneName, PlayerNum);
    }

    private void RecordAverageSocketPing() {
        GoogleTracker.LogTiming(GoogleTracker.Timing.Category.SOCKET_FPS, mSocketPingTester.Average, SceneName, PlayerNum);
    }

    private void RecordAverageJudgePing() {
        GoogleTracker.LogTiming(GoogleTracker.Timing.Category.JUDGE_FPS, JudgeAveragePing, SceneName, PlayerNum);
    }
    
}
