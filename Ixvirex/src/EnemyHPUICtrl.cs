/*
 * Draws a floating health bar, name and flag over one damageable unit and keeps it on screen above
 * that unit every frame. OwnerDamageBehaviour must be set before Start, which fills the name label
 * and flag from it. Update then reads the owner's HP, position, ping and team to fill and tint the
 * bar, project the panel into GUI coordinates and toggle the lag signal. In the BloodyBattle mode
 * an enemy panel is also hidden unless a ray from the player's tank hits a damage target.
 * OnDestroy hides any DamageHUD children under the HP panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyHPUICtrl : MonoBehaviour
{
	#region UI Component

    public dfPanel HPUI;
    public dfLabel HpLabel;
    public dfSprite HpBar;
    public dfLabel NameLabel;
    public dfSprite HPBackground;
    public dfLabel EnemyIndicator;
    public dfSprite SignalSprite;
    public GameObject AimTarget;
    public GameObject BuffIconGO;
    public dfScrollPanel ShowBuffIconPanel;
    public dfPanel HPUIPanel;
	public dfSprite Flag;

	#endregion

    /// <summary>
    /// Shared by every instance: each Start that has an owner advances it, and it wraps from 9 back
    /// to 1, so it cycles through 1..9.
    /// </summary>
    private static int i = 1;
    DamageBehaviour mDamageBehaviour;
    /// <summary>
    /// Setting the owner also records in mIsTank whether it is a TankDamage.
    /// </summary>
    public DamageBehaviour OwnerDamageBehaviour
    {
        set
        {
            mDamageBehaviour = value;
            mIsTank = value is TankDamage;
        }
        get
        {
            return mDamageBehaviour;
        }
    }

    public float BaseHeight { set; get; }
    public float PeriscopeModeHeight { set; get; }
    
    public AnimationCurve PeriscopeHpHeightCurve { set; get; }
    public AnimationCurve HpHeightCurve { set; get; }

    #region private member

    private dfControl mDFControl;
    private dfSprite mAimSprite;
    private Transform mTrans;
    private Transform mMainCamTrans;
    private Camera mMainCamera;
    private int mMaxBuffIcon = 5;
    private int mDisappearX = 1000000;
    private bool mIsTank = false;
    private dfGUIManager mDfGUIManager;
    private float mPosRatio = 1f;
    public float PosRatio
    {
        set
        {
            mPosRatio = value;
        }
        get
        {
            return mPosRatio;
        }
    }
    private List<BuffIcon> mShowBuffIconPool = new List<BuffIcon>();

    #endregion

    void Awake()
    {
        EnemyIndicator.enabled = false;

		mTrans = gameObject.transform;
        mMainCamera = Camera.main;
		// Camera.main is null when no camera is tagged MainCamera, so the camera transform is only
		// cached when one exists.
		if (mMainCamera != null)
		{
			mMainCamTrans = mMainCamera.transform;
		}
		mDFControl = GetComponent<dfControl>();
		mAimSprite = AimTarget.GetComponent<dfSprite>();
    }

    void Start()
    {
		mDfGUIManager = mDFControl.GUIManager;
		if (mDamageBehaviour != null)
        {
			// A non-empty LegionTag goes on its own line above the name, so tag "ABC" with name
			// "Foo" gives "ABC\nFoo"; a null or empty tag leaves just the name.
			string teamTag = string.IsNullOrEmpty(mDamageBehaviour.LegionTag) ? string.Empty : mDamageBehaviour.LegionTag + "\n";
            NameLabel.Text = teamTag + mDamageBehaviour.ObjectName;

	        SetFlag();
            
            i++;
            if (i >= 10)
            {
                i = 1;
            }
        }
    }
    void Update()
    {
        // Nothing is drawn until both the bar and an owner exist, because the owner can be
        // assigned after Awake.
        if (HpBar == null || mDamageBehaviour == null)
        {
            return;
        }

        // 砲塔をのぞいている状態であれば表示の高さが変わる
		if (mDamageBehaviour.HP > 0)
		{
			float curveValue = TankCamera.Instance.PeriscopeMode ? PeriscopeModeHeight : BaseHeight;
			// Fill is the HP fraction, so 300 of 1200 HP gives 0.25; the float casts keep integer
			// division from truncating it to 0.
			HpBar.FillAmount = (float)mDamageBehaviour.HP / (float)mDamageBehaviour.MaxHP;
			HpLabel.Text = mDamageBehaviour.HP.ToString() + "/" + mDamageBehaviour.MaxHP.ToString();

			Vector3 pos = mDamageBehaviour.Trans.position;
			float changerVal = -1f;
			mTrans.localScale = Vector3.one;
			// Subtracting changerVal of -1 adds one extra unit, so the anchor sits curveValue + 1
			// above the owner's pivot; BaseHeight 2 puts it 3 units up.
			pos.y += curveValue - changerVal;
			Vector3 screenPosition = mMainCamera.WorldToScreenPoint(pos);
			Vector2 mousePos = mDfGUIManager.ScreenToGui(screenPosition);

			// WorldToScreenPoint gives a negative z for points behind the camera, whose x and y
			// would otherwise mirror onto the screen, so those panels are hidden.
			mDFControl.IsVisible = screenPosition.z < 0f ? false : true;
			mDFControl.SetRelativePosition(mousePos);
			SetSignal();
		}
		else
		{
			mDFControl.Hide();
		}

		// Line-of-sight check: both ends are raised 1.2 units above their detect points. An enemy
		// panel stays visible only if the ray from the player hits some DamageBehaviour on the
		// bullet-hit layers. Panels on the player's team keep the visibility set above.
		if (mDFControl.IsVisible && MainGame.InGameMode == GameMode.BloodyBattle && MainGame.RefTank != null)
		{
			const float offsetY = 1.2f;
			Vector3 playerPos = MainGame.RefTank.DamageBehaviour.DetectPoint + (Vector3.up * offsetY);
			Vector3 targetPos = mDamageBehaviour.DetectPoint + (Vector3.up * offsetY);
			Vector3 dir = targetPos - playerPos;
			bool isHit = RayTools.HitCheck<DamageBehaviour>(playerPos, dir, Layers.BulletHitMask) != null;
			bool isOpenVisible = (mDamageBehaviour.HP > 0) && isHit;

			if (mDamageBehaviour.TeamID != MainGame.TeamID)
				mDFControl.IsVisible = isOpenVisible;
		}

		// Runs every frame even while the panel is hidden, so the bar, label and background switch
		// off as soon as HP reaches 0.
		bool visible = mDamageBehaviour.HP > 0;
		HpLabel.enabled = visible;
		HpBar.enabled = visible;
		HPBackground.enabled = visible;

		HpBar.Color = MainGame.GetTeamIconColor(mDamageBehaviour.TeamID);
    }

    void OnDestroy()
    {
        RemoveChildren();
    }

    public void SetSignal()
    {
        int ping = mDamageBehaviour.PingTime;
        // The lag signal shows for ping -1 or for 150 and above; 149 hides it and 150 shows it.
        SignalSprite.IsVisible = ping == -1 || ping >= 150;
    }

	public void SetFlag()
	{
		Flag.SpriteName = FlagTools.GetFlagName( Flag.Atlas, mDamageBehaviour.UserCountry );
	}

    private void RemoveChildren()
    {
        // Every DamageHUD under the HP panel, at any depth, is hidden when this control is
        // destroyed.
        var icons = HPUI.GetComponentsInChildren<DamageHUD>();

        foreach (var icon in icons)
        {
            icon.Hide(); // iconはGameObjectではないのでDestroyで消す事できません。
        }
    }

    private BuffIcon GetBuffIcon(string buffID, List<BuffIcon> buffList, GameObject countrerPoint)
    {
        // Reuses the icon already showing this buff. Otherwise it adds a new one under the given
        // parent, but only while the list holds at most mMaxBuffIcon entries. With the limit of 5
        // the list can reach 6; past that, null is returned.
        BuffIcon buffIcon = buffList.Find(b => b.BuffID == buffID);

        if (buffIcon == null && buffList.Count <= mMaxBuffIcon)
        {
            GameObject go = NGUITools.AddChild(countrerPoint, BuffIconGO);
            buffIcon = go.GetComponent<BuffIcon>();
            buffList.Add(buffIcon);
        }

        return buffIcon;
    }
}
