/*
 * Flies a crystal bonus label between two UI positions. MoveToTarget adds the prefab under the
 * result performance panel when no instance exists. It then sets the move tween's endpoints and
 * the "+num" text on the instance and plays its tween group. When the group finishes, the handler
 * hooked in Awake forwards the event to OnTweenCompleted.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DaikonForge.Tween.Components;

public class U_LootGameCrystalBonus : UGUISingleton<U_LootGameCrystalBonus>
{
    private const string PREFAB_PATH = "Prefab/UGUIPrefab/UI/U_LootGameCrystalBonusItem";

    [SerializeField]
    private Image m_Icon;
    [SerializeField]
    private Text m_Num;
    [SerializeField]
    private TweenVector3Property m_TweenMove;
    [SerializeField]
    private TweenFloatProperty m_TweenFloat;
    [SerializeField]
    private TweenComponentGroup m_TweenGroup;

    public Action OnTweenCompleted;

    protected override void Awake()
    {
        base.Awake();
        m_TweenGroup.TweenCompleted += delegate (TweenPlayableComponent tween)
        {
            if (OnTweenCompleted != null)
            {
                OnTweenCompleted();
            }
        };
    }

    public void MoveToTarget(RectTransform from, RectTransform to, int num)
    {
        if (U_LootGameCrystalBonus.Instance == null)
        {
            uGUITools.AddPrefab(UGUISingleton<U_ResultComplete>.Instance.MyPerformancePanel.RectTrans, Resources.Load(PREFAB_PATH) as GameObject);
        }
        // This sets RectTrans on the object the method was called on, while the tween endpoints,
        // text and playback are set on Instance.
        RectTrans.position = from.position;
        U_LootGameCrystalBonus.Instance.m_TweenMove.StartValue = from.position;
        U_LootGameCrystalBonus.Instance.m_TweenMove.EndValue = to.position;
        U_LootGameCrystalBonus.Instance.m_Num.text = "+" + num;
        U_LootGameCrystalBonus.Instance.m_TweenGroup.Play();
    }
}
