using System.Collections;
using UnityEngine;

/// <summary>
/// How a scripted enemy uses its guns.
/// </summary>
public enum AIAtkType
{
    Null,
    MainGun,
    SpGun,
}

/// <summary>
/// The enemy of the tutorial and of single-player battles: idles or roams, turns on the player
/// within LockAtkPlayerDistance and fires its main gun when loaded; revives after a delay.
/// </summary>
public class EnemyTankAI : MonoBehaviour
{
    public Tank RefTank;
    public AI.IdleBehavior AiIdleBehavior = AI.IdleBehavior.RandomRun;
    public AIAtkType AIFireType = AIAtkType.MainGun;
    public int m_PriorityNo;
    public float LockAtkPlayerDistance = 60f;
    public bool AutoAtkPlayer = true;
    public Camp CampBehaviour;

    private Vector3 mRoamTarget;

    private void Update()
    {
        if (RefTank == null || !RefTank.IsAlive || !MainGame.GameStarted || MainGame.GameEnded)
        {
            return;
        }

        Tank player = MainGame.RefTank;
        if (AutoAtkPlayer && player != null && player.IsAlive
            && Vector3.Distance(RefTank.Trans.position, player.Trans.position) <= LockAtkPlayerDistance)
        {
            Vector3 dir = player.Trans.position - RefTank.Trans.position;
            RefTank.GunBehaviour.RotateGun(dir);
            if (AIFireType != AIAtkType.Null && RefTank.FireBehaviour.FireCheck())
            {
                RefTank.FireBehaviour.OnFire();
            }
        }
        else if (AiIdleBehavior == AI.IdleBehavior.RandomRun)
        {
            Roam();
        }
    }

    /// <summary>
    /// Drives to a random point near the camp (or its own spot), picking a new one on arrival.
    /// </summary>
    private void Roam()
    {
        Vector3 pos = RefTank.Trans.position;
        Vector3 flat = mRoamTarget - pos;
        flat.y = 0f;
        if (mRoamTarget == Vector3.zero || flat.magnitude < 3f)
        {
            Vector3 center = CampBehaviour != null ? CampBehaviour.Trans.position : pos;
            Vector2 r = Random.insideUnitCircle * 20f;
            mRoamTarget = center + new Vector3(r.x, 0f, r.y);
            return;
        }
        flat.Normalize();
        RefTank.MoveBehaviour.Move(new Vector2(flat.x, flat.z));
    }

    public void Revival(float delay)
    {
        StartCoroutine(CoRevival(delay));
    }

    private IEnumerator CoRevival(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (RefTank != null)
        {
            RefTank.HP = RefTank.MaxHp;
            RefTank.gameObject.SetActive(true);
        }
        mRoamTarget = Vector3.zero;
    }
}
