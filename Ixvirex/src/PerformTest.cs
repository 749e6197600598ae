/*
 * Test harness that maps the number keys 1 to 4 to calls on the battle UI manager, so damage
 * numbers and the team info slide-in and slide-out can be triggered by hand in play mode; each key
 * press forwards straight to TacticBattleUIManager.
 */
using UnityEngine;

public class PerformTest : MonoBehaviour
{
    [SerializeField]
    private TacticBattleUIManager m_BattleUIMgr;

    [SerializeField]
    private Transform m_TestTarget;

    private void Awake()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Each key is checked on its own, so several keys pressed in the same frame all fire, in
        // the order 1 to 4.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            TestDamageNum();
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            PlayTeamInfoTweenIn(true);
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            PlayTeamInfoTweenIn(false);
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            PlayTeamInfoTweenOut();
        }
    }

    /// <summary>
    /// 測試噴傷害
    /// </summary>
    private void TestDamageNum()
    {
        m_BattleUIMgr.ShowDamage(m_TestTarget.position, 999);
    }

    /// <summary>
    /// 測試噴訓令資訊
    /// </summary>
    private void PlayTeamInfoTweenIn(bool tweenIn)
    {
        m_BattleUIMgr.PlayTeamInfoTweenIn(tweenIn);
    }

    /// <summary>
    /// 測試收訓令
    /// </summary>
    private void PlayTeamInfoTweenOut()
    {
        m_BattleUIMgr.PlayTeamInfoTweenOut();
    }
}
