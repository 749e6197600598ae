/*
 * Keeps a timed lock flag. BtnLock sets NowLock, stops any running LockLimit coroutine and starts
 * a new one that clears the flag after CDTime seconds, so calling it again restarts the full wait
 * instead of stacking timers.
 */
using Ixvirex.Tank.UI.V3;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class BtnCDManager : MonoBehaviour
    {
        bool mNowLock;
        public bool NowLock
        {
            get { return mNowLock; }
        }

        public float CDTime = 1;
        public List<Button> ButtonList = new List<Button>();


        /// <summary>戰鬥動作CD時間</summary>
        public void BtnLock()
        {
            mNowLock = true;
            StopCoroutine("LockLimit");
            StartCoroutine("LockLimit");
        }

        IEnumerator LockLimit()
        {
            yield return new WaitForSeconds(CDTime);
            mNowLock = false;
        }
    }
}
