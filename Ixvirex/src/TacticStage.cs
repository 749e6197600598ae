/*
 * Inspector-set holder for one tactics scene that exposes its id, scene info, camera animator and
 * area blocks read-only. AreaAnimEnd forwards a finished area animation's id to AreaAnimComplete
 * subscribers.
 */
using UnityEngine;
using System;
using Ixvirex;

[AddComponentMenu("Tactics/TacticStage")]
public class TacticStage : MonoBehaviour
{
    [SerializeField]
    private string m_SceneID; //場景識別 ID

    [SerializeField]
    private SceneInfo m_SceneInfo; //場景資料

    [SerializeField]
    private Animator m_CamAni; //戰棋相機動畫

    [SerializeField]
    
    private TacticArea[] m_Area; //戰棋場景區塊分區

    public event System.Action<int> AreaAnimComplete; //區塊動畫播放完畢

    public string SceneID { get { return m_SceneID; } } //場景識別ID
    public SceneInfo SceneInfo { get { return m_SceneInfo; } } //場景資訊
    public Animator CamAni { get { return m_CamAni; } } //相機動畫
    public TacticArea[] Area { get { return m_Area; } } //區塊資訊

    private void OnDestroy()
    {
        // Drops subscribers so the destroyed stage no longer holds their handlers.
        AreaAnimComplete = null;
    }

    //播完時呼應
    public void AreaAnimEnd(int animId)
    {
        if(AreaAnimComplete != null)
        {
            AreaAnimComplete(animId);
        }
    }
}
