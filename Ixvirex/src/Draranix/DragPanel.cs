/*
 * Drags a content panel horizontally and, on release, snaps it to the image item whose bottom-edge
 * centre lies nearest on screen to the base panel's bottom-edge centre. Drag start stops any
 * running snap and records the press point, and each drag event moves the content. Drag end picks
 * the item and starts a SmoothDamp tween, kept in mIEnumerator so that the next drag or snap can
 * stop it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Draranix
{
    public class DragPanel : MonoBehaviour
    {
        private Canvas m_RootCanvas;
        public PointerEventEx pointerEvent;
        public RectTransform contentPanel;
        public RectTransform basePanel;
        public RectTransform[] imageItem;
        private Vector3 mBaseLinePoint;
        private Vector2 pressPosition;
        private float mSmoothTime = 0.3f;
        private Vector2 mVelocity = Vector2.zero;

        private IEnumerator mIEnumerator = null;

        void Awake()
        {
            pointerEvent.OnObjectDrag += OnContentDrag;
            pointerEvent.OnDragEnd += OnContentDragEnd;
            pointerEvent.OnDragStart += OnContentStartDrag;

            // Must run before GetBaseLinePoint, which reads this canvas's camera.
            m_RootCanvas = GetRootCanvas();

            mBaseLinePoint = GetBaseLinePoint();
        }


        void OnContentStartDrag(PointerEventData eventData)
        {
            if (null != mIEnumerator)
            {
                StopCoroutine(mIEnumerator);
            }

            Vector2 retPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(contentPanel, eventData.pressPosition, eventData.pressEventCamera, out retPosition);
            pressPosition = retPosition;
        }

        void OnContentDrag(PointerEventData eventData)
        {
            Vector2 retPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(contentPanel, eventData.position, eventData.pressEventCamera, out retPosition);
            // Shifts the content by the pointer's local x offset from the press point, which keeps
            // the pressed spot under the pointer; e.g. press at x 50 and pointer now at 80 moves
            // the content 30 right. Vertical motion is ignored.
            contentPanel.anchoredPosition += retPosition.x * Vector2.right - pressPosition.x * Vector2.right;
        }

        void OnContentDragEnd(PointerEventData eventData)
        {
            try
            {
                Vector3[] corners = new Vector3[4];
                // Items whose centre is 1024 or more pixels from the base point are never chosen;
                // if none is closer, index 0 is used. An empty imageItem makes imageItem[0] throw,
                // which is caught, so no snap starts.
                float minValue = 1024.0f;
                int targetItemIndex = 0;
                for (int i = 0; i < imageItem.Length; i++)
                {
                    imageItem[i].GetWorldCorners(corners);
                    Vector3 screenPos1 = RectTransformUtility.WorldToScreenPoint(m_RootCanvas.camera, corners[0]);
                    Vector3 screenPos2 = RectTransformUtility.WorldToScreenPoint(m_RootCanvas.camera, corners[3]);

                    // Midpoint of the bottom-left and bottom-right corners, e.g. x 100 and 300
                    // give 200.
                    Vector3 pivot = screenPos1 + ((screenPos2 - screenPos1) / 2.0f);

                    if (Mathf.Abs(pivot.x - mBaseLinePoint.x) < minValue)
                    {
                        minValue = Mathf.Abs(pivot.x - mBaseLinePoint.x);
                        targetItemIndex = i;
                    }
                }

                // Negates the item's anchored x so the item lands where the content origin sits;
                // an item at x 400 sends the content to -400, keeping its y.
                Vector2 targetPostion = new Vector2(-imageItem[targetItemIndex].anchoredPosition.x, contentPanel.anchoredPosition.y);

                TweenPosition(targetPostion);
            }
            catch (Exception)
            {

            }


        }

        void TweenPosition(Vector2 target)
        {
            if (null != mIEnumerator)
            {
                StopCoroutine(mIEnumerator);
            }
            mIEnumerator = CoTweenPosition(target);
            StartCoroutine(mIEnumerator);
        }

        IEnumerator CoTweenPosition(Vector2 target)
        {
            while (contentPanel.anchoredPosition != target)
            {
                // mVelocity carries over between tweens, so a new snap starts with the previous
                // one's speed.
                var newPosition = Vector2.SmoothDamp(contentPanel.anchoredPosition, target, ref mVelocity, mSmoothTime);
                contentPanel.anchoredPosition = newPosition;
                yield return null;
            }
        }


        Vector3 GetBaseLinePoint()
        {
            Vector3 basePoint = Vector3.zero;

            try
            {
                Vector3[] baseCorners = new Vector3[4];
                basePanel.GetWorldCorners(baseCorners);

                Vector3 bScreenPos1 = RectTransformUtility.WorldToScreenPoint(m_RootCanvas.camera, baseCorners[0]);
                Vector3 bScreenPos2 = RectTransformUtility.WorldToScreenPoint(m_RootCanvas.camera, baseCorners[3]);
                basePoint = bScreenPos1 + ((bScreenPos2 - bScreenPos1) / 2.0f);
            }
            catch (Exception)
            {

            }

            return basePoint;
        }

        Canvas GetRootCanvas()
        {
            Canvas rootCanvas = null;
            var rootTransform = contentPanel.root;
            rootCanvas = rootTransform.GetComponentInChildren<Canvas>();
            return rootCanvas;
        }
    }
}
