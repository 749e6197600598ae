/*
 * A MonoBehaviour whose Start and Update hooks have empty bodies, so it holds no state and runs no
 * logic.
 */
using UnityEngine;

/// <summary>
/// 遊戲設定
/// </summary>
public class U_GameOptionUI : MonoBehaviour
{
    // ============================================================
    // MonoBehavior Event
    // ============================================================
    #region Public Method

    void Start ()
    {
    }

    void Update ()
    {
    }

    #endregion Public Method
}
