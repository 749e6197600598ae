/*
 * Lets a scene-placed effect be driven from the inspector. The EtMgr getter adds an EffectMgr on
 * first use, gives it the GameObject's name as id and reads its EffectSetting, and the context
 * menu items play or stop it.
 */
using UnityEngine;

public class EffectConfig : MonoBehaviour 
{
    #region Variable

    [SerializeField]
    private EffectMgr mEtMgr;

    #endregion Variable

    #region Property
    public EffectMgr EtMgr 
    {
        get
        {
            if (mEtMgr == null)
            {
                // This setup runs once, on the first read of EtMgr or Setting. It is skipped when
                // mEtMgr was already assigned in the inspector.
                mEtMgr = gameObject.AddComponent<EffectMgr>();
                mEtMgr.SetId(gameObject.name);
                mEtMgr.SetConfig(gameObject);
            }
            return mEtMgr;
        }
    }

    public EffectSetting Setting
    {
        get
        {
            return EtMgr.Setting;
        }
    }

    #endregion Property

    [ContextMenu("PlayEffect")]
    public void PlayEffect()
    {
        EtMgr.PlayEffect();
    }

    [ContextMenu("StopEffect")]
    public void StopEffect()
    {
        EtMgr.StopEffect();
    }
}
