/*
 * Base for decoration panels. It subscribes to the client's decoration unlock and set events in
 * Start and removes them in OnDestroy. Only successful results whose decoration type matches this
 * panel's Type are forwarded to the abstract handlers, and only while RootGameObject is active in
 * the hierarchy and mTankInfo is assigned, so a subclass must set mTankInfo before events can
 * reach it.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    public abstract class DecorationManager : MonoBehaviour
    {
        public GameObject RootGameObject;
        /// <summary>
        /// Tank the panel currently shows; while it is null, every incoming event is dropped.
        /// </summary>
        protected ClientTankInfo mTankInfo;

        public abstract DecorationType Type { get; }

        protected DecorationManager() { }

        protected virtual void Start()
        {
            Client.Instance.OnOpenLockDecoration += Instance_OnOpenLockDecoration;
            Client.Instance.OnSetDecoration += Instance_OnSetDecoration;
        }

        protected virtual void OnDestroy()
        {
            Client.Instance.OnOpenLockDecoration -= Instance_OnOpenLockDecoration;
            Client.Instance.OnSetDecoration -= Instance_OnSetDecoration;
        }

        private void Instance_OnOpenLockDecoration(bool success, int decorationType, string itemId, string errMsg)
        {
            // The event carries the type as an int, so it is compared with the enum cast to int;
            // events for other decoration kinds and failed results are ignored.
            if (decorationType != (int)this.Type) return;
            if (success)
            {
                if (!RootGameObject.activeInHierarchy || mTankInfo == null) return;
                OnOpenLockDecoration(itemId);
            }
        }

        private void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errMsg)
        {
            if (decorationType != (int)this.Type) return;
            if (success)
            {
                // Unlike unlock results, a set result is also filtered by tank id, so setting an
                // item on another tank does not refresh this view.
                if (!RootGameObject.activeInHierarchy || mTankInfo == null || mTankInfo.Id != tankId) return;
                OnSetDecoration(itemId);
            }
        }

        public abstract void OnOpenLockDecoration(string itemId);
        public abstract void OnSetDecoration(string itemId);
    }
}
