/*
 * Drives the tank's periscope reticle. LockDisplay switches between three looks: idle, locked, and
 * locked on a weak point. It toggles objects, resizes the cross and lock rings, recolours the
 * images and picks a per-frame spin. Update applies that spin only while the open flag last passed
 * to LockDisplay is set. StartReload mirrors one reload value into both fill images, and
 * ShowTargetTankWeakness keeps at most one tank showing its weak point.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 坦克潛望鏡UI
/// </summary>
public class PeriscopeLockUI : MonoBehaviour
{
    /// <summary>
    /// 待機
    /// </summary>
    public enum LockState
    {
        Normal,//待機
        Lock,
        LockWeakness
    }

    [SerializeField]
    private RectTransform m_CrossRT;

    [SerializeField]
    private Image m_LockImg;

    [SerializeField]
    private GameObject m_LockObj;

    [SerializeField]
    private RectTransform m_LockRT;

    [SerializeField]
    private GameObject m_IsLockObj;

    [SerializeField]
    private RectTransform m_IsLockRT;

    [SerializeField]
    private Text m_IsLockTipsTxt;

    [SerializeField]
    private Image m_Cross1;

    [SerializeField]
    private Image m_Cross2;

    [SerializeField]
    private Image m_Cross3;

    [SerializeField]
    private Image m_Cross4;

    [SerializeField]
    private Image m_Fill1;

    [SerializeField]
    private Image m_Fill2;

    private float mLockScaleYRange = 100;
    private float mLockScaleXRange;
    private float mRefValue;
    private bool mStartScaning;
    private float mReloadTime;
    /// <summary>
    /// Euler step added to both lock rings on each Update while scanning; it starts at 30 degrees
    /// about Z until the first LockDisplay call replaces it.
    /// </summary>
    private Vector3 mRotateV3 = new Vector3(0, 0, 30);
    private bool mLockSomeOne;
    private Tank mTargetTank;

    private void Update()
    {
        if (!mStartScaning)
        {
            return;
        }

        if (mRotateV3 != Vector3.zero)
        {
            // Rotate adds to the current rotation every frame, so the spin speed depends on frame
            // rate rather than elapsed time.
            m_LockRT.Rotate(mRotateV3);
            m_IsLockRT.Rotate(mRotateV3);
        }
    }

    /// <summary>
    /// 開始裝彈
    /// </summary>
    /// <param name="reloadValue"></param>
    public void StartReload(float reloadValue)
    {
        // Unity's Image clamps fillAmount to 0 to 1, so a value of 1.5 shows full and -0.2 shows
        // empty.
        m_Fill1.fillAmount = m_Fill2.fillAmount = reloadValue;
    }

    /// <summary>
    /// 標準狀態
    /// </summary>
    /// <param name="open"></param>
    /// <param name="state"></param>
    /// <param name="targetTank"></param>
    public void LockDisplay(bool open, LockState state = LockState.Normal, Tank targetTank = null)
    {
        // The open flag only gates the spin in Update; the visual setup for the chosen state below
        // runs whether open is true or false.
        mStartScaning = open;

        switch (state)
        {
            // 待機
            case LockState.Normal:
                m_LockObj.SetActive(true);
                m_IsLockObj.SetActive(false);
                uGUITools.SetActive(m_IsLockTipsTxt, false);
                // Only the Normal case restores the cross to 100 by 100; both lock states collapse
                // it to zero size.
                m_CrossRT.sizeDelta = new Vector2(100f, 100f);
                m_LockRT.sizeDelta = m_IsLockRT.sizeDelta = new Vector2(64, 64);

                m_LockImg.color = m_Cross4.color = m_Cross3.color = m_Cross2.color = m_Cross1.color = Color.white;

                mRotateV3 = Vector3.zero;
                // Resetting both rings to identity rotation removes any angle built up by the
                // weakness spin.
                m_LockRT.rotation = Quaternion.Euler(mRotateV3);
                m_IsLockRT.rotation = Quaternion.Euler(mRotateV3);
                // Only the Normal state clears the highlighted tank; the lock states leave
                // mTargetTank as it was.
                ShowTargetTankWeakness(null);
                break;

            case LockState.Lock:
                m_LockObj.SetActive(true);
                m_IsLockObj.SetActive(false);
                uGUITools.SetActive(m_IsLockTipsTxt, false);
                m_CrossRT.sizeDelta = new Vector2(0f, 0f);
                m_LockRT.sizeDelta = m_IsLockRT.sizeDelta = new Vector2(50f, 50f);
                m_LockImg.color = m_Cross4.color = m_Cross3.color = m_Cross2.color = m_Cross1.color = Color.red;
                mRotateV3 = Vector3.zero;
                break;

            // 鎖定敵人核心
            case LockState.LockWeakness:
                m_LockObj.SetActive(false);
                m_IsLockObj.SetActive(true);
                uGUITools.SetActive(m_IsLockTipsTxt, true);
                m_CrossRT.sizeDelta = new Vector2(0f, 0f);
                m_LockRT.sizeDelta = m_IsLockRT.sizeDelta = new Vector2(50f, 50f);

                m_LockImg.color = m_Cross4.color = m_Cross3.color = m_Cross2.color = m_Cross1.color = Color.red;

                // A step of 5 degrees about Z per frame gives the weakness ring its slow spin; the
                // other two states set the step to zero, which halts it.
                mRotateV3 = new Vector3(0f, 0f, 5f);
                break;
        }
    }

    /// <summary>
    /// 顯示敵人弱點
    /// </summary>
    /// <param name="targetTank"></param>
    private void ShowTargetTankWeakness(Tank targetTank)
    {
        // The previous tank's weakness is turned off first, so switching targets never leaves two
        // tanks highlighted; passing null only clears the current one.
        if (mTargetTank != null)
        {
            mTargetTank.ShowWeakness(false);
        }

        if (targetTank != null)
        {
            mTargetTank = targetTank;
            mTargetTank.ShowWeakness(true);
        }
        else
        {
            mTargetTank = null;
        }
    }
}
