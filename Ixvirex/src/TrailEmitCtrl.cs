/*
 * Caches every trail under this object, inactive ones included, and clears them on Start and on
 * each enable so a reused object starts with no old trail.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

/// <summary>
/// 特效脚本，用于拖尾效果清除，因为某些拖尾组件挂在Mono上，没有做ClearSystem处理
/// </summary>
public class TrailEmitCtrl : MonoBehaviour
{
    private TrailRenderer_Base[] mTrail;

    private void Awake()
    {
        mTrail = GetComponentsInChildren<TrailRenderer_Base>(true);
    }

    private void Start()
    {
        ClearSystem();
    }

    private void OnEnable()
    {
        ClearSystem();
    }

    private void ClearSystem()
    {
        foreach (var trail in mTrail)
        {
            trail.ClearSystem(true);
        }
    }
}
