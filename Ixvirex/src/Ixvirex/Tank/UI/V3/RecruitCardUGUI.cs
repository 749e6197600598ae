/*
 * Drives a single recruit card. SetParam fills the labels, frame art and portrait from a
 * DriverData. PlaySpawnAnim scales and fades in the card back, and PlayBackToFront rotates the
 * card to reveal its front. Both animations are tween groups built once in Awake and replayed. The
 * turn group's start, midpoint and end events swap which canvas group is visible and finally raise
 * OnAnimationComplete. ImmediateTurnOn skips straight to the revealed state, and Release stops and
 * frees both groups.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using DaikonForge.Tween;

namespace Ixvirex.Tank.UI.V3
{
  public class RecruitCardUGUI : MonoBehaviour
  {
    [SerializeField]
    Image m_NewIcon;

    [SerializeField]
    Text m_NewLabel;

    [SerializeField]
    Text m_TitleLabel;

    [SerializeField]
    Text m_NameLabel;

    [SerializeField]
    RatingBarUGUI m_RatingBar;

    [SerializeField]
    Image m_FrontPanel;

    [SerializeField]
    Image m_BackPanel;

    [SerializeField]
    CanvasGroup m_FrontCanvasGroup;

    [SerializeField]
    CanvasGroup m_BackCanvasGroup;

    [SerializeField]
    Image m_Silhouette;

    [SerializeField]
    uGUILoadDriverFigure m_DriverFigure;

    /// <summary>
    /// Spawn lasts 0.5 s, and each half of the turn lasts 0.5 s, so a full flip takes 1 s.
    /// </summary>
    const float DURATION_SPAWN = 0.5f;
    const float DURATION_TURN = 0.5f;

    /// <summary>
    /// Size handed to the figure loader for the card portrait.
    /// </summary>
    static readonly Vector2 CARD_SIZE = new Vector2(180f, 220f);

    public event System.Action OnAnimationComplete;

    public DriverData CardData { get; private set; }

    /// <summary>
    /// True only when the front canvas group's alpha is exactly 1, which FrontTowardUp sets; during
    /// a turn it stays 0 until the first half ends.
    /// </summary>
    public bool IsTurnOn { get { return m_FrontCanvasGroup.alpha == 1f; } }

    /// <summary>
    /// Both faces start hidden until a spawn or turn animation shows one. The turn handlers are
    /// attached once here, since the groups are replayed rather than rebuilt.
    /// </summary>
    void Awake()
    {
      SetVisible(false, false);

      mSpawnGroup = GetSpawnGroupTween();

      mTurnGroup = GetTurnGroupTween();
      mTurnGroup.TweenStarted += OnTweenStarted;
      mTurnGroup.TweenCompleted += OnTweenCompleted;
      mRotationTweenBegin.TweenCompleted += OnTweenBeginCompleted;
    }

    /// <summary>
    /// Drops every OnAnimationComplete subscriber and detaches the tween handlers that Awake
    /// attached.
    /// </summary>
    void OnDestroy()
    {
      OnAnimationComplete = null;
      mRotationTweenBegin.TweenCompleted -= OnTweenBeginCompleted;
      mTurnGroup.TweenStarted -= OnTweenStarted;
      mTurnGroup.TweenCompleted -= OnTweenCompleted;
    }

    /// <summary>
    /// The card back starts at 1.5x scale and fully transparent, then shrinks to 1x and becomes
    /// opaque over the same 0.5 s; concurrent mode runs both tweens together.
    /// </summary>
    TweenGroup GetSpawnGroupTween()
    {
      var rts = m_BackPanel.rectTransform;

      var scaleTween = Tween<float>.Obtain()
        .SetStartValue(1.5f)
        .SetEndValue(1f)
        .SetDuration(DURATION_SPAWN)
        .SetEasing(TweenEasingFunctions.EaseInOutBack)
        .OnExecute(scale => rts.localScale = new Vector3(scale, scale, 1f));

      var fadeTween = Tween<float>.Obtain()
        .SetStartValue(0f)
        .SetEndValue(1f)
        .SetDuration(DURATION_SPAWN)
        .SetEasing(TweenEasingFunctions.Linear)
        .OnExecute(alpha => m_BackCanvasGroup.alpha = alpha);

      var group = TweenGroup.Obtain();
      group.SetAutoCleanup(true);
      group.SetMode(TweenGroupMode.Concurrent);
      group.AppendTween(scaleTween, fadeTween);

      return group;
    }

    /// <summary>
    /// The first tween turns the card edge-on (0 to -90 degrees), and the second starts at 90 and
    /// comes back to 0. This way the face swap in OnTweenBeginCompleted happens while the card is
    /// edge-on and unseen. Only component index 1 of localEulerAngles is written, so the other two
    /// are kept.
    /// </summary>
    TweenGroup GetTurnGroupTween()
    {
      var rts = transform as RectTransform;

      mRotationTweenBegin = Tween<float>.Obtain()
        .SetStartValue(0f)
        .SetEndValue(-90f)
        .SetDuration(DURATION_TURN)
        .SetEasing(TweenEasingFunctions.Linear)
        .OnExecute(angle =>
          rts.localEulerAngles = TweenTools.SetVector3(rts.localEulerAngles, 1, angle));

      mRotationTweenEnd = Tween<float>.Obtain()
        .SetStartValue(90f)
        .SetEndValue(0f)
        .SetDuration(DURATION_TURN)
        .SetEasing(TweenEasingFunctions.Linear)
        .OnExecute(angle =>
          rts.localEulerAngles = TweenTools.SetVector3(rts.localEulerAngles, 1, angle));

      var group = TweenGroup.Obtain();
      group.SetAutoCleanup(true);
      group.SetMode(TweenGroupMode.Sequential);
      group.AppendTween(mRotationTweenBegin, mRotationTweenEnd);

      return group;
    }

    /// <summary>
    /// CardData is set first because LoadPortrait reads its Id. Both labels are localization
    /// lookups, and the name label is keyed by Id rather than Name. This also re-enables the new
    /// label when IsNew is set; FrontTowardUp hides it again later.
    /// </summary>
    public void SetParam(DriverData data)
    {
      CardData = data;

      SetNewIcon(CardData.IsNew);
      SetNewText(CardData.IsNew);

      m_TitleLabel.text = Localization2.instance.Get(CardData.Title);
      m_NameLabel.text = Localization2.instance.Get(CardData.Id);
      m_RatingBar.SetRating(CardData.Rating);

      ChangeImage(m_FrontPanel, CardData.Rating, "frame_card_{0}.png");
      ChangeImage(m_BackPanel, CardData.Rating, "card_back_{0}.png");

      LoadPortrait();
    }

    static void ChangeImage(Image image, int rank, string format)
    {
      var mapNo = GetMapNo(rank);
      UGUISpriteTool.ChangerSprite(image, string.Format(format, mapNo));

      image.SetNativeSize();
    }

    /// <summary>
    /// Rank 1 reuses the art for map number 2, and other ranks map to themselves. For example, rank
    /// 1 gives frame_card_2.png and rank 3 gives frame_card_3.png.
    /// </summary>
    static int GetMapNo(int rank)
    {
      return rank == 1 ? 2 : rank;
    }

    /// <summary>
    /// The sound plays 0.2 s after the animation starts.
    /// </summary>
    public void PlaySpawnAnim()
    {
      mSpawnGroup.Play();

      PlaySfx("card_spawn", 0.2f);
    }

    void LoadPortrait()
    {
      m_DriverFigure.LoadFigure(CardData.Id, CARD_SIZE, null);
    }

    static string GetSizeFormat(string id)
    {
      return string.Format("{0}_{1}x{2}", id, CARD_SIZE.x, CARD_SIZE.y);
    }

    /// <summary>
    /// Fired when the turn group starts, so only the back is shown.
    /// </summary>
    void OnTweenStarted(TweenBase sender)
    {
      BackTowardUp();
    }

    /// <summary>
    /// Fired when the first half ends at -90 degrees: it switches to the front and hides the new
    /// label.
    /// </summary>
    void OnTweenBeginCompleted(TweenBase sender)
    {
      FrontTowardUp();
    }

    /// <summary>
    /// Fired after the second half returns to 0, which completes the flip.
    /// </summary>
    void OnTweenCompleted(TweenBase sender)
    {
      NotifyTurnOnEnd();
    }

    void BackTowardUp()
    {
      SetVisible(false, true);
    }

    void FrontTowardUp()
    {
      SetNewText(false);
      SetVisible(true, false);
    }

    void SetVisible(bool front, bool back)
    {
      m_FrontCanvasGroup.alpha = front ? 1f : 0f;
      m_BackCanvasGroup.alpha = back ? 1f : 0f;
    }

    public void PlayBackToFront()
    {
      mTurnGroup.Play();

      PlaySfx("card_turn", 0f);
    }

    /// <summary>
    /// Jumps both animations to their end states. FrontTowardUp runs after the fast-forwards so
    /// that whatever back alpha the spawn tween left is forced back to 0. The completion event is
    /// raised directly here instead of through the turn group's completed handler.
    /// </summary>
    public void ImmediateTurnOn()
    {
      mSpawnGroup.Stop();
      mSpawnGroup.FastForward();

      mTurnGroup.Stop();
      mRotationTweenEnd.FastForward();

      FrontTowardUp();
      NotifyTurnOnEnd();
    }

    void SetNewIcon(bool visible)
    {
      m_NewIcon.enabled = visible;
    }

    void SetNewText(bool visible)
    {
      m_NewLabel.enabled = visible;
    }

    /// <summary>
    /// Raises OnAnimationComplete only if there is a subscriber.
    /// </summary>
    void NotifyTurnOnEnd()
    {
      if (OnAnimationComplete != null)
      {
        OnAnimationComplete();
      }
    }

    /// <summary>
    /// Each group is stopped before it is released.
    /// </summary>
    public void Release()
    {
      mSpawnGroup.Stop();
      mSpawnGroup.Release();

      mTurnGroup.Stop();
      mTurnGroup.Release();
    }

    /// <summary>
    /// The delay runs as a coroutine on this component, so it ends if the component's GameObject is
    /// deactivated or destroyed.
    /// </summary>
    void PlaySfx(string sfxId, float delay)
    {
      StartCoroutine(DelayPlaySfx(sfxId, delay));
    }

    IEnumerator DelayPlaySfx(string sfxId, float delay)
    {
      yield return new WaitForSeconds(delay);

      SoundMgr.PlaySfx2D(sfxId);
    }

    /// <summary>
    /// These are built in Awake and replayed. The two rotation tweens are kept separately so Awake
    /// can hook the midpoint and ImmediateTurnOn can fast-forward the end.
    /// </summary>
    TweenGroup mSpawnGroup;
    TweenGroup mTurnGroup;

    Tween<float> mRotationTweenBegin;
    Tween<float> mRotationTweenEnd;

  }

}
