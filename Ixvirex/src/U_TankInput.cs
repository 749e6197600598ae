using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The uGUI battle controls of the local player: fire, special fire, special switch and
/// periscope buttons, the move and camera pads, the HP bar and the cool-down masks. The tank
/// subscribes to the input events (TankNetwork) and feeds the cool-downs back.
/// </summary>
public class U_TankInput : UGUISingleton<U_TankInput>
{
    public event Action<Vector2> OnDragMove;
    public event Action<bool> OnPressMove;
    public event Action<Vector2> OnDragCam;
    public event Action OnFire;
    public event Action OnSpAttack;
    public event Action<bool> OnPeriscopeClick;

    public Button FireBtn;
    public Button SpFireBtn;
    public Button SpSwitchBtn;
    public Button PeriscopeBtn;
    public Button SettingBtn;
    public RawImage SpFireIcon;
    public Image AttackCoolMask;
    public Image SPAttackCoolMask;
    public Image SpChangeCoolMask;
    public Slider HPBar;
    public Text HpText;
    public Text MagnetText;
    public GameObject PeriscopeScreenMask;
    public RectTransform GameInfoPanel;
    public RectTransform MovePanel;
    public RectTransform FirePanel;
    public RectTransform CamPanel;
    public RectTransform BeginnerTip;

    private bool mPeriscopeOpen;
    private Vector2 mKeyMove;

    public bool PeriscopeOpen
    {
        get { return mPeriscopeOpen; }
        set
        {
            mPeriscopeOpen = value;
            if (PeriscopeScreenMask != null)
            {
                PeriscopeScreenMask.SetActive(value);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (FireBtn != null)
        {
            FireBtn.onClick.AddListener(FireBtn_Click);
        }

        if (SpFireBtn != null)
        {
            SpFireBtn.onClick.AddListener(SpFireBtn_Click);
        }

        if (SpSwitchBtn != null)
        {
            SpSwitchBtn.onClick.AddListener(SpSwitchBtn_Click);
        }

        if (PeriscopeBtn != null)
        {
            PeriscopeBtn.onClick.AddListener(PeriscopeBtn_Click);
        }

        if (SettingBtn != null)
        {
            SettingBtn.onClick.AddListener(SettingBtn_Click);
        }

        // A drag on the camera pad turns the camera.
        if (CamPanel != null)
        {
            CamPanel.GetComponent<PointerEventEx>().OnObjectDrag += e => DragCam(e.delta);
        }

        // The controls stand where the options' button layout (OptionButtonPosition) saved them, at the opacity it saved.
        Place(MovePanel, Option.ControlButtonX, Option.ControlButtonY);
        Place(FireBtn, Option.FireButtonX, Option.FireButtonY);
        Place(SpFireBtn, Option.SeconderyButtonX, Option.SeconderyButtonY);
        Place(PeriscopeBtn, Option.TelescopeX, Option.TelescopeY);
    }

    private static void Place(Component control, float x, float y)
    {
        if (control != null)
        {
            ((RectTransform)control.transform).anchoredPosition = new Vector2(x, y);
            CanvasGroup group = control.GetComponent<CanvasGroup>();
            (group != null ? group : control.gameObject.AddComponent<CanvasGroup>()).alpha = Option.ButtonOpacity;
        }
    }

    private void FireBtn_Click()
    {
        if (OnFire != null)
        {
            OnFire();
        }

        Tutorial(t => t.CompleteStep(BattleTutorialPanel.TutorialType.Fire));
    }

    private void SpFireBtn_Click()
    {
        if (OnSpAttack != null)
        {
            OnSpAttack();
        }

        Tutorial(t => t.SetSpFireClick());
    }

    private void SpSwitchBtn_Click()
    {
        Tutorial(t => t.SetSwitchSpClick());
    }

    /// <summary>
    /// The setting button opens the pause screen (settings, resume, quit to the lobby).
    /// </summary>
    private void SettingBtn_Click()
    {
        U_GamePauseUI.Open(null);
    }

    private void PeriscopeBtn_Click()
    {
        PeriscopeOpen = !PeriscopeOpen;
        if (OnPeriscopeClick != null)
        {
            OnPeriscopeClick(PeriscopeOpen);
        }
    }

    /// <summary>
    /// The move pad: a drag direction (zero on release) and whether it is held.
    /// </summary>
    public void DragMove(Vector2 dir, bool press)
    {
        if (press)
        {
            Tutorial(t => t.CompleteStep(BattleTutorialPanel.TutorialType.Controller));
        }

        if (OnPressMove != null)
        {
            OnPressMove(press);
        }

        if (OnDragMove != null)
        {
            OnDragMove(dir);
        }
    }

    /// <summary>
    /// The arrow keys stand in for the move pad's drag: held, they drive the tank.
    /// </summary>
    private void Update()
    {
        Vector2 dir = new Vector2(KeyAxis(KeyCode.LeftArrow, KeyCode.RightArrow), KeyAxis(KeyCode.DownArrow, KeyCode.UpArrow));
        if (dir != mKeyMove)
        {
            DragMove(mKeyMove = dir, dir != Vector2.zero);
        }
    }

    private static float KeyAxis(KeyCode minus, KeyCode plus)
    {
        return (Input.GetKey(plus) ? 1f : 0f) - (Input.GetKey(minus) ? 1f : 0f);
    }

    public void DragCam(Vector2 delta)
    {
        Tutorial(t => t.SetTurnTurret());
        if (OnDragCam != null)
        {
            OnDragCam(delta);
        }
    }

    /// <summary>
    /// The battle tutorial's steps hear the controls they teach: the turret turned, the tank
    /// moved, a shot, a special shot, a switch.
    /// </summary>
    private static void Tutorial(Action<BattleTutorialPanel> done)
    {
        if (BattleTutorialPanel.isOpen)
        {
            done(BattleTutorialPanel.Instance);
        }
    }

    public void AttackCooling(float percent)
    {
        if (AttackCoolMask != null)
        {
            AttackCoolMask.fillAmount = percent;
        }
    }

    public void SPAttackCooling(float percent)
    {
        if (SPAttackCoolMask != null)
        {
            SPAttackCoolMask.fillAmount = percent;
        }
    }

    public void SpChangeCooling(float percent)
    {
        if (SpChangeCoolMask != null)
        {
            SpChangeCoolMask.fillAmount = percent;
        }
    }

    /// <summary>
    /// Shows or hides the move pad and the fire buttons (the battle tutorial opens them in steps).
    /// </summary>
    public void SetControlVisible(bool move, bool fire)
    {
        if (MovePanel != null)
        {
            MovePanel.SetActive(move);
        }

        if (FirePanel != null)
        {
            FirePanel.SetActive(fire);
        }
    }

    public void OpenAllControlPanel()
    {
        SetControlVisible(true, true);
        if (CamPanel != null)
        {
            CamPanel.SetActive(true);
        }
    }

    public void HideAllControlPanel()
    {
        SetControlVisible(false, false);
        if (CamPanel != null)
        {
            CamPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Enables the action buttons while the tank lives.
    /// </summary>
    public void SwitchUIBtn(bool enable)
    {
        foreach (Button btn in new[] { FireBtn, SpFireBtn, SpSwitchBtn, PeriscopeBtn })
        {
            if (btn != null)
            {
                btn.interactable = enable;
            }
        }
    }

    public void ShowBeginnerTip(BeginnerInstruction.MissionType type)
    {
        if (BeginnerTip != null)
        {
            BeginnerTip.SetActive(type != BeginnerInstruction.MissionType.None);
        }
    }

    public void SetMagnetNum(int num)
    {
        if (MagnetText != null)
        {
            MagnetText.text = num.ToString();
        }
    }

    public void ShowBattleUI(bool visible)
    {
        IsVisible = visible;
    }
}
