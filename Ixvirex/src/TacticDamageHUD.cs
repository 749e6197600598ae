/*
 * Shows a floating damage number on a UI canvas. PlayTween sets the text to "-damage" and plays
 * three tweens at once: the label rises 100 units and fades to transparent over two seconds, while
 * its font shrinks from 50 to 30 in half a second. When the group completes, the HUD hides itself
 * and returns to TacticDamageHUDManager. The tween group is built once in Awake and replayed on
 * every PlayTween.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween;

public class TacticDamageHUD : MonoBehaviour {
    const int FONT_SIZE_MAX = 50;
    const int FONT_SIZE_MIN = 30;
    [SerializeField]
    Text m_Text;
    TweenGroup mTweenGroup;
    public RectTransform RTs {
        get;
        private set;
    }

    void Awake() {
        RTs = transform as RectTransform;
        m_Text.fontSize = FONT_SIZE_MAX;
        mTweenGroup = new TweenGroup();
        mTweenGroup.SetMode(TweenGroupMode.Concurrent);
        mTweenGroup.AppendTween(GetMoveTween());
        mTweenGroup.AppendTween(GetAlphaTween());
        mTweenGroup.AppendTween(GetSizeTween());
        mTweenGroup.OnCompleted(delegate (TweenBase tweenBase) {
            Retrieve();
        });
    }

    TweenBase GetMoveTween() {
        Tween<float> tween = Tween<float>.Obtain();
        // The start is read from the current position and the end is relative, so the rise starts
        // wherever SetScreenPos placed the label; a label at y = 40 ends at 140.
        tween.OnSyncStartValue(delegate () { return RTs.anchoredPosition.y; });
        tween.SetEndRelative(true);
        tween.SetEndValue(100);
        tween.SetDuration(2);
        tween.SetEasing(TweenEasingFunctions.Linear);
        tween.OnExecute(delegate (float value) {
            TweenTools.SetAnchoredPosition(RTs, TweenTools.Component.Y, value);
        });
        return tween;
    }

    TweenBase GetAlphaTween() {
        Tween<float> tween = Tween<float>.Obtain();
        tween.SetStartValue(1);
        tween.SetEndValue(0);
        tween.SetDuration(2);
        tween.SetEasing(TweenEasingFunctions.Linear);
        tween.OnExecute(delegate (float alpha) {
            TweenTools.SetColor(m_Text, ColorAxis.A, alpha);
        });
        return tween;
    }

    TweenBase GetSizeTween() {
        Tween<int> tween = new Tween<int>();
        tween.SetStartValue(FONT_SIZE_MAX);
        tween.SetEndValue(FONT_SIZE_MIN);
        tween.SetDuration(0.5f);
        // EaseOutBack overshoots past the end value before settling, so the font briefly dips
        // below 30.
        tween.SetEasing(TweenEasingFunctions.EaseOutBack);
        tween.OnExecute(delegate (int fontSize) {
            m_Text.fontSize = fontSize;
        });
        return tween;
    }

    public void PlayTween(int damage) {
        m_Text.text = string.Format("-{0}", damage);
        SetActive(true);
        mTweenGroup.Play();
    }

    public void SetScreenPos(Vector2 pos) {
        RTs.anchoredPosition = pos;
    }

    public void Retrieve() {
        // Stops the group so that an early call halts the animation before the HUD is hidden and
        // pooled.
        mTweenGroup.Stop();
        SetActive(false);
        TacticDamageHUDManager.Retrieve(this);
    }

    void SetActive(bool enable) {
        gameObject.SetActive(enable);
    }
}
