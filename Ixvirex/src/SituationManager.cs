/*
 * Plays background explosions while a battle summary runs. SetParam supplies the tank list, and
 * Play starts a coroutine that keeps spawning an effect and a 3D sound near a random living tank.
 * Stop ends that coroutine. The list must be set before Play, because the coroutine reads it on
 * its first step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 概要表演管理
/// </summary>
public class SituationManager : MonoBehaviour
{
    /// <summary>
    /// 概要表演中關聯的對象列表
    /// </summary>
    private List<TankUnit> mTankList;

    /// <summary>
    /// 設定這次概要動畫表演中的相關戰車
    /// </summary>
    public void SetParam(List<TankUnit> tankList)
    {
        mTankList = tankList;
    }

    /// <summary>
    /// 開始概要表演
    /// </summary>
    public void Play()
    {
        StartCoroutine(PlaySituation());
    }

    /// <summary>
    /// 停止概要表演
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// 概要表演
    /// </summary>
    private IEnumerator PlaySituation()
    {
        List<TankUnit> aliveTanks;
        // The living tanks are filtered again on every pass, and the loop ends once two or fewer
        // remain.
        while ((aliveTanks = mTankList.FindAll(tankUnit => tankUnit.IsAlive)).Count > 2)
        {
            // Fewer living tanks give a longer wait. With 4 alive, delaySec is (10-4)*0.5 = 3, so
            // the wait is picked between 0.3 and 4 seconds.
            var delaySec = (10f - aliveTanks.Count) * 0.5f;

            yield return new WaitForSeconds(Random.Range(0.3f, delaySec + 1));

            var randomPos = GetRandomTank(aliveTanks).TankTs.position + Math3dUtility.GetRandomRangeXZForCircle(20);
            var rot = Random.rotationUniform;
            PlayEffect("e001b", randomPos, rot);
            SoundMgr.SimplePlaySfx3D("sfx_explode_e003", randomPos, 0f, 0f);
        }
    }

    private TankUnit GetRandomTank(List<TankUnit> aliveTanks)
    {
        return aliveTanks[Random.Range(0, aliveTanks.Count)];
    }

    /// <summary>
    /// 播放特效
    /// </summary>
    public static void PlayEffect(string id, Vector3 pos, Quaternion rot)
    {
        var assetName = string.Format("Tactics/Effect/{0}", id);

        var efMg = EffectMaker.Request(assetName, string.Empty);
        efMg.SetFixed(pos, rot);
        efMg.PlayEffect();
    }
}
