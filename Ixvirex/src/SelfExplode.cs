/*
 * Explodes as soon as it is enabled, with no movement. Its effect plays by polling every 0.1
 * seconds for an EffectSetting child, then attaching an EffectConfig once and reusing it.
 * Retrieval waits 5 seconds.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 地雷全屏伤害
/// </summary>
public class SelfExplode : BulletBase
{
    private EffectConfig mEffectConfig = null;

    protected override float RetrieveDelay { get { return 5f; } }

    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        Trajectory = new TrajectoryNull(this);
    }

    public override void Enabled()
    {
        base.Enabled();
        Explode();
    }

    protected override void PlayExplodeEffect(string id, Vector3 exPoint)
    {
        // The id and point are ignored; the effect is whatever hangs under the EffectSetting found
        // here.
        StartCoroutine(CoPlayExplodeEffect());
    }

    private IEnumerator CoPlayExplodeEffect()
    {
        // 效果尚未加载出来，查找挂载组件
        if (mEffectConfig == null)
        {
            EffectSetting setting = null;
            while ((setting = GetComponentInChildren<EffectSetting>()) == null)
            {
                // 稍后查找挂点
                yield return new WaitForSeconds(0.1f);
            }
            mEffectConfig = setting.gameObject.AddComponent<EffectConfig>();
        }
        if (mEffectConfig != null)
        {
            mEffectConfig.PlayEffect();
        }
    }
}
