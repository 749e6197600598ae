/*
 * Moves and turns its transform by a fading, alternating offset in a coroutine. Both public start
 * methods go through Restart, so only one shake runs at a time. The pose read when a shake starts
 * is restored at its end.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its transform (the camera) around its rest pose: each shake swings to the offset and
/// back at Speed, and each following one is smaller by Diminish.
/// </summary>
public class Vibration : MonoBehaviour
{
    private Coroutine mShake;

    public void StartShaking(Vector3 shakePos, Quaternion shakeRot, float speed, float diminish, int numberOfShakes)
    {
        Restart(CoShake(shakePos, shakeRot, speed, diminish, numberOfShakes));
    }

    public void StartShakingRandom(float randomMin, float randomMax, float randomRotationMin, float randomRotationMax, float speed, float diminish, int numberOfShakes)
    {
        // The position offset points in a random direction with a length between randomMin and
        // randomMax. The rotation scales each component of a random axis separately and uses a w
        // of 1.
        Vector3 pos = Random.insideUnitSphere.normalized * Random.Range(randomMin, randomMax);
        Vector3 axis = Random.insideUnitSphere.normalized;
        Quaternion rot = new Quaternion(axis.x * Random.Range(randomRotationMin, randomRotationMax),
                                        axis.y * Random.Range(randomRotationMin, randomRotationMax),
                                        axis.z * Random.Range(randomRotationMin, randomRotationMax), 1f);
        Restart(CoShake(pos, rot, speed, diminish, numberOfShakes));
    }

    private void Restart(IEnumerator shake)
    {
        if (mShake != null)
        {
            StopCoroutine(mShake);
        }
        mShake = StartCoroutine(shake);
    }

    private IEnumerator CoShake(Vector3 shakePos, Quaternion shakeRot, float speed, float diminish, int numberOfShakes)
    {
        Transform ts = transform;
        Vector3 restPos = ts.localPosition;
        Quaternion restRot = ts.localRotation;
        float scale = 1f;
        for (int i = 0; i < numberOfShakes; i++)
        {
            // Each shake swings the opposite way from the one before.
            float sign = (i % 2 == 0) ? 1f : -1f;
            // Each shake takes about 1/speed seconds. At speed 4 and 60 frames a second, t steps
            // by about 0.067, which gives about 15 frames per shake.
            for (float t = 0f; t < 1f; t += Time.deltaTime * speed)
            {
                // sin(t·π) rises from 0 to 1 and back, so each shake starts and ends at the rest
                // pose. With diminish 0.5, the peaks are 1, -0.5 and 0.25.
                float k = Mathf.Sin(t * Mathf.PI) * scale * sign;
                ts.localPosition = restPos + shakePos * k;
                ts.localRotation = restRot * Quaternion.Slerp(Quaternion.identity, shakeRot, k);
                yield return null;
            }
            scale *= diminish;
        }
        // The rest pose is set exactly at the end, and mShake is cleared so Restart knows nothing
        // is running.
        ts.localPosition = restPos;
        ts.localRotation = restRot;
        mShake = null;
    }
}
