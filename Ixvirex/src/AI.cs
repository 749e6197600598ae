using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the computer tanks: behaviour state, movement target, aggro table and the shared
/// lists of tanks and AIs in the battle. Subclasses decide each frame in UpdateBehaviour.
/// </summary>
public class AI : MonoBehaviour
{
    public enum IdleBehavior
    {
        NotRun,
        RandomRun,
    }

    /// <summary>
    /// Every tank in the battle (the managed objects that are tanks), as AI targets.
    /// </summary>
    public static List<Tank> TankList
    {
        get
        {
            List<Tank> tanks = new List<Tank>();
            foreach (ManagedObject mo in ManagedObject.All)
            {
                Tank tank = mo as Tank;
                if (tank != null) tanks.Add(tank);
            }
            return tanks;
        }
    }

    /// <summary>
    /// Every live AI.
    /// </summary>
    public static List<AI> AIList = new List<AI>();

    public IdleBehavior AiIdleBehavior = IdleBehavior.RandomRun;
    public float GunFireTime = 3f;
    public float MoveSpeed = 5.5f;
    public float LockAtkPlayerDistance = 100f;
    public bool AutoAttack;
    public bool IsFixedPostion;
    public int MovePathPoint;

    protected AIBehaviour Behaviour = AIBehaviour.Idle;
    /// <summary>
    /// True moves the tank through its own MoveBehaviour instead of the NavMeshAgent.
    /// </summary>
    protected bool NewControl;
    protected bool UpdateMovePostion;
    protected Vector3 mTargetPostion = Vector3.zero;

    /// <summary>
    /// Aggro per attacking tank: damage taken from it.
    /// </summary>
    protected Dictionary<Tank, float> Aggro = new Dictionary<Tank, float>();

    private Transform mTrans;

    public Transform Trans
    {
        get
        {
            if (mTrans == null) mTrans = transform;
            return mTrans;
        }
    }

    public Vector3 TargetPostion { get { return mTargetPostion; } }

    /// <summary>
    /// Distance to the move target under which it counts as reached.
    /// </summary>
    public virtual float NextToDistance { get { return 1f; } }

    protected bool CheckNextToMovePos
    {
        get
        {
            Vector3 flat = mTargetPostion - Trans.position;
            flat.y = 0f;
            return flat.magnitude <= NextToDistance;
        }
    }

    protected virtual void Awake()
    {
        mTrans = transform;
        AIList.Add(this);
    }

    protected virtual void OnDestroy()
    {
        AIList.Remove(this);
    }

    public void AddTankAggro(Tank tank, float damage)
    {
        if (tank == null)
        {
            return;
        }
        float aggro;
        Aggro.TryGetValue(tank, out aggro);
        Aggro[tank] = aggro + damage;
    }

    /// <summary>
    /// Flat direction from the tank to its move target, normalized; zero on arrival.
    /// </summary>
    protected Vector3 MoveDir()
    {
        if (CheckNextToMovePos)
        {
            return Vector3.zero;
        }
        Vector3 dir = mTargetPostion - Trans.position;
        dir.y = 0f;
        return dir.normalized;
    }

    protected void SetMoveTargetPostion(Vector3 position)
    {
        mTargetPostion = position;
        UpdateMovePostion = true;
        ++MovePathPoint;
    }

    protected void SetMoveTargetPostion(NavMeshAgent agent, Vector3 position)
    {
        SetMoveTargetPostion(position);
        if (agent != null && agent.enabled)
        {
            agent.SetDestination(position);
        }
    }

    protected virtual void UpdateBehaviour() { }
    protected virtual void Accatk() { }
    protected virtual void Move() { }
    protected virtual void Die() { }
}
