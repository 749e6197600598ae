/*
 * Shows a scrolling list of paints or decals for one tank, lets the player preview and pick one,
 * and keeps ownership data in step with the server. The public Open stores the tank and triggers
 * the Paint or Decal tab click, whose handler reverts any preview of the other type and calls the
 * private Open. That Open either asks for ownership info over the socket, and the reply handler
 * then builds the buttons, or builds them at once from the cached lists. Building the buttons
 * brings the tank's current item into selection, and selecting a button previews it on the tank
 * and refreshes DecalPaintManager and DecorationAssignButton. Both catalog lists are filled in
 * Start, and Open indexes mList[0], so Start must run before the first Open.
 */
using Ixvirex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecalPaint2 : ScrollButtonManager<DecorationButton>, IBackClickHandler
{
    public TankInfoUI TankInfoUI;
    public DecalPaintManager DecalPaintManager;
    public DecorationAssignButton DecorationAssignButton;

    public dfButton PaintBtn, DecalBtn;
    public dfLabel Offer;
    public CountdownLabel ExpireCountdown;
    public List<Lobby2TweenPosition> Tweens;

    private ClientTankInfo mTankInfo;
    /// <summary>
    /// Type of the tab now shown. The click handlers read it before Open changes it, to decide
    /// whether a preview of the other type must be reverted.
    /// </summary>
    private DecorationType mType;
    private ScrollButton mSelected;
    /// <summary>
    /// Id of the selected item: it starts as the tank's saved item and then follows each selection.
    /// </summary>
    private string mId;
    private Decoration mDecoration;
    public List<Decoration> AllDecals { get; private set; }
    public List<Decoration> AllPaints { get; private set; }
    /// <summary>
    /// Refers to AllDecals or AllPaints, whichever tab is open, so ownership updates change that
    /// shared list in place.
    /// </summary>
    private List<Decoration> mList;
    /// <summary>
    /// For each type, true until ownership info for that type has come from the server;
    /// ResetSocketUpdateFlag sets every entry back to true.
    /// </summary>
    private Dictionary<DecorationType, bool> mNeedRefresh;

    protected override void Awake()
    {
        // Both types start as needing a refresh, so the first Open of each type asks the server.
        mNeedRefresh = new Dictionary<DecorationType, bool>();
        mNeedRefresh.Add(DecorationType.Decals, true);
        mNeedRefresh.Add(DecorationType.Paint, true);
        AllDecals = new List<Decoration>();
        AllPaints = new List<Decoration>();
        base.Awake();
    }

    private void Start()
    {       
        PaintBtn.Click += PaintBtn_Click;
        DecalBtn.Click += DecalBtn_Click;
        Client.Instance.OnGetDecorationOwnInfo += Instance_OnGetDecorationOwnInfo;
        Client.Instance.PreOpenLockDecoration += Instance_PreOpenLockDecoration;
        Client.Instance.OnOpenLockDecoration += Instance_OnOpenLockDecoration;
        Client.Instance.OnSetDecoration += Instance_OnSetDecoration;


        // Each list gets an empty entry at index 0 ahead of the data-table entries, and Open
        // relies on that entry through mList[0].
        GetDecorationFromDataTable(AllDecals, DecorationType.Decals);
        GetDecorationFromDataTable(AllPaints, DecorationType.Paint);
    }

    private void OnDestroy()
    {
        Client.Instance.OnGetDecorationOwnInfo -= Instance_OnGetDecorationOwnInfo;
        Client.Instance.PreOpenLockDecoration -= Instance_PreOpenLockDecoration;
        Client.Instance.OnOpenLockDecoration -= Instance_OnOpenLockDecoration;
        Client.Instance.OnSetDecoration -= Instance_OnSetDecoration;
    }

    private void PaintBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The lobby view switches even without a tank; everything after the null check waits until
        // the public Open has stored one.
        Lobby2.Instance.View = Lobby2.LobbyView.Paint;
        if (mTankInfo == null)
            return;

        if (control != null)
            SoundMgr.ClickSound();
        
        PaintBtn.Opacity = 1f;
        PaintBtn.BackgroundSprite = "btn_rectangle_selected";
        DecalBtn.Opacity = 0.6f;
        DecalBtn.BackgroundSprite = "btn_rectangle";

        // This must run before Open changes mType, because RevertDecoration reads mType to put the
        // tank's saved decal back over any decal preview.
        if (mType == DecorationType.Decals)
            RevertDecoration();

        Open(AllPaints, DecorationType.Paint);
    }

    private void DecalBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Lobby2.Instance.View = Lobby2.LobbyView.Decal;
        if (mTankInfo == null)
            return;

        if (control != null)
            SoundMgr.ClickSound();

        DecalBtn.Opacity = 1f;
        DecalBtn.BackgroundSprite = "btn_rectangle_selected";
        PaintBtn.Opacity = 0.6f;
        PaintBtn.BackgroundSprite = "btn_rectangle";

        // Same order as in PaintBtn_Click: a paint preview is reverted while mType still says
        // Paint.
        if (mType == DecorationType.Paint)
            RevertDecoration();

        Open(AllDecals, DecorationType.Decals);
    }

    private void Instance_OnGetDecorationOwnInfo(bool success, string errMsg, int decorationType, Dictionary<string, object> own, object[] discounts)
    {
        if (success)
        {
            // A reply for a type other than the open tab is ignored, so a late reply after a tab
            // switch does not rebuild the wrong list.
            if (decorationType != (int)mType)
                return;

            // Clearing the flag lets later opens of this type reuse the cached list without a
            // socket request.
            mNeedRefresh[mType] = false;
            
            mList.UpdateFromSocket(own, discounts);
            mList.FilterByStore();

            GenerateButtons(mId);
        }
        else
        {
        }
    }

    private void Instance_PreOpenLockDecoration(int decorationType, string itemId)
    {
        // Marks the item owned, with an expiry Day days from now, as soon as the unlock starts;
        // ids that are not in the matching list are ignored.
        switch ((DecorationType)decorationType)
        {
            case DecorationType.Decals:
                var decal = AllDecals.Find(d => d.Id == itemId);
                if (decal != null)
                    decal.SetOwnerExpireTime();
                break;
            case DecorationType.Paint:
                var paint = AllPaints.Find(d => d.Id == itemId);
                if (paint != null)
                    paint.SetOwnerExpireTime();
                break;
        }
    }

    private void Instance_OnOpenLockDecoration(bool success, int decorationType, string itemId, string errMsg)
    {
        if (decorationType != (int)mType)
            return;
    }

    private void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errorMsg)
    {
        if (decorationType != (int)mType)
            return;

        if (success)
        {
            // Shows the in-use icon on the button whose id equals the newly set item and hides it
            // on every other button.
            Buttons.ForEach(btn => btn.IsUseIcon.IsVisible = btn.Id == itemId);
        }
    }

    /// <summary>
    /// Registers for back clicks, then goes through the tab click handlers, so opening and
    /// switching tabs share one path. A type other than Paint or Decals only stores the tank.
    /// </summary>
    public void Open(ClientTankInfo tankInfo, DecorationType decorationType = DecorationType.Paint)
    {
        BackClickHandler.Register(this);

        mTankInfo = tankInfo;
        switch (decorationType)
        {
            case DecorationType.Paint:
                PaintBtn.DoClick();
                break;
            case DecorationType.Decals:
                DecalBtn.DoClick();
                break;
        }
    }

    private void Open(List<Decoration> list, DecorationType decorationType, bool forceUpdate = false)
    {
        if (mTankInfo == null)
            return;

        mList = list;
        mType = decorationType;
        mId = GetTankDecoration();

        // Index 0 is the empty entry: for paint its id becomes the tank's default paint, so the
        // first button stands for that paint; for decals it stays empty and means no decal.
        if (mType == DecorationType.Paint)
            mList[0].SetAsDefault(mTankInfo.DefaultPaint);
        else if (mType == DecorationType.Decals)
            mList[0].SetAsDefault(string.Empty);


        Tweens.ForEach(t => t.Show(false));

        DecalPaintManager.SetType(decorationType);
        DecorationAssignButton.SetType(decorationType);

        // refresh from socket
        if (mNeedRefresh[mType] || forceUpdate)
        {
            // The request carries the type's integer value; the reply reaches
            // Instance_OnGetDecorationOwnInfo, which builds the buttons.
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_decoration_own_info [" + (int)decorationType + "]");
        }
        else
        {
            GenerateButtons(mId);
        }
    }


    /// <summary>
    /// Returns the tank's saved id for the open type, not the one being previewed.
    /// </summary>
    private string GetTankDecoration()
    {
        if (mType == DecorationType.Paint)
            return mTankInfo.Paint;

        return mTankInfo.Decals;
    }

    /// <summary>
    /// An empty id falls back to index 0, so a tank with no decal selects the empty entry.
    /// FindIndex gives -1 when no entry matches, and the matched button, if any, is clicked so that
    /// the current item starts out selected.
    /// </summary>
    private void GenerateButtons(string itemId)
    {
        // Set default selected to Normal 
        if (string.IsNullOrEmpty(itemId) && mList.Count > 0)
            itemId = mList[0].Id;

        // Generate Buttons
        SetButtons(FillFunction, SelectedFunction, mList.Count);

        // Get Prev Selected
        CoverFlow.selectedIndex = mList.FindIndex(d => d.Id == itemId);

        mSelected = Buttons.Find(b => b.Id == itemId);
        if (mSelected != null)
            mSelected.Button_Click(null, null);
    }

    /// <summary>
    /// Runs once per index while the buttons are built. Scroll buttons can be refilled with another
    /// item later, which LoadIconTexture checks for.
    /// </summary>
    private void FillFunction(ScrollButton btn, int index)
    {
        var item = mList[index];

        btn.Id = item.Id;
        btn.MainLabel.Text = dfGuiTools.GetLang(item.Id);

        string textureId = GetTextureIdFromDecorationId(item.Id);
        var mainAsset = AssetLibrary.GetAsset(textureId);
        // A cached asset is applied at once; otherwise the icon loads in a coroutine behind a
        // spinning placeholder.
        if (mainAsset == null)
        {
            StartCoroutine(LoadIconTexture(textureId, btn));
        }
        else
        {
            btn.MainTexture.Texture = mainAsset.mainAsset as Texture2D;
            btn.MainTexture.Size = btn.Panel.Size;
        }

        // An item is locked only when it is neither owned nor unlocked at the player's level.
        bool lock_ = !item.Owned && !item.IsUnlock(Client.Instance.SessionInfo.Level, 1);
        btn.Status = lock_ ? ScrollButton.ButtonStatus.Lock : ScrollButton.ButtonStatus.Normal;

        btn.LockIcon.IsVisible = btn.Status == ScrollButton.ButtonStatus.Lock;

        // The check is against the saved decoration, so a previewed item shows no in-use icon.
        btn.IsUseIcon.IsVisible = GetTankDecoration() == item.Id;
        btn.RepairIcon.IsVisible = false;
        btn.UpgradIcon.IsVisible = false;

        // A discount is shown only on items that are not owned yet.
        if (item.DiscountInfo != null && !item.Owned)
        {
            btn.DiscountSprite.IsVisible = true;
            btn.DiscountLabel.IsVisible = true;
            btn.DiscountLabel.Text = item.DiscountInfo.DiscountOffText;
        }
        else
        {
            btn.DiscountSprite.IsVisible = false;
            btn.DiscountLabel.IsVisible = false;
        }

        btn.Selected(false);
    }

    /// <summary>
    /// Empty ids and the tank's default paint share the type's default texture; for example, a type
    /// with integer value 5 maps to "50000". Every other id is used as its own texture id.
    /// </summary>
    private string GetTextureIdFromDecorationId(string decorationId)
    {
        var textureId = string.IsNullOrEmpty(decorationId) || decorationId == mTankInfo.DefaultPaint
            ? Decoration.GetDefaultTextureId(mType)
            : decorationId;

        return textureId;
    }

    private void SelectedFunction(ScrollButton btn, bool isUserClick)
    {
        if (isUserClick)
        {
            UIPushNumber.Log(btn.Id);
            SoundMgr.ClickSound();
        }

        mId = btn.Id;
        mDecoration = mList.Find(d => d.Id == btn.Id);

        // mId is already changed when an id has no entry in mList, and nothing else is updated.
        if (mDecoration == null)
            return;

        // The offer text key is the id plus "i"; the empty entry shows no offer text.
        if (string.IsNullOrEmpty(mId))
            Offer.Text = string.Empty;
        else
            Offer.Text = dfGuiTools.GetLang(mId + "i");


        // Expire Time
        if (mDecoration.IsPermanent)
            ExpireCountdown.Text = dfGuiTools.GetLang("inf050");
        else if (mDecoration.Owned)
            ExpireCountdown.Countdown(mDecoration.ExpireTime);
        else
            ExpireCountdown.Text = mDecoration.Day.ToString() + dfGuiTools.GetLang("inf051");

        // Passes false here, while DecorationAssignButton's use click passes true for the same
        // item.
        TankInfoUI.SetDecoration(mType, mDecoration.Id, false);

        DecalPaintManager.Refresh(mDecoration);
        DecorationAssignButton.Refresh(mDecoration, GetTankDecoration() == mDecoration.Id);
    }

    private void GetDecorationFromDataTable(List<Decoration> list, DecorationType decorationType)
    {
        list.Add(Decoration.GetEmptyDecoration(decorationType));

        // For a type with integer value 5 the header is "5", so every DecalData key starting with
        // "5" is added after the empty entry.
        string header = ((int)decorationType).ToString() + string.Empty;
        foreach (var kvp in GameDataDownloader.DecalData)
        {
            if (kvp.Key.StartsWith(header))
                list.Add(new Decoration(kvp.Value, decorationType));
        }
    }

    public void RevertDecoration()
    {
        TankInfoUI.SetDecoration(mType, GetTankDecoration(), false);
    }

    public void ResetSocketUpdateFlag()
    {
        // The keys are copied first, because assigning through the indexer while enumerating Keys
        // makes that enumerator throw.
        foreach (var type in new List<DecorationType>(mNeedRefresh.Keys))
            mNeedRefresh[type] = true;
    }

    public bool OnBackClick()
    {
        Lobby2.Instance.BackBtn_Click(null, null);
        return true;
    }

    /// <summary>
    /// Sprite and size are captured before the wait. If the button's id now maps to another
    /// texture, it was refilled during the load, so this result is dropped. The rotation left by
    /// LoadingAnimation is reset, and a failed load shows a 32 by 32 error texture.
    /// </summary>
    private IEnumerator LoadIconTexture(string textureId, ScrollButton btn)
    {
        var textureSprite = btn.MainTexture;
        var size = btn.Panel.Size;

        StartCoroutine(LoadingAnimation(textureSprite));

        var unit = AssetLoader.Instance.LoadIcon(textureId);
        yield return StartCoroutine(unit.WaitForLoading());

        if (GetTextureIdFromDecorationId(btn.Id) != textureId)
        {
            Debug.LogWarning(string.Format("need: {0}, loaded : {1}", GetTextureIdFromDecorationId(btn.Id), textureId));
            yield break;
        }

        textureSprite.transform.localEulerAngles = Vector3.zero;
        if (unit.Target == null)
        {
            textureSprite.Texture = Resources.Load<Texture2D>("Texture/loadingError");
            textureSprite.Size = Vector2.one * 32;
        }
        else
        {
            textureSprite.Texture = unit.Target.mainAsset as Texture2D;
            textureSprite.Size = size;
        }
    }

    /// <summary>
    /// Spins the sprite at 60 degrees per second while it still shows the loading icon. It ends
    /// when the sprite is destroyed or when its texture is replaced, as LoadIconTexture does.
    /// </summary>
    private IEnumerator LoadingAnimation(dfTextureSprite textureSprite)
    {
        var icon = Resources.Load("Texture/icon_loading") as Texture;
        textureSprite.Texture = icon;
        textureSprite.Size = new Vector2(icon.width, icon.height);
        while (textureSprite != null && textureSprite.Texture == icon)
        {
            textureSprite.transform.Rotate(Vector3.forward, Time.deltaTime * 60);
            yield return null;
        }
    }
}
