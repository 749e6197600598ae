/*
 * A test script that kicks the tank turret along its local z axis when Space is pressed, using a
 * one-second DaikonForge tween with punch easing.
 */
using UnityEngine;
using DaikonForge.Tween;

public class RecoilTest : MonoBehaviour 
{
	#region Variable
    [SerializeField] private float m_RecoiForce = 0.1f;

    #endregion Variable

    #region Method
    /// <summary>
    /// Each read scans every TankReplace child, inactive ones included. It returns the turret part
    /// of the first one sitting at local origin, or null when none does.
    /// </summary>
    private Transform TurretTs
    {
        get
        {
            TankReplace[] tkReplaces;
            tkReplaces = transform.GetComponentsInChildren<TankReplace>(true);
            foreach (var tkReplace in tkReplaces)
            {
                var ts = tkReplace.transform;
                if (ts.localPosition == Vector3.zero)
                {
                    return ts.GetComponentInChildren<TankParts>().GetPart(Tank.Part.Turret);
                }
            }

            return null;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            PlayGunRecoil();
        }
    }

    private void PlayGunRecoil()
    {
        if (TurretTs == null)
        {
            return;
        }

        var ts = TurretTs;
        var tween = Tween<float>.Obtain();
        tween.SetDuration(1.0f);
        // With a relative end and a start of 0, the tween runs toward an end value of -0.1.
        tween.SetEndRelative(true);
        tween.SetStartValue(0.0f);
        tween.SetEndValue(-0.1f);

        tween.SetEasing(TweenEasingFunctions.Punch);
        tween.SetAutoCleanup(true);
        tween.OnExecute(delegate(float posZ)
            {
                // Each step writes the tweened value straight into local z and keeps x and y.
                ts.localPosition = TweenTools.SetVector3(ts.localPosition, TweenTools.Component.Z, posZ);
            });
        tween.Play();
    }
   
    #endregion Method
}
