/*
 * Drives one recruit card that shows a driver's title, name, rating stars and portrait, then flips
 * from back to front. SetParam fills the labels, picks front and back sprites from the rating and
 * waits for the portrait bundle. During PlayBackToFront the turn group shows the back when it
 * starts. m_TweenBegin's completion switches to the front partway through the flip, and the
 * group's completion raises OnAnimationComplete with the card's index. ImmediateTurnOn reaches the
 * same end state without animating.
 */
using UnityEngine;
using System.Collections;

public class RecruitCard : MonoBehaviour
{
	public class DriverData
	{
		public string Id = string.Empty;
		public string Title = string.Empty;
		public string Name = string.Empty;
		public int Rating = 1;
		public bool IsNew = false;
	}

	[SerializeField] private dfSprite m_NewIcon;
	[SerializeField] private dfLabel m_NewLabel;
	[SerializeField] private dfLabel m_TitleLabel;
	[SerializeField] private dfLabel m_NameLabel;
	[SerializeField] private RatingBar m_RatingBar;
	[SerializeField] private dfPanel m_PortraitPanel;
	[SerializeField] private dfPanel m_FrontPanel;
	[SerializeField] private dfPanel m_BackPanel;
	[SerializeField] private dfTweenGroup m_SpawnGroup;
	[SerializeField] private dfTweenGroup m_TurnGroup;
	[SerializeField] private dfTweenRotation m_TweenBegin;
	[SerializeField] private dfTweenRotation m_TweenEnd;
	[SerializeField] private dfSprite m_Silhouette;	
	[SerializeField] private LoadDriverFigure m_DriverFigure;

	private static readonly Vector2 CARD_SIZE = new Vector2(180, 220);

	public Ixvirex.Tank.UI.V3.DriverData CardData { get; private set; }
	public event System.Action<int> OnAnimationComplete;

	bool mIsTurning = false;
	/// <summary>
	/// Index passed to OnAnimationComplete; it stays -1 until PlayBackToFront or ImmediateTurnOn
	/// sets it.
	/// </summary>
	int mIndex = -1;

	void Awake()
	{
		// Cards start back side up.
		BackTowardUp();
		m_TweenBegin.TweenCompleted += OnTweenBeginCompleted;
		m_TurnGroup.TweenStarted += OnTweenStarted;
		m_TurnGroup.TweenCompleted += OnTweenCompleted;
	}

	public void SetParam(Ixvirex.Tank.UI.V3.DriverData data)
	{
		CardData = data;

		SetNewIcon(CardData.IsNew);
		SetNewText(CardData.IsNew);

		m_TitleLabel.Text = Localization2.instance.Get(CardData.Title);
		m_NameLabel.Text = Localization2.instance.Get(CardData.Id);
		m_RatingBar.SetRating(CardData.Rating);

		m_FrontPanel.BackgroundSprite = GetFrontImage(CardData.Rating);
		m_BackPanel.BackgroundSprite = GetBackImage(CardData.Rating);

		LoadPortrait();
	}

	private static string GetFrontImage(int rank)
	{
		return string.Format("frame_card_{0}", GetMapNo(rank));
	}

	private static string GetBackImage(int rank)
	{
		return string.Format("card_back_{0}", GetMapNo(rank));
	}

	private static int GetMapNo(int rank)
	{
		// Rank 1 borrows sprite set 2, and every other rank uses its own number, e.g. rank 3 gives
		// frame_card_3 and card_back_3.
		return rank == 1 ? 2 : rank;
	}

	public void PlaySpawnAnim()
	{
		m_SpawnGroup.Play();
        PlaySfx("card_spawn", 0.2f);
	}

	private void LoadPortrait()
	{
		StartCoroutine(WaitForPortrait());
	}

	private IEnumerator WaitForPortrait()
	{
		var type = AssetLoader.AssetFolder.Driver.ToString();
		var key = AssetLibrary.GetKey(type, CardData.Id);

		AssetBundle ab = null;
		// Polls once per frame until the library holds the key, with no time limit.
		while (!AssetLibrary.Instance.lib.TryGetValue(key, out ab))
		{
			yield return null;
		}


		m_Silhouette.Hide();
		// A stored null bundle still hides the silhouette but adds no figure.
		if (ab != null)
		{
			var control = m_DriverFigure.SelfPanel.AddPrefab(ab.Load(GetSizeFormat(CardData.Id)) as GameObject);			
			control.SetRelativePosition(Vector2.zero);
			control.transform.localRotation = Quaternion.identity;
		}
	}

	static string GetSizeFormat(string id)
	{
		// Builds the id followed by _180x220, the card-sized figure asset.
		return string.Format("{0}_{1}x{2}", id, CARD_SIZE.x, CARD_SIZE.y);
	}

	private void OnTweenStarted(dfTweenPlayableBase sender)
	{
		BackTowardUp();
	}

	private void OnTweenBeginCompleted(dfTweenPlayableBase sender)
	{
		FrontTowardUp();
	}

	private void OnTweenCompleted(dfTweenPlayableBase sender)
	{
		NotifyTurnOnEnd();
	}

	private void BackTowardUp()
	{
		m_FrontPanel.Hide();
		m_BackPanel.Show();
	}

	private void FrontTowardUp()
	{
		// Revealing the face hides the NEW text, while the NEW icon keeps its state.
		SetNewText(false);
		m_FrontPanel.Show();
		m_BackPanel.Hide();
	}

	public void PlayBackToFront(int index, float delay)
	{
		mIndex = index;
		// The two rotation tweens each get half of delay, e.g. a delay of 1.0 gives 0.5 s per
		// half.
		var time = delay * 0.5f;
		m_TweenBegin.Length = time;
		m_TweenEnd.Length = time;
		m_TurnGroup.Play();
        PlaySfx("card_turn", 0f);
	}

	public void ImmediateTurnOn(int index)
	{
		mIndex = index;
		// Stops any flip in progress and resets rotation before showing the front and notifying,
		// so listeners get the same callback as after a full flip.
		m_TurnGroup.Stop();
		this.transform.localRotation = Quaternion.identity;
		FrontTowardUp();
		NotifyTurnOnEnd();
	}

	private void SetNewIcon(bool visible)
	{
		m_NewIcon.IsVisible = visible;
	}

	private void SetNewText(bool visible)
	{
		m_NewLabel.IsVisible = visible;
	}

	private void NotifyTurnOnEnd()
	{
		// Without subscribers nothing is raised.
		if (OnAnimationComplete != null)
		{
			OnAnimationComplete(mIndex);
		}
	}

    private void PlaySfx(string sfxId, float delay)
    {
        StartCoroutine(DelayPlaySfx(sfxId, delay));
    }
    IEnumerator DelayPlaySfx(string sfxId, float delay)
    {
        // Spawn sounds start 0.2 s after the spawn tweens; turn sounds start after a zero wait.
        yield return new WaitForSeconds(delay);
        SoundEffectManager.Play(string.Format("Sound/Effect/{0}",sfxId), Vector3.zero, false);
    }
}
