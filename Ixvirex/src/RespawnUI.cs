/*
 * Drives the respawn screen shown between lives: a tank picker with stats and a 3D preview, and a
 * minimap on which tanks, respawn points and power-up items are drawn as icons. Awake loads
 * minimap data either from Resources or through an asset-bundle callback, and GetRelativePosition
 * uses that data each frame in Update to turn world positions into panel coordinates. Other code
 * registers map objects through the Add and Remove methods, which keep one icon per object in
 * three dictionaries. GenerateDesignateTanks must run before SelectTank or Show(true), because it
 * builds the preview models that SelectTank indexes. Show(true) starts a 20-second countdown; on
 * timeout or on the OK button, OkBtnClicked hides the screen and confirms the respawn with
 * GameFlowMgr.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Ixvirex;

public class RespawnUI : MonoBehaviour
{
    private const int COUNT_DOWN = 20;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; RespawnUITankCheckBox reaches the screen through it.
    /// </summary>
    public static RespawnUI Instance;
    /// <summary>
    /// Counts confirmations: Awake sets it to 1 and each OkBtnClicked adds one, so the game-start
    /// events can fire only on the first confirmation.
    /// </summary>
    public static int TankChooseCount = 0;

    /// <summary>
    /// Position of the chosen point in MainGame.RespawnPoints; -1 means none is chosen, which Awake
    /// sets when the mode has no base, while 0 is the default when there is one.
    /// </summary>
    [NonSerialized] public int RespawnIndex = 0;
    public RespawnUITankCheckBox[] CheckBoxes;
    public dfSprite TankClassSprite;
    public dfLabel TankName;
    public GameObject[] TankStars;
    // Tank Parameter
    public dfLabel HP;
    public dfLabel Armor;
    public dfLabel Damage;
    public dfLabel Range;
    public dfLabel AccuracyRange;
    public dfLabel MaxSpeed;
    public dfLabel AimTime;
    public dfLabel Reload;
    public dfLabel Turret;
    public dfLabel TankTraverse;

    public dfSprite SubWeapon;

    public Transform MapPanelTrans;
    public dfTextureSprite MiniMapTexture;
    public RespawnPointIcon RespawnPointIconPrefab;
    public GameObject PowerUpItemPrefab;
    public Transform DeadMark;

    public GameObject ChooseRespawnNotice;
    public dfSprite BaseIcon;

    public dfLabel GameModeLabel;
    public dfSprite OKBtn;
    public dfLabel TimerLabel;
    public dfSprite Fore;

    public Transform TankPoint;
    /// <summary>
    /// Seconds left in the countdown; Show resets it to 20 whenever visibility changes and Update
    /// counts it down.
    /// </summary>
    private float timer = 0;
    /// <summary>
    /// Awake's MiniMapFinish(null) call fills this with an empty instance before either load path
    /// runs.
    /// </summary>
    private MiniMapInfo mMiniMapInfo;

    private Vector2 m3Dto2DRatio;

    /// <summary>
    /// Clamps the index first, then takes the key at that position in the dictionary's enumeration
    /// order, the same order SelectTank uses on Values.
    /// </summary>
    public int TankID
    {
        get
        {
            ValidTankID();
            Dictionary<int, TankInfo> iter = Client.Instance.DesignateTanks;
            return iter.Keys.ElementAt(tankIndex);
        }
    }

    private TankInfo mTankInfo;
    private dfLanguageManager dfLangMgr;
    private dfControl mThisDFControl;
    /// <summary>
    /// Map icons keyed by the object they track; Update moves them each frame and the Remove
    /// methods drop them.
    /// </summary>
    private Dictionary<Tank, Transform> mTanks;
    private Dictionary<RespawnPoint, RespawnPointIcon> mRespawnPoints;
    private Dictionary<PowerUpItem, Transform> mItems;
    /// <summary>
    /// Index into Client.Instance.DesignateTanks in enumeration order; it also indexes mReplace,
    /// which GenerateDesignateTanks built in that same order.
    /// </summary>
    private int tankIndex = 0;
    private string sceneName;
    private bool mShow = true;

    private void Awake()
    {
        Instance = this;
        mThisDFControl = GetComponent<dfControl>();
        RespawnIndex = MainGame.HasBase ? 0 : -1;
        mThisDFControl.RelativePosition = Vector2.zero;

        mTanks = new Dictionary<Tank, Transform>();
        mRespawnPoints = new Dictionary<RespawnPoint, RespawnPointIcon>();
        mItems = new Dictionary<PowerUpItem, Transform>();

        sceneName = Application.loadedLevelName;
        if (string.IsNullOrEmpty(sceneName))
        {
            sceneName = "S002";
        }
        // Called with null first so mMiniMapInfo holds an empty instance and the ratio is computed
        // before any real data arrives.
        MiniMapFinish(null);
        // Tutorial and built-in maps load their minimap from Resources right away; other maps load
        // it through CommonTools, which calls MiniMapFinish again with the bundle.
        if ((TutorialBase.Instance != null
            && TutorialBase.Instance.TutorialLevel == sceneName) || MapDownloader.IsBuiltInMap(sceneName) ) {
            ResLoadMiniInfo(sceneName);
        } else {
            Ixvirex.CommonTools.LoadMiniMap(sceneName, MiniMapFinish);
        }

        TankChooseCount = 1;
    }


    private void ResLoadMiniInfo(string sceneName)
    {
        // The info asset and the texture share the path Minimap/<scene>; the type argument picks
        // which one is loaded, and this assignment replaces the empty default.
        mMiniMapInfo = Resources.Load("Minimap/" + sceneName, typeof(ScriptableObject)) as MiniMapInfo;
        Debug.LogWarning("mMiniMapInfo:" + mMiniMapInfo);
        MiniMapTexture.Texture = Resources.Load("Minimap/" + sceneName, typeof(Texture)) as Texture;
        SetMiniMap();
    }

    private void MiniMapFinish(AssetBundle asset)
    {
        if (asset != null)
        {
            MiniMapTexture.Texture = asset.Load(sceneName, typeof(Texture)) as Texture;
            mMiniMapInfo = asset.Load(sceneName, typeof(MiniMapInfo)) as MiniMapInfo;
        }
        // Keeps a usable instance when the bundle is null or lacks the info asset, so later
        // position math can read its fields.
        if(mMiniMapInfo == null)
        {
            mMiniMapInfo = ScriptableObject.CreateInstance<MiniMapInfo>();
        }
        SetMiniMap();
    }

    private void SetMiniMap()
    {
        Vector2 terrainSize;
        if (Terrain.activeTerrain != null)
        {
            terrainSize = new Vector2(Terrain.activeTerrain.terrainData.size.x, Terrain.activeTerrain.terrainData.size.z);
        }
        else
        {
            terrainSize = mMiniMapInfo.TerrainSize;
        }
        // Margins are removed so only the area the minimap image covers is scaled.
        terrainSize.x -= mMiniMapInfo.Left + mMiniMapInfo.Right;
        terrainSize.y -= mMiniMapInfo.Top + mMiniMapInfo.Bottom;
        m3Dto2DRatio.x = MiniMapTexture == null ? 0 : MiniMapTexture.transform.localScale.x / terrainSize.x;
        m3Dto2DRatio.y = MiniMapTexture == null ? 0 : MiniMapTexture.transform.localScale.y / terrainSize.y;
    }


    void Start()
    {
        // mShow starts true, so this call really hides the panel, shows the HUD and resets the
        // timer.
        Show(false);
        DeadMark.gameObject.SetActive(false);
        OKBtn.Click += OkBtnClicked;
    }

    void Update()
    {
        // While hidden, neither icons nor the countdown advance.
        if (mShow == false)
        {
            return;
        }

        // Update Tanks
        foreach (var item in mTanks)
        {
            // With no team yet (-1) every tank icon is hidden; otherwise teammates always show and
            // enemies only while Visible.
            if (MainGame.TeamID != -1 && (item.Key.TeamID == MainGame.TeamID || item.Key.Visible))
            {
                dfControl control = item.Value.GetComponent<dfControl>();
                // Centers the icon on the point by subtracting half its size; a 16x16 icon at
                // (100, 150) gets (92, 142).
                if (control != null) control.RelativePosition = GetRelativePosition(item.Key.Trans.position) - new Vector3(control.Size.x, control.Size.y, 0) / 2f;
                else Debug.LogWarning(item.Value + " : this Item dfControl is Null");

                if (item.Value.gameObject.activeSelf == false)
                {
                    item.Value.gameObject.SetActive(true);
                }
            }
            else
            {
                if (item.Value.gameObject.activeSelf == true)
                {
                    item.Value.gameObject.SetActive(false);
                }
            }
        }

        // Update RespawnPoints
        foreach (var item in mRespawnPoints)
        {
            dfControl control = item.Value.GetComponent<dfControl>();
            if (control != null) control.RelativePosition = GetRelativePosition(item.Key.Trans.position) - new Vector3(control.Size.x, control.Size.y, 0) / 2f;
            else Debug.LogWarning(item.Value + " : this Item dfControl is Null");
        }

        // Update Item
        foreach (var item in mItems)
        {
            // Icons follow the item object's active state, so picked-up items vanish from the map
            // while their entry stays.
            if (item.Key.gameObject.activeSelf)
            {
                dfControl control = item.Value.GetComponent<dfControl>();
                if (control != null) control.RelativePosition = GetRelativePosition(item.Key.transform.position) - new Vector3(control.Size.x, control.Size.y, 0) / 2f;
                else Debug.LogWarning(item.Value + " : this Item dfControl is Null");

                if (item.Value.gameObject.activeSelf == false)
                {
                    item.Value.gameObject.SetActive(true);
                }
            }
            else
            {
                if (item.Value.gameObject.activeSelf == true)
                {
                    item.Value.gameObject.SetActive(false);
                }
            }
        }

        // False only when the mode has no base and no spawn point is selected yet. It gates the OK
        // button and forces a pick at timeout.
        bool flag = !(!MainGame.HasBase && RespawnIndex == -1);
        OKBtn.IsEnabled = flag;

        timer -= Time.deltaTime;
        // The bar drains over 20 seconds; with 5 seconds left it is a quarter full.
        Fore.FillAmount = timer / 20;
        TimerLabel.Text = timer.ToString("N0");
        if (timer < 0)
        {
            //When Countdown
            if (!flag)
            {
                foreach (var item in mRespawnPoints)
                {
                    // Picks the first own-team point whose RespawnDelay is below zero, in
                    // dictionary order; if none matches, RespawnIndex stays -1 and the
                    // confirmation below still runs.
                    if (item.Key.TeamID == MainGame.TeamID && item.Key.RespawnDelay < 0)
                    {
                        SelectRespawn(item.Key, item.Value);
                        break;
                    }
                }
            }
            // Confirms as if OK were pressed; OkBtnClicked calls Show(false), which clears mShow
            // so Update returns early from the next frame.
            OkBtnClicked(OKBtn.GetComponent<dfControl>(), null);
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Get the DF Relative Position with miniMapInfo.
    /// </summary>
    /// <param name="position">3D space Position</param>
    /// <returns>2D GUI Position</returns>
    private Vector3 GetRelativePosition(Vector3 position)
    {
        // x   -> x
        // z   -> y
        // left -> x + left
        // Right -> x - Right
        // Top -> y + Top
        // Bottom -> y - Bottom
        Vector2 terrainSize;
        // Uses the live terrain size when one exists, else the size stored in the minimap info,
        // less the margins.
        if (Terrain.activeTerrain != null)
        {
            terrainSize = new Vector2(Terrain.activeTerrain.terrainData.size.x, Terrain.activeTerrain.terrainData.size.z);
        }
        else
        {
            terrainSize = mMiniMapInfo.TerrainSize;
        }
        terrainSize.x -= mMiniMapInfo.Left + mMiniMapInfo.Right;
        terrainSize.y -= mMiniMapInfo.Top + mMiniMapInfo.Bottom;
        // get position
        Vector2 p2d;
        p2d = new Vector2();
        // Example: terrain 1000x1000 with all margins 100 leaves 800x800; a 200x200 minimap gives
        // ratio 0.25, and world (500, 0, 300) becomes p2d (400, 200), then GUI (100, 150).
        p2d.x = position.x - mMiniMapInfo.Left;
        p2d.y = position.z - mMiniMapInfo.Bottom;
        Vector2 ratio = new Vector2(MiniMapTexture.Size.x / terrainSize.x, MiniMapTexture.Size.y / terrainSize.y);
        // GUI y grows downward, so y is flipped: larger world z gives a smaller GUI y.
        Vector3 output = new Vector3(p2d.x * ratio.x, MiniMapTexture.Size.y - p2d.y * ratio.y, 0);

        return output;
    }

    /// <summary>
    /// Add Tank To UI
    /// </summary>
    /// <param name="tank">Tank</param>
    public void AddTank(Tank tank)
    {
        // A tank already on the map keeps its icon; adding it twice does nothing.
        if (!mTanks.ContainsKey(tank))
        {
            // The local player's own tank reuses the DeadMark marker instead of getting a new
            // sprite, so RemoveTank on it hides DeadMark.
            if (tank.MoveNetworkView.isMine && tank.IsPlayer)
            {
                mTanks.Add(tank, DeadMark);
                DeadMark.gameObject.SetActive(true);
            }
            else
            {
                // Other tanks get a new map_tank sprite under the map panel, tinted by team color.
                dfSprite mapTank = MapPanelTrans.GetComponent<dfControl>().AddControl<dfSprite>();
                mapTank.SpriteName = "map_tank";
				mapTank.Color = MainGame.GetTeamIconColor(tank.TeamID);
                mapTank.MakePixelPerfect();
                mTanks.Add(tank, mapTank.transform);
            }
        }
    }

    /// <summary>
    /// Remove Tank To UI
    /// </summary>
    /// <param name="tank">Tank</param>
    public void RemoveTank(Tank tank)
    {
        if (tank != null && mTanks.ContainsKey(tank))
        {
            // The Unity null check catches icons already destroyed elsewhere; the entry is removed
            // either way.
            if (mTanks[tank] != null && mTanks[tank].gameObject != null)
            {
                if (mTanks[tank] == DeadMark) DeadMark.gameObject.SetActive(false);
                else Destroy(mTanks[tank].gameObject);
            }
            mTanks.Remove(tank);
        }
    }

    /// <summary>
    /// Add RespawnPoint to UI
    /// </summary>
    /// <param name="respawnPoint"></param>
    public void AddRespawnPoint(RespawnPoint respawnPoint)
    {
        if (!mRespawnPoints.ContainsKey(respawnPoint))
        {
            // Each point gets its own icon instance, added to the map panel and keyed to the
            // point.
            RespawnPointIcon icon = MapPanelTrans.GetComponent<dfControl>().AddPrefab(RespawnPointIconPrefab.gameObject).GetComponent<RespawnPointIcon>();
            mRespawnPoints.Add(respawnPoint, icon);
            icon.transform.parent = MapPanelTrans;
            icon.transform.localScale = Vector3.one;
            icon.ChangeSprite(respawnPoint);
            // Initial placement only; Update overwrites it each frame through RelativePosition,
            // centered on the point.
            icon.transform.localPosition = GetRelativePosition(respawnPoint.Trans.position);
            // Clicking the icon routes to SelectRespawn with the point and this icon.
            icon.OnSelected = SelectRespawn;
        }
    }

    /// <summary>
    /// Remove RespawnPoint to UI
    /// </summary>
    /// <param name="respawnPoint"></param>
    public void RemoveRespawnPoint(RespawnPoint respawnPoint)
    {
        if (respawnPoint != null && mRespawnPoints.ContainsKey(respawnPoint))
        {
            Destroy(mRespawnPoints[respawnPoint].gameObject);
            mRespawnPoints.Remove(respawnPoint);
        }
    }

    /// <summary>
    /// Select the RespawnPoint on UI
    /// </summary>
    /// <param name="respawnPoint">The Respawn</param>
    /// <param name="respawnPointIcon">The RespawnIcon which display the respawnPoint</param>
    public void SelectRespawn(RespawnPoint respawnPoint, RespawnPointIcon respawnPointIcon)
    {
        // IndexOf gives -1 when the point is not in MainGame.RespawnPoints, which Update treats as
        // no selection.
        RespawnIndex = MainGame.RespawnPoints.IndexOf(respawnPoint);
        // Turns on the highlight of the clicked icon and turns it off on every other icon under
        // the map panel.
        Array.ForEach(
            MapPanelTrans.GetComponentsInChildren<RespawnPointIcon>(),
            icon => icon.Selected.SetActive(icon == respawnPointIcon));
    }

    /// <summary>
    /// Show respawnUI.
    /// </summary>
    /// <param name="show">show if true</param>
    public void Show(bool show)
    {
        // State-changing work runs only on a real change, so repeated Show(true) calls don't
        // restart the countdown.
        if (mShow != show)
        {
            // Show respawn UI , Hide tank input
            TankInput.Instance.HUD.SetActive(!show);
            // Only showing the screen switches the team information off; hiding does not switch it
            // back on here.
            if (TeamMgr.instance != null && show == true)
            {
                TeamMgr.instance.InformationSwitch(false);
            }
            this.gameObject.SetActive(show);
            mShow = show;
            timer = 20f;
            GetComponent<dfPanel>().IsVisible = show;
        }
        // Runs on every call, even when visibility did not change.
        TankInput.Instance.SwitchUIBtn(!show);
        if (show)
        {
            // Refreshes stats and preview for the current index each time the screen is shown.
            SelectTank(tankIndex);
            if (DeadMark.gameObject.activeInHierarchy)
            {
                // Draws the local player's marker above the other icons on the map.
                DeadMark.GetComponent<dfControl>().BringToFront();
            }
        }
    }

    private void OkBtnClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Funnel.Log(Funnel.Node.overall_tank_choose, false);
        if (MainGame.IsNewbie)
        {
            if (MainGame.GamesCount == 0)
            {
                Funnel.Log(Funnel.Node.newbie_tank_choose, false);
            }
            else
            {
                Funnel.Log(Funnel.Node.second_tank_choose, false);
            }
        }
        // A non-negative timer means the player pressed OK; the timeout path in Update calls this
        // only after timer fell below zero, which is logged as No.
        if (timer >= 0)
        {
            var data = new Dictionary<string, string>();
            data.Add("btn", "Yes");
            Platform.logEvent("tank_choose", data, false);
        }
        else
        {
            var data = new Dictionary<string, string>();
            data.Add("btn", "No");
            Platform.logEvent("tank_choose", data, false);
        }

        // TankChooseCount is still 1 only on the first confirmation since Awake.
        if (MainGame.GameStarted && TankChooseCount == 1)
        {
            Platform.logEvent("gamestart", false);
            Funnel.LogGameStart();
        }

        TankChooseCount++;


        Show(false);
        // Hide comes before ConfirmRespawn, so the screen is already closed when the respawn is
        // confirmed.
        GameFlowMgr.Instance.ConfirmRespawn();
    }

    [ContextMenu("Show")]
    private void ShowTrue()
    {
        Show(true);
    }

    [ContextMenu("Hide")]
    private void ShowFalse()
    {
        Show(false);
    }

    /// <summary>
    /// Add To Show the PowerUpItem in the map
    /// </summary>
    /// <param name="item">power Up Item</param>
    public void AddPowerUpItem(PowerUpItem item)
    {
        Transform iconTransform;
        // An item added again reuses its icon and is only moved and re-animated.
        if (mItems.ContainsKey(item))
        {
            iconTransform = mItems[item];
        }
        else
        {
            iconTransform = MapPanelTrans.GetComponent<dfControl>().AddPrefab(PowerUpItemPrefab).transform;
            mItems.Add(item, iconTransform);
        }
        // Placed once here; Update then keeps it centered while the item is active.
        iconTransform.GetComponent<dfControl>().RelativePosition = GetRelativePosition(item.transform.position);
        // Restarts every tween on the icon so each add plays the animation from the start.
        Array.ForEach(iconTransform.GetComponentsInChildren<UITweener>(), tw =>
        {
            tw.Reset();
            tw.Play(true);
        });
    }

    /// <summary>
    /// Generate Designate Tanks
    /// </summary>
    public void GenerateDesignateTanks()
    {
        // Team 0 gets the orange base icon; any other team gets blue.
        BaseIcon.SpriteName = "miniMap_base_" + (MainGame.TeamID == 0 ? "orange" : "blue");
        ChooseRespawnNotice.SetActive(MainGame.InGameMode == GameMode.BaseAndCamp);
        if (dfLangMgr == null)
        {
            dfLangMgr = TankInput.Instance.GetComponent<dfLanguageManager>();
        }
        switch (MainGame.InGameMode)
        {
            case GameMode.Destroy:
                GameModeLabel.Text = dfLangMgr.GetValue("dlg0268");
                break;
            case GameMode.CampOnly:
                GameModeLabel.Text = dfLangMgr.GetValue("dlg0271");
                break;
            case GameMode.BaseAndCamp:
                GameModeLabel.Text = dfLangMgr.GetValue("dlg0274");
                break;
        }
        Dictionary<int, TankInfo> designateTanks = Client.Instance.DesignateTanks;

        // Preview models are built only on the first call, one per designated tank in Values
        // order, all parented under TankPoint.
        if (mReplace == null)
        {
            mReplace = new List<TankReplace>();
            foreach (var item in designateTanks.Values)
            {
                var child = new GameObject(item.Tid.ToString());
                NGUITools.SetLayer(child, this.gameObject.layer);
                TankReplace replace = child.AddComponent<TankReplace>();
                child.transform.parent = TankPoint;
                child.transform.localPosition = Vector3.zero;
                // Every model is turned 240 degrees around y to face the camera the same way.
                child.transform.localRotation = Quaternion.Euler(0, 240, 0);
                child.transform.localScale = Vector3.one;
                mReplace.Add(replace);
            }
        }
        // A checkbox is enabled only when a designated tank exists for it; with two tanks and
        // three boxes, the third is disabled.
        for (int i = 0; i < CheckBoxes.Length; i++)
            CheckBoxes[i].Set(i, i < designateTanks.Count);

        // Resets the selection without refreshing the view; Show(true) later calls SelectTank to
        // do that.
        tankIndex = 0;
    }

    void ShowTankInfo(TankInfo tank)
    {
        ChangeClassSprite(tank.Type);
        TankName.Text = tank.Name;
        SetTankStars(tank.Star);
        SubWeapon.SpriteName = SpAtkFactory.GetSpriteName((SpAttackType)tank.SubWeapon.Type);
        HP.Text = string.Format("{0}", tank.Hp);
        Armor.Text = string.Format("{0}", tank.Body.Armor + tank.Turret.Armor);
        Damage.Text = string.Format("{0} - {1}", tank.Gun.MinPower, tank.Gun.MaxPower);
        Range.Text = string.Format("{0} m", tank.Gun.Range);
        AccuracyRange.Text = string.Format("{0} - {1}", tank.Gun.MinHit, tank.Gun.MaxHit);
        MaxSpeed.Text = string.Format("{0} km/h", tank.Body.Speed);
        AimTime.Text = string.Format("{0} s", tank.Gun.AimTime);
        Reload.Text = string.Format("{0} s", tank.Turret.ReloadTime);
        Turret.Text = string.Format("{0} d/s", tank.Turret.Turn);
        TankTraverse.Text = string.Format("{0} d/s", tank.Body.Turn);
    }

    void ChangeClassSprite(TankType tankType)
    {
        string spriteName = "icon_";
        if (tankType == TankType.Light)
        {
            spriteName += "type_01";
        }
        else if (tankType == TankType.Medium)
        {
            spriteName += "type_02";
        }
        else if (tankType == TankType.Heavy)
        {
            spriteName += "type_03";
        }
        else
        {
            // Any type other than Light, Medium or Heavy gets the fourth icon.
            spriteName += "type_04";
        }

        // If the atlas lacks the name, the sprite keeps showing the previous class icon.
        if (TankClassSprite.Atlas.Items.Exists(i => i.name == spriteName))
        {
            TankClassSprite.SpriteName = spriteName;
            TankClassSprite.MakePixelPerfect();
        }
    }

    void SetTankStars(int star)
    {
        // Shows the first star objects up to the rating; star 3 with five objects turns on three.
        for (int i = 0; i < TankStars.Length; i++)
            TankStars[i].SetActive(i < star);
    }

    void ValidTankID()
    {
        // Clamps into 0..Count-1; with no designated tanks the index ends at -1 and the ElementAt
        // callers throw.
        if (tankIndex < 0)
        {
            tankIndex = 0;
        }
        if (tankIndex >= Client.Instance.DesignateTanks.Count)
        {
            tankIndex = Client.Instance.DesignateTanks.Count - 1;
        }
    }

    public void SelectTank(int index)
    {
        // Hides the model of the previous selection before the index changes.
        if (mReplace != null && tankIndex < mReplace.Count)
        {
            mReplace[tankIndex].gameObject.SetActive(false);
        }
        tankIndex = index;
        ValidTankID();

        TankInfo tank = Client.Instance.DesignateTanks.Values.ElementAt(tankIndex);
        ShowTankInfo(tank);
        ReplaceTank(tank);
    }

    private List<TankReplace> mReplace;
    void ReplaceTank(TankInfo tank)
    {
        // Expects GenerateDesignateTanks to have built mReplace; index i here matches tank i in
        // Values.
        TankReplace replace = mReplace[tankIndex];
        replace.gameObject.SetActive(true);
        // Rebuilds the preview from the tank's part IDs, paint and camouflage.
        replace.ReplacePart(tank.Body.Id, tank.Turret.Id, tank.Gun.Id, tank.SubWeapon.Id, tank.Paint, tank.Camouflage, string.Empty, false);
    }

    /// <summary>
    /// Sets the tank index to the medium tank among the designated tanks
    /// </summary>
    public void SoloBattleFristTankID()
    {
        int index = 0;
        Dictionary<int, TankInfo> designateTanks = Client.Instance.DesignateTanks;
        // Scans every tank, so the last medium one wins; with no medium tank tankIndex stays
        // unchanged.
        foreach (var item in designateTanks.Values)
        {
            if(item.Type == TankType.Medium)
            {
                tankIndex = index;
            }
            index++;
        }
    }
}
