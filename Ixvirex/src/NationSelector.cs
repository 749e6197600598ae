/*
 * A region-then-nation flag picker shown on top of a parent control. Show creates or reshows the
 * single instance and stores the caller's callback. ShowNationsInRegion, called from outside this
 * class, lists the nations of one region using pooled buttons. The confirm button passes the
 * chosen button's flag sprite name to that callback, and the close button passes an empty string.
 * Region codes and nations come from a CSV asset that is parsed once and cached.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 国旗
/// </summary>
public class NationSelector : MonoSingleton<NationSelector>
{
    private const string PREFAB = "Prefab/UI/NationSelector";


	public TextAsset textAsset;
	public GameObject NationButtonPrefab;

    public dfControl Control;
    public dfControl RegionPanel;
    public dfButton RegionCloseButton;
    public dfControl NationPanel;
    public dfButton BackToRegionButton;
    public dfScrollPanel NationScrollPanel;
    public dfButton ConfirmButton;

    /// <summary>
    /// Replaced on every Show, so only the latest caller is notified. It gets a flag sprite name on
    /// confirm or an empty string on close, and is cleared in OnDestroy.
    /// </summary>
    private System.Action<string> mCallback;
	/// <summary>
	/// Pool of created buttons where index i serves the i-th nation of the current region. The pool
	/// never shrinks, and surplus buttons are hidden instead.
	/// </summary>
	private List<NationButton> mButtons;
	/// <summary>
	/// Left null until the first ShowNationsInRegion, which parses the CSV once and keeps the
	/// result.
	/// </summary>
	private List<NationInfo> mNations;


	/// <summary>
	/// On the first call the prefab is added under the parent, otherwise the existing control is
	/// made visible again; either way it is stretched over the parent.
	/// </summary>
	public static void Show(dfControl parent,System.Action<string> callback)
	{
        if (MonoSingleton<NationSelector>.Instance == null)
        {
            parent.AddPrefab(Resources.Load<GameObject>(PREFAB)).BringToFront();
        }
		else
		{
         	MonoSingleton<NationSelector>.Instance.Control.IsVisible = true;
		}
        MonoSingleton<NationSelector>.Instance.Control.RelativePosition = Vector3.zero;
        MonoSingleton<NationSelector>.Instance.Control.Size = parent.Size;
        MonoSingleton<NationSelector>.Instance.mCallback = callback;
	}

	protected override void Awake()
	{
		base.Awake();
		mButtons = new List<NationButton>();
	}


	protected override void OnDestroy()
	{
		base.OnDestroy ();
		mCallback = null;
	}

	void Start()
	{
        RegionCloseButton.Click += (c, e) =>
        {
            SoundMgr.ClickSound();
            Control.IsVisible = false;
			// An empty string tells the caller that nothing was chosen.
			if (mCallback != null) mCallback(string.Empty);
        };

        BackToRegionButton.Click += (c, e) =>
        {
            SoundMgr.ClickSound();
            RegionPanel.IsVisible = true;
            NationPanel.IsVisible = false;
        };

        ConfirmButton.Click += (c, e) =>
        {
            SoundMgr.ClickSound();
            NationButton[] buttons = NationPanel.GetComponentsInChildren<NationButton>();
            // Takes the first button that is both visible and highlighted, so hidden pooled
            // buttons from an earlier region are ignored even if their highlight is still on.
            NationButton nationButton = System.Array.Find<NationButton>(buttons, (b) => { return b.IsVisible && b.Highlight.IsVisible; });

            // With nothing selected the picker stays open and the callback is not invoked.
            if (nationButton == null) return;
            if (mCallback != null) mCallback(nationButton.Flag.SpriteName);
           	Control.IsVisible = false;
            // Returns to the region list so the next Show starts there.
            RegionPanel.IsVisible = true;
            NationPanel.IsVisible = false;
        };

	}

	public void ShowNationsInRegion(string RegionCode)
	{
        RegionPanel.IsVisible = false;
        NationPanel.IsVisible = true;

		if(mNations == null)
		{
	       	mNations = NationCsvParser.Parse(textAsset.bytes);
		}
        // Example: a region with 3 nations and a pool of 5 reuses buttons 0 to 2 and hides 3 and 4
        // below; with a pool of 1, two new buttons are created.
        List<NationInfo> nations = mNations.FindAll((n) => { return n.Region == RegionCode; });

        NationButton button;
        for (int i = 0; i < nations.Count; i++)
		{
			if(i < mButtons.Count)
			{
				button = mButtons[i];
			}
			else
			{
				button = NationScrollPanel.AddPrefab(NationButtonPrefab).GetComponent<NationButton>();
				mButtons.Add(button);
			}
            button.IsVisible = true;
            // Z-order follows the filtered index, so buttons keep the CSV order.
            button.ZOrder = i;
            button.Initial(nations[i]);
		}

        // Resets scrolling so a newly chosen region starts at the top.
        NationScrollPanel.ScrollPosition = Vector2.zero;
        for (int i = nations.Count; i < mButtons.Count; i++)
        {
            mButtons[i].IsVisible = false;
		}
	}

}
