/*
 * Shows a health bar that tracks one tank on screen through the UIFollow3DObject on the same
 * object. SetParam, called after Awake, binds the tank and sets the follow target three units
 * above it. Update hides the bar while no tank is bound or the tank is dead. BloodUpdate copies
 * the tank's blood percentage into the slider.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/Perform/TacticTankHUD")]
public class TacticTankHUD : MonoBehaviour
{
    [SerializeField]
    private Slider m_Bloodbar; //血條

    private UIFollow3DObject mUIFollow;

    private TankUnit mTankUnit;
    private TacticsPerformDatabase.TacticTankInfo mTankInfo;

    private static readonly Vector3 OFFSET = new Vector3(0, 3f, 0); //偏移

    void Awake()
    {
        mUIFollow = GetComponent<UIFollow3DObject>();
    }

    // Update is called once per frame
    void Update()
    {
        mUIFollow.SetEnabled(IsVisible());
    }

    private bool IsVisible()
    {
        return !(mTankUnit == null || mTankUnit.IsDeath);
    }

    //設定參數
    public void SetParam(Canvas canvas, Camera mainCam, TankUnit tankUnit)
    {
        mTankUnit = tankUnit;
        mTankInfo = mTankUnit.TankInfo;

        mUIFollow.SetParam(canvas, mainCam);
        mUIFollow.SetOffset(OFFSET);
        mUIFollow.SetFollow(mTankUnit.TankTs);
    }

    //釋放
    public void Release()
    {
        this.enabled = false;
        mUIFollow.Release();
        Destroy(gameObject);
    }

    //血量更新
    public void BloodUpdate()
    {
        m_Bloodbar.value = mTankUnit.BloodPercent;
    }
}
