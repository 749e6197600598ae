/*
 * Holds separate teammate and enemy objects and returns the animator of one of them, chosen by
 * team relationship.
 */
using UnityEngine;

public class DiscernTE : MonoBehaviour {

    [SerializeField]
    private GameObject TeamGo;

    [SerializeField]
    private GameObject EnemyGo;

    private Animator mTeamAni = null;

    private Animator mEnemyAni = null;

    private void Awake() {
        mTeamAni = FindAni(TeamGo);
        mEnemyAni = FindAni(EnemyGo);
    }

    /// <summary>
    /// Searches inactive children too and takes the first animator found. If there is none, it logs
    /// an error and returns null, which GetAssignAnim then passes on.
    /// </summary>
    private Animator FindAni(GameObject go) {
        Animator[] animators = go.GetComponentsInChildren<Animator>(true);
        if (animators.Length > 0) {
            return animators[0];
        }
        Debug.LogError(string.Format("DiscernTE 無法取得 {0} Animator", go.name));
        return null;
    }

    public Animator GetAssignAnim(bool isTeammate) {
        return isTeammate ? mTeamAni : mEnemyAni;
    }

    /// <summary>
    /// Hides both variants; nothing here turns either one back on.
    /// </summary>
    public void Reset() {
        TeamGo.SetActive(false);
        EnemyGo.SetActive(false);
    }
}
