/*
 * Creates two effect objects for one team under a container and plays them through Animator
 * parameters. The terrain effect is triggered as a bonus or a nerf. The arrange effect takes its
 * type and win flag from the team's TacticsPerformDatabase data, where the team number comes from
 * the parent TeamControlUI. Either effect can be destroyed, and the play methods play their sound
 * whether or not the effect still exists.
 */
using UnityEngine;

[AddComponentMenu("Tactics/Perform/TeamArrangeUI")]
public class UIEffectManager : MonoBehaviour
{
    /// <summary>
    /// Hashes are computed once; the names must match the parameters in the prefabs' Animators.
    /// </summary>
    private static readonly int HASH_TERRAIN_BONUS = Animator.StringToHash("BonusTrigger");
    private static readonly int HASH_TERRAIN_NERF = Animator.StringToHash("NerfTrigger");

    private static readonly int HASH_ARRANGE = Animator.StringToHash("BuffState");
    private static readonly int HASH_WIN = Animator.StringToHash("WinLose");
    private static readonly int HASH_TRIGGER = Animator.StringToHash("BuffTrigger");

    [SerializeField]
    private GameObject m_TerrainPrefab = null;
    [SerializeField]
    private GameObject m_ArrangePrefab = null;
    [SerializeField]
    private RectTransform m_EffectContainer = null;

    private int mTeam = 0;
    private Animator mTerrainAni;
    private Animator mArrangeAni;
    private TacticsPerformDatabase.TeamData mData;

    public Vector3 EffectPoint
    {
        get { return m_EffectContainer.position; }
    }

    private void Awake()
    {
        // Throws if no TeamControlUI is found among the parents.
        mTeam = GetComponentInParent<TeamControlUI>().Team;
        mData = TacticsPerformDatabase.GetTeamData(mTeam);
        mTerrainAni = InitTerrain();
        mArrangeAni = InitArrange();
    }

    private Animator InitTerrain()
    {
        return CreateAnimator(m_TerrainPrefab);
    }

    private Animator InitArrange()
    {
        return CreateAnimator(m_ArrangePrefab);
    }

    private Animator CreateAnimator(GameObject prefab)
    {
        var effectObj = Instantiate(prefab) as GameObject;
        GameObjectTools.AddChild(m_EffectContainer, effectObj.transform, true, true);
        return effectObj.GetComponent<Animator>();
    }

    public void PlayTerrainEffect(bool isBonus)
    {
        SoundMgr.PlaySfx2D("intro_power");

        // After RemoveTerrainEffect destroys the object, Unity compares the destroyed Animator as
        // null, so this returns.
        if (mTerrainAni == null)
            return;

        mTerrainAni.SetTrigger(isBonus ? HASH_TERRAIN_BONUS : HASH_TERRAIN_NERF);
    }

    public void RemoveTerrainEffect()
    {
        if (mTerrainAni == null)
            return;

        // Destroys the whole effect object, not just the Animator component.
        Destroy(mTerrainAni.gameObject);
    }

    public void PlayArrangeEffect()
    {
        SoundMgr.PlaySfx2D("arrange_power");

        if (mArrangeAni == null)
            return;

        // The integer picks the state, and a positive ArrangePower sets WinLose true (zero or less
        // sets it false). The trigger fires only after both values are set.
        mArrangeAni.SetInteger(HASH_ARRANGE, mData.ArrangeType);
        mArrangeAni.SetBool(HASH_WIN, mData.ArrangePower > 0);
        mArrangeAni.SetTrigger(HASH_TRIGGER);
    }

    public void RemoveArrangeEffect()
    {
        if (mArrangeAni == null)
            return;

        Destroy(mArrangeAni.gameObject);
    }
}
