/*
 * Shows one driver portrait for a tank in the battle perform view. SetParam stores the tank info,
 * copies its team into mTeam and loads the figure at once. SetNoise overlays the portrait with the
 * shared noise sprite, and PlayShake jitters a separate RectTransform for half a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Tactics/Perform/DriverUnit")]
public class DriverUnit : MonoBehaviour
{
    public RectTransform RTs;

    [SerializeField]
    private uGUILoadDriverFigure m_LoadDriverFigure = null;

    [SerializeField]
    private RectTransform m_ShakeRTs;

    private const float SHAKE_TIME = 0.5f;
    private const float SHAKE_INTENSITY = 5.0f;
    private TacticsPerformDatabase.TacticTankInfo mTankInfo;

    public int mTeam;
    private IEnumerator mShakeCo = null;

    public int Index { get { return mTankInfo.Index; } }
    public string DriverID { get { return mTankInfo.DriverID; } }

    /// <summary>
    /// Figures are loaded only once GameDataDownloader has tank data; until then PicLoad silently
    /// does nothing.
    /// </summary>
    private static bool AssetIsExist
    {
        get
        {
            return (GameDataDownloader.TankData != null);
        }
    }

    public void SetParam(TacticsPerformDatabase.TacticTankInfo tankInfo)
    {
        mTankInfo = tankInfo;
        mTeam = mTankInfo.Team;

        PicLoad();
    }

    public void PicLoad()
    {
        string driverID = mTankInfo.DriverID;

        //driverIDが空ならそのままスキップ
        if (AssetIsExist && !string.IsNullOrEmpty(driverID))
            m_LoadDriverFigure.LoadFigure(driverID, new Vector2(60, 70), null);
    }

    public void SetNoise()
    {
        // overrideSprite is drawn instead of the loaded sprite without discarding it.
        m_LoadDriverFigure.DriverImage.overrideSprite = TacticBattleUIManager.Instance.GetNoiseRefSprite();
    }

    private void StopShake()
    {
        if (mShakeCo != null)
            StopCoroutine(mShakeCo);
    }

    public void PlayShake()
    {
        // Stopping the running shake first keeps only one coroutine writing anchoredPosition, so
        // repeated calls restart the 0.5 s window instead of stacking.
        StopShake();

        StartCoroutine(mShakeCo = CoShake(SHAKE_INTENSITY));
    }

    private IEnumerator CoShake(float shakeSize)
    {
        float startTime = Time.realtimeSinceStartup;
        Vector2 pos = Vector2.zero;
        // The window is measured with realtimeSinceStartup rather than scaled game time.
        while (Time.realtimeSinceStartup - startTime < SHAKE_TIME)
        {
            // Each step offsets by up to plus or minus SHAKE_INTENSITY (5) units on both axes, for
            // example (3.2, -4.7).
            pos.x = Random.Range(-shakeSize, shakeSize);
            pos.y = Random.Range(-shakeSize, shakeSize);
            m_ShakeRTs.anchoredPosition = pos;
            yield return new WaitForSeconds(0.01f);
        }
        m_ShakeRTs.anchoredPosition = Vector2.zero;

        mShakeCo = null;
    }
}
