/*
 * Exposes the aim, radar and sensor transforms assigned in the Inspector so other code can read
 * them without searching the hierarchy.
 */
using UnityEngine;

public class TankPlugin : MonoBehaviour {
    [SerializeField] Transform mAimGroup;
    [SerializeField] Transform[] mAimPoints;
    [SerializeField] Transform[] mRadarPoints;
	[SerializeField] Transform mRotateSensor;
	[SerializeField] GroundSensor[] mGroundSensors;


    public Transform AimGroup { get { return mAimGroup; } }
	public Transform RotateSensor {get { return mRotateSensor;}}
    public Transform[] AimPoints { get { return mAimPoints; } }
    public Transform[] RadarPoints { get { return mRadarPoints; } }

    public GroundSensor[] GroundSensors { get { return mGroundSensors; } }

	public void SetRotateSensorEnabled( bool value )
	{
		// Unity's implicit bool check skips the call when no rotate sensor is assigned.
		if( mRotateSensor ) mRotateSensor.gameObject.SetActive( value );
	}

}
