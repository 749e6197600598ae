/*
 * Polls every 0.2 seconds for a SceneItemSetting in this object's children, storing it in
 * mSetting, and gives up after about ten real-time seconds, leaving mSetting null.
 */
using System.Collections;
using UnityEngine;

public class ClientSceneItemBase : SceneItem
{
    protected const float SCAN_TIME_MAX = 10.0f;

    protected SceneItemSetting mSetting;

    protected IEnumerator CoGetSetting()
    {
        float lastTime = Time.realtimeSinceStartup;
        while (mSetting == null)
        {
            if (Time.realtimeSinceStartup - lastTime > SCAN_TIME_MAX)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.2f);
            mSetting = this.GetComponentInChildren<SceneItemSetting>();
        }
    }
}
