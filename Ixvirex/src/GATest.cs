/*
 * Starts GoogleTracker on Awake. Pressing 1 starts its speed measurement, and Space calls
 * LogTiming.
 */
using UnityEngine;

public class GATest : MonoBehaviour {
    private void Awake() {
        GoogleTracker.Initial();
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            GoogleTracker.StartMeasureSpeed();
        }

        if (Input.GetKeyDown(KeyCode.Space)) {
            LogTiming();
        }
    }

    private void LogTiming() {
    }
}
