/*
 * Slides a RectTransform between a shown and a hidden anchored position along an easing curve,
 * driven by a 0–1 factor advanced in Update. Show and Hide only set the direction and nudge the
 * factor off its end value, because Update idles whenever the factor is exactly 0 or 1.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    public class TweenRectTransformAnchoredPosition : MonoBehaviour
    {
        [SerializeField] private RectTransform RectTrans;
        [SerializeField] private dfEasingType EasingType = dfEasingType.QuadEaseInOut;
        [SerializeField] private float Speed = 2;
        [SerializeField] private Vector2 OffsetWhenHide;

        public bool CurrentStateIsShow = false;

        private float mFactor = 0;
        private Vector3 mShowPos;
        private Vector3 mHidePos;
        private dfEasingFunctions.EasingFunction mEasingFunction;

        void Awake()
        {
            if (!RectTrans) RectTrans = GetComponent<RectTransform>();

            mEasingFunction = dfEasingFunctions.GetFunction(EasingType);

            mFactor = CurrentStateIsShow ? 1 : 0;

            // Both positions come from where the rect sits at Awake: if it starts shown, hidden is
            // current + OffsetWhenHide; otherwise shown is current − OffsetWhenHide.
            mShowPos = CurrentStateIsShow ? RectTrans.anchoredPosition : RectTrans.anchoredPosition - OffsetWhenHide;
            mHidePos = CurrentStateIsShow ? RectTrans.anchoredPosition + OffsetWhenHide : RectTrans.anchoredPosition;
        }

        void Update()
        {
            if (mFactor == 1 || mFactor == 0)
                return;

            // At Speed 2 and 60 fps the factor moves about 0.033 per frame, so a full slide takes
            // about half a second.
            mFactor = Mathf.Clamp01(mFactor + (CurrentStateIsShow ? Speed : -Speed) * Time.deltaTime);

            RectTrans.anchoredPosition = Vector2.Lerp(mHidePos, mShowPos, mEasingFunction(0, 1, mFactor));
        }

        public void Show(bool immediate = false)
        {
            CurrentStateIsShow = true;

            mFactor += Time.deltaTime;

            // 0.99 lets the next Update clamp to 1 in one frame whenever Speed × deltaTime is at
            // least 0.01; Hide's 0.01 does the same toward 0.
            if (immediate) mFactor = .99f;
        }

        public void Hide(bool immediate = false)
        {
            CurrentStateIsShow = false;

            mFactor -= Time.deltaTime;
            if (immediate) mFactor = .01f;
        }
    }
}
