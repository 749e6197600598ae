using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// The lobby's pop-up queue. Each step is a check that either opens its pop-up or closes its
    /// step at once; the steps run one at a time in the order they were added, and the next one
    /// starts when the running one calls OnCloseUI with its type.
    /// </summary>
    public class WaitingProcessManager : MonoSingleton<WaitingProcessManager>
    {
        public enum ProcessType
        {
            None,
            NewbieGame,
            TeachManager,
            Announce,
            Questionnaire,
            Coupon,
            ContentUnlock,
            PettyGiftpack,
        }

        private readonly List<KeyValuePair<ProcessType, Action>> mWaitingList = new List<KeyValuePair<ProcessType, Action>>();
        private ProcessType mExecuting = ProcessType.None;
        /// <summary>Set once the lobby's main panel is up; until then steps only wait.</summary>
        private bool mCanStart;
        /// <summary>Set while a pop-up's link leads to another screen; the queue waits for the lobby.</summary>
        private bool mPause;

        /// <summary>Queues a step; a step of the same type already waiting is replaced.</summary>
        public void AddWaitingUI(ProcessType type, Action check)
        {
            mWaitingList.RemoveAll(p => p.Key == type);
            mWaitingList.Add(new KeyValuePair<ProcessType, Action>(type, check));
            ExecuteNext();
        }

        public bool IsProcessExecuting(ProcessType type)
        {
            return mExecuting == type;
        }

        /// <summary>The step of this type is done (or not needed): it leaves the queue and the next one runs.</summary>
        public void OnCloseUI(ProcessType type)
        {
            mWaitingList.RemoveAll(p => p.Key == type);
            if (mExecuting == type)
            {
                mExecuting = ProcessType.None;
            }
            ExecuteNext();
        }

        /// <summary>The lobby is on top again: a paused queue goes on.</summary>
        public void OnCloseUI()
        {
            mPause = false;
            ExecuteNext();
        }

        /// <summary>The lobby's main panel is shown: the queue may run now.</summary>
        public void StartCheck()
        {
            mCanStart = true;
            mPause = false;
            ExecuteNext();
        }

        /// <summary>Lets the queue run from the next step added or closed on.</summary>
        public void SetStartCheck()
        {
            mCanStart = true;
        }

        public void SetPause()
        {
            mPause = true;
        }

        public void Clear()
        {
            mWaitingList.Clear();
            mExecuting = ProcessType.None;
        }

        private void ExecuteNext()
        {
            if (!mCanStart || mPause || mExecuting != ProcessType.None || mWaitingList.Count == 0)
            {
                return;
            }
            KeyValuePair<ProcessType, Action> next = mWaitingList[0];
            mWaitingList.RemoveAt(0);
            mExecuting = next.Key;
            if (next.Value != null)
            {
                next.Value();
            }
            else
            {
                OnCloseUI(next.Key);
            }
        }
    }
}
