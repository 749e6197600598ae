/*
 * Positions a tutorial arrow, its light and an optional lens over a target object on screen. Init
 * caches this object's RectTransform and must run before Execute or Hide, since Hide writes to it.
 * Execute stores the target and its ArrowInfo, and Show then places everything once with a forced
 * follow. After that, Update re-runs FollowTarget each frame, skipping the work while the target's
 * world position is unchanged. The target is projected to screen through its parent Canvas camera,
 * then into m_GuideRTS local space, and the arrow, light and lens are moved there and the arrow
 * rotated by ArrowInfo.Angle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class TeachArrow : MonoBehaviour
    {
        private RectTransform mRTS;

        [SerializeField]
        private RectTransform m_GuideRTS;
        [SerializeField]
        private RectTransform m_ArrowRTS;
        [SerializeField]
        private RectTransform m_LightRTS;
        [SerializeField]
        private RectTransform m_LensRTS;

        private Transform mTargetTs;
        private TeachScript.ArrowInfo mArrowInfo;
        /// <summary>
        /// World position at the last successful placement, compared each frame so FollowTarget can
        /// skip work; being a Vector2 it keeps only x and y, so motion purely along z does not
        /// trigger an update.
        /// </summary>
        private Vector2 mLastWorldPos = Vector2.zero;

        public void Init()
        {
            mRTS = transform as RectTransform;

            // HideLens runs here because Hide does not reset the lens, so the lens starts with
            // zero size and position.
            HideLens();

            Hide();
        }

        void Update()
        {
            FollowTarget(false);
        }

        public void Execute(GameObject targetGo, TeachScript.ArrowInfo arrowInfo, bool showLens)
        {
            if (targetGo == null)
            {
                Hide();
                return;
            }

            // A valid target with the Hide flag still hides everything and clears the stored
            // target and info.
            if (arrowInfo.Hide == true)
            {
                Hide();
                return;
            }

            // Target and info are stored before Show, because Show's forced FollowTarget reads
            // both.
            mTargetTs = targetGo.transform;
            mArrowInfo = arrowInfo;

            Show();

            if (arrowInfo.HideArrow == true)
                HideArrow();
            else
                ShowArrow();

            if (showLens == true && targetGo != null)
                ShowLens(targetGo);
            else
                HideLens();
        }

        private void ShowLens(GameObject targetGo)
        {
            RectTransform rectTransform = null;

            // The lens matches the target's rect size when the target is a UI element, otherwise
            // it falls back to a fixed 100 by 100.
            if ((rectTransform = targetGo.GetComponent<RectTransform>()) != null)
                m_LensRTS.sizeDelta = rectTransform.rect.size;
            else
                m_LensRTS.sizeDelta = new Vector2(100, 100);

            Utility.SetActive(m_LensRTS, true);
        }

        private void HideLens()
        {
            Utility.SetActive(m_LensRTS, false);
            m_LensRTS.sizeDelta = Vector2.zero;
            m_LensRTS.anchoredPosition = Vector2.zero;
        }

        private void ShowArrow()
        {
            Utility.SetActive(m_ArrowRTS, true);
        }

        private void HideArrow()
        {
            Utility.SetActive(m_ArrowRTS, false);
        }

        private void Show()
        {
            // Forced so placement happens even when a new target sits at the same world position
            // as the previous one, which the distance check would otherwise skip.
            FollowTarget(true);

            Utility.SetActive(m_LightRTS, true);
            gameObject.SetActive(true);
        }

        private void Hide()
        {
            Utility.SetActive(m_LightRTS, false);
            m_LightRTS.anchoredPosition = Vector2.zero;

            gameObject.SetActive(false);
            mRTS.anchoredPosition = Vector2.zero;

            // With no target, FollowTarget returns early until the next Execute.
            mTargetTs = null;
            mArrowInfo = null;
        }

        private void FollowTarget(bool forceUpdate)
        {
            var t = mTargetTs;
            if (t == null)
                return;

            // A distance below float.Epsilon means the target has not moved since the last
            // placement.
            if (!forceUpdate && Vector2.Distance(mLastWorldPos, t.position) < float.Epsilon)
                return;

            Camera camera = null;
            Canvas canvas;
            // camera stays null when the target has no parent Canvas; WorldToScreenPoint with a
            // null camera returns the world x and y as the screen point, which fits an overlay
            // canvas.
            if ((canvas = t.GetComponentInParent<Canvas>()) != null)
                camera = canvas.worldCamera;

            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(camera, t.position);

            // Convert the screen point to the Canvas coordinate.
            Vector2 localPos;
            // The null camera treats m_GuideRTS as on an overlay canvas; on failure nothing moves
            // and mLastWorldPos is not updated, so the next frame retries.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(m_GuideRTS, screenPos, null, out localPos))
                return;

            // The rotation is reapplied on every placement from the stored ArrowInfo, in degrees
            // about the z axis.
            mRTS.localRotation = Quaternion.Euler(new Vector3(0, 0, mArrowInfo.Angle));

            // Set up the new position for the arrow, light and lens.
            Vector2 newPos = localPos + mArrowInfo.Offset;
            mRTS.anchoredPosition = newPos;
            // Example: localPos (100, 50) with Offset (0, 80) puts the arrow and lens at (100,
            // 130), and a LightOffset of (10, 0) puts the light at (110, 130).
            m_LightRTS.anchoredPosition = newPos + mArrowInfo.LightOffset;
            m_LensRTS.anchoredPosition = newPos;

            mLastWorldPos = t.position;
        }
    }
}
