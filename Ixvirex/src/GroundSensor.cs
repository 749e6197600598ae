using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Senses the ground under a point of the tank (a track corner or the hull): HasTouch is true
/// while ground of SweepLayer lies within reach below it. With HasRecordTouchObject set it also
/// keeps the trigger objects it passes through (grass), for GrassEffect.
/// </summary>
public class GroundSensor : MonoBehaviour
{
    private const float SWEEP_HEIGHT = 0.5f;
    private const float SWEEP_DISTANCE = 1.5f;

    /// <summary>
    /// Layer searched for ground; -1 searches every layer.
    /// </summary>
    public int SweepLayer = -1;
    public bool Enable = true;
    public bool HasRecordTouchObject;

    private bool mHasTouch;
    private List<GameObject> mTouchObjectList = new List<GameObject>();

    public bool HasTouch { get { return Enable && mHasTouch; } }

    public List<GameObject> TouchObjectList { get { return mTouchObjectList; } }

    private void Update()
    {
        if (!Enable)
        {
            mHasTouch = false;
            return;
        }
        int mask = SweepLayer < 0 ? Physics.DefaultRaycastLayers : 1 << SweepLayer;
        Vector3 origin = transform.position + Vector3.up * SWEEP_HEIGHT;
        mHasTouch = Physics.Raycast(origin, Vector3.down, SWEEP_HEIGHT + SWEEP_DISTANCE, mask);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (HasRecordTouchObject && !mTouchObjectList.Contains(other.gameObject))
        {
            mTouchObjectList.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        mTouchObjectList.Remove(other.gameObject);
    }

    private void OnDisable()
    {
        mHasTouch = false;
        mTouchObjectList.Clear();
    }
}
