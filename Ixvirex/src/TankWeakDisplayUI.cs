/*
 * Marks on a small tank icon which side holds the weak point, and turns the body image to follow
 * the tank's heading while the turret image stays fixed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 坦克弱點顯示
/// </summary>
public class TankWeakDisplayUI : MonoBehaviour
{
    [SerializeField]
    private Image m_FontWeakImg;

    [SerializeField]
    private Image m_RightWeakImg;

    [SerializeField]
    private Image m_LeftWeakImg;

    [SerializeField]
    private Image m_BackWeakImg;

    [SerializeField]
    private RectTransform m_TankTurret; //弱點圖示坦克圖片

    [SerializeField]
    private RectTransform m_TankBody;

    private void Awake()
    {
        // All four markers start hidden, so nothing shows until ShowWeakness is called.
        uGUITools.SetActive(m_FontWeakImg, false);
        uGUITools.SetActive(m_RightWeakImg, false);
        uGUITools.SetActive(m_LeftWeakImg, false);
        uGUITools.SetActive(m_BackWeakImg, false);
    }

    /// <summary>
    /// 顯示弱點 , 透過坦克核心的位置來顯示
    /// </summary>
    /// <param name="tankWeakPart"></param>
    public void ShowWeakness(int tankWeakPart)
    {
        // All four markers are cleared first, so any value outside 1 to 4 leaves none shown.
        uGUITools.SetActive(m_FontWeakImg, false);
        uGUITools.SetActive(m_RightWeakImg, false);
        uGUITools.SetActive(m_LeftWeakImg, false);
        uGUITools.SetActive(m_BackWeakImg, false);

        switch (tankWeakPart)
        {
            case 1:
                uGUITools.SetActive(m_FontWeakImg, true);
                break;

            // Parts 2 and 3 both light the right and left markers together, so the icon does not
            // tell those two sides apart.
            case 2:
            case 3:
                uGUITools.SetActive(m_RightWeakImg, true);
                uGUITools.SetActive(m_LeftWeakImg, true);
                break;

            case 4:
                uGUITools.SetActive(m_BackWeakImg, true);
                break;
        }
    }

    /// <summary>
    /// 坦克旋轉(砲塔不旋轉)
    /// </summary>
    /// <param name="rot"></param>
    public void TurretRot(Vector3 rot)
    {
        // Only the Y angle of rot is used, mapped onto the UI's Z axis; for rot (0, 90, 0) the
        // body is set to (0, 0, 90).
        m_TankBody.localEulerAngles = new Vector3(0, 0, rot.y);
    }
}
