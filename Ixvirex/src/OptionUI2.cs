/*
 * An options popup for the lobby that shows the stored Option settings as on/off sprites and
 * writes changes back when the player clicks. Start wires the click handlers first, then Initial
 * paints the indicators from the current Option values. Toggle, quality and movement-mode handlers
 * are closures built per control, so an icon and its label share one action and repaint the same
 * icon. OpenOption creates the prefab if there is no instance, shows and focuses the panel, and
 * registers it with PopManager2, so both the back action and the returned closer end in
 * CloseThisPanel. The video buttons follow RecordVideoMgr state through a ShareNotify
 * subscription, which OnDestroy removes.
 */
using UnityEngine;
using System;

public class OptionUI2 : MonoSingleton<OptionUI2>, IPopBackClickHandler
{
    private const string OPTEIONUI_PATH = "Prefab/Lobby/OptionUI2";
    public dfPanel ThisPanel;

    public dfSprite CloseBtn;
    public dfSprite IxvirexBtn;

    public dfLabel MusicLabel;
    public dfLabel SoundFXLabel;

    public dfLabel LowLabel;
    public dfLabel MediumLabel;
    public dfLabel HighLabel;

    public dfSprite EditBtn;

    public dfLabel SimpleLabel;
    public dfLabel RealisticLabel;

    public dfLabel AutoRecordHintLabel;

    public dfSlider CameraSensitivity;

    public dfSprite MusicDoneIcon;
    public dfSprite SoundDoneIcon;
    public dfSprite LowDoneIcon;
    public dfSprite MediumDoneIcon;
    public dfSprite HighDoneIcon;
    public dfSprite SimpleDoneIcon;
    public dfSprite RealisticDoneIcon;
    public dfSprite SingletapShootDoneIcon;
    public dfSprite AutoRecordDoneIcon;
    public dfSprite VideoPreviewBtn;
    public dfSprite VideoShareBtn;
	public dfSprite AimReleaseDoneIcon;
    public GameObject ButtonPositionGO;
    public dfOptionButtonPosition ButtonPositonPanel;

    void Start()
    {
        RegistUIListener();
        Initial();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        RecordVideoMgr.ShareNotify -= OnShareNotify;
    }


    /// <summary>
    /// The prefab is loaded under the given panel only when Instance is null, and the code then
    /// reads Instance directly, so it relies on AddPrefab leaving a live instance. It returns
    /// CloseThisPanel as a delegate so the caller can close the popup itself.
    /// </summary>
    public static System.Func<bool> OpenOption(dfPanel panel)
    {
        if (Instance == null)
        {
            panel.AddPrefab(Resources.Load(OPTEIONUI_PATH) as GameObject);
        }

        Instance.ThisPanel.IsVisible = true;
        Instance.ThisPanel.Focus();

        PopManager2.Register(Instance.ThisPanel, Instance);

        return Instance.CloseThisPanel;
    }

    public bool OnBackClick()
    {
        return CloseThisPanel();
    }

    /// <summary>
    /// Removes the popup from PopManager2 before hiding it, and always returns true, which
    /// OnBackClick passes on as its result.
    /// </summary>
    bool CloseThisPanel()
    {
        PopManager2.Remove(this);
        ThisPanel.IsVisible = false;
        return true;
    }

    void Initial()
    {
        SetDoneIcon(MusicDoneIcon, Option.MusicEnable);
        SetDoneIcon(SoundDoneIcon, Option.SoundEnable);
        QualityCheck(Option.Quality);
        CameraSensitivity.Value = Option.CameraSensitivity;
        SetDoneIcon(SimpleDoneIcon, Option.SimpleMoveMode);
        SetDoneIcon(RealisticDoneIcon, !Option.SimpleMoveMode);
        SetDoneIcon(SingletapShootDoneIcon, Option.SingleTapShoot);
        SetDoneIcon(AutoRecordDoneIcon, Option.AutoRecordVideo);
		SetDoneIcon(AimReleaseDoneIcon, Option.AimAndRelease);
        DetectVideoButton();
    }

    /// <summary>
    /// Replaces oldString in the label text with the localized text for newString, or deletes it
    /// when newString is null or empty.
    /// </summary>
    void GetLang(dfLabel label, string oldString, string newString)
    {
        label.Text = label.Text.Replace(oldString, string.IsNullOrEmpty(newString) ? string.Empty : dfGuiTools.GetLang(newString));
    }
    /// <summary>
    /// Each label reuses its icon's handler with the icon as the target, so clicking MusicLabel
    /// toggles music and repaints MusicDoneIcon, not the label. Every control is null-checked, so a
    /// prefab that lacks one is skipped.
    /// </summary>
    void RegistUIListener()
    {
        if (MusicDoneIcon)
        {
            MusicDoneIcon.Click += LabelClick(MusicDoneIcon, SetOptionOnOff.Music);
        }

        if (MusicLabel)
        {
            MusicLabel.Click += LabelClick(MusicDoneIcon, SetOptionOnOff.Music);
        }
        
        if (SoundDoneIcon)
        {
            SoundDoneIcon.Click += LabelClick(SoundDoneIcon, SetOptionOnOff.Sound);
        }
        if (SoundFXLabel)
        {
            SoundFXLabel.Click += LabelClick(SoundDoneIcon, SetOptionOnOff.Sound);
        }

        if (SingletapShootDoneIcon)
        {
            SingletapShootDoneIcon.Click += LabelClick(SingletapShootDoneIcon, SetOptionOnOff.SingleShoot);
        }

        if (AutoRecordDoneIcon)
        {
            // The auto-record icon gets a click handler only when recording is supported.
            // Otherwise it is hidden and never receives one.
            if (RecordVideoMgr.IsRecordingSupported)
            {
                AutoRecordDoneIcon.Click += LabelClick(AutoRecordDoneIcon, SetOptionOnOff.AutoRecord);
                AutoRecordDoneIcon.Show();
            }
            else
            {
                AutoRecordDoneIcon.Hide();
            }
        }

        if (VideoPreviewBtn)
        {
            VideoPreviewBtn.Click += OnPreviewVideo;
            VideoShareBtn.Click += OnShareVideo;

            // This subscription exists only when the preview button is present, and OnDestroy
            // removes it.
            RecordVideoMgr.ShareNotify += OnShareNotify;
        }

		if (AimReleaseDoneIcon)
		{
			AimReleaseDoneIcon.Click += LabelClick(AimReleaseDoneIcon, SetOptionOnOff.AimRelease);
		}
        // Quality indices 0, 1 and 2 stand for low, medium and high, and each icon and label of a
        // level shares that index.
        if (LowDoneIcon)
        {
            LowDoneIcon.Click += SetQuality(0);
        }
        if (LowLabel)
        {
            LowLabel.Click += SetQuality(0);
        }
        if (MediumDoneIcon)
        {
            MediumDoneIcon.Click += SetQuality(1);
        }
        if (MediumLabel)
        {
            MediumLabel.Click += SetQuality(1);
        }
        if (HighDoneIcon)
        {
            HighDoneIcon.Click += SetQuality(2);
        }
        if (HighLabel)
        {
            HighLabel.Click += SetQuality(2);
        }
        if (SimpleDoneIcon)
        {
            SimpleDoneIcon.Click += SetMoveMode(true);
        }
        if (SimpleLabel)
        {
            SimpleLabel.Click += SetMoveMode(true);
        }
        if (RealisticDoneIcon)
        {
            RealisticDoneIcon.Click += SetMoveMode(false);
        }
        if (RealisticLabel)
        {
            RealisticLabel.Click += SetMoveMode(false);
        }
        if (IxvirexBtn)
        {
            IxvirexBtn.Click += GameCenterBtn_Click;
        }
        if (CameraSensitivity)
        {
            CameraSensitivity.ValueChanged += CameraSensitivity_ValueChanged;
        }
        if(EditBtn)
        {
            EditBtn.Click += EditBtn_Click;
        }
    }

    /// <summary>
    /// Plays the click sound, then opens the platform center with the client's session key and 0.
    /// </summary>
    void GameCenterBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        Platform.showGGCenter(Client.Instance.SessionKey, 0);
    }


    /// <summary>
    /// Creates the button-position panel through the GUI manager on the first click only, then
    /// shows the same instance on later clicks.
    /// </summary>
    void EditBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        if(ButtonPositonPanel==null)
        {
            dfGUIManager gui;
            dfGuiTools.TryGetGuiManager(out gui);
            ButtonPositonPanel = gui.AddPrefab(ButtonPositionGO).GetComponent<dfOptionButtonPosition>();
        }
        ButtonPositonPanel.ThisPanel.IsVisible = true;

    }

    /// <summary>
    /// Writes to Option on every slider change, with no separate confirm step.
    /// </summary>
    void CameraSensitivity_ValueChanged(dfControl control, float value)
    {
        Option.CameraSensitivity = value;
    }

    /// <summary>
    /// Lights only the icon whose index matches. For example, 1 turns Medium on and Low and High
    /// off, and a value outside 0 to 2 leaves all three off.
    /// </summary>
    void QualityCheck(int setQuality)
    {
        SetDoneIcon(LowDoneIcon, setQuality == 0);
        SetDoneIcon(MediumDoneIcon, setQuality == 1);
        SetDoneIcon(HighDoneIcon, setQuality == 2);
    }

    /// <summary>
    /// Swaps the inline sprite tag inside the label's markup rather than a sprite component.
    /// </summary>
    void SetLabelText(dfLabel label, bool setON)
    {
        if (label)
        {
            label.Text =
                setON ? label.Text.Replace("[sprite setting_btn0]", "[sprite setting_btn1]")
                : label.Text.Replace("[sprite setting_btn1]", "[sprite setting_btn0]");
        }
    }

    /// <summary>
    /// On uses setting_btn1 and off uses setting_btn0. A null sprite is ignored.
    /// </summary>
    void SetDoneIcon(dfSprite df, bool setON)
    {
        if (df)
        {
            df.SpriteName = setON ? "setting_btn1" : "setting_btn0";
        }
    }

    /// <summary>
    /// Setting one mode always clears the other, so Simple and Realistic are never both lit.
    /// </summary>
    MouseEventHandler SetMoveMode(bool isSimple)
    {
        return (df, e) =>
        {
            Option.SimpleMoveMode = isSimple;
            SetDoneIcon(SimpleDoneIcon, isSimple);
            SetDoneIcon(RealisticDoneIcon, !isSimple);

        };
    }

    MouseEventHandler SetQuality(int setQuality)
    {
        return (df, e) =>
        {
            Option.Quality = setQuality;
            QualityCheck(setQuality);
        };
    }

    /// <summary>
    /// Flips the Option flag for the type, keeps the new value in setOn, and paints the given
    /// sprite. For example, MusicEnable true becomes false after a click and the icon turns to
    /// setting_btn0.
    /// </summary>
    MouseEventHandler LabelClick(dfSprite dfsprite, SetOptionOnOff type)
    {
        return (df, e) =>
        {
            var setOn = false;
            switch (type)
            {
                case SetOptionOnOff.Music:
                    setOn = Option.MusicEnable = !Option.MusicEnable;
                    break;
                case SetOptionOnOff.Sound:
                    setOn = Option.SoundEnable = !Option.SoundEnable;
                    break;
                case SetOptionOnOff.SingleShoot:
                    setOn = Option.SingleTapShoot = !Option.SingleTapShoot;
                    break;
                case SetOptionOnOff.AutoRecord:
                    setOn = Option.AutoRecordVideo = !Option.AutoRecordVideo;

                    // Auto-record also refreshes the hint label, because the hint depends on the
                    // enable flag.
                    AutoRecordChanged(setOn);

                    break;
				case SetOptionOnOff.AimRelease:
					setOn = Option.AimAndRelease = !Option.AimAndRelease;
					break;

            }

            SetDoneIcon(dfsprite, setOn);
        };
    }

    /// <summary>
    /// Returns early if either video button is missing, which also skips the auto-record check
    /// below. The share button is shown only when the buttons are visible and nothing has been
    /// shared yet.
    /// </summary>
    void DetectVideoButton()
    {
        if (VideoPreviewBtn == null || VideoShareBtn == null)
        {
            return;
        }

        bool visible = RecordVideoMgr.IsButtonVisible;

        VideoPreviewBtn.IsVisible = visible;
        VideoShareBtn.IsVisible = visible && !RecordVideoMgr.IsShare;

        if (Option.AutoRecordVideo && !RecordVideoMgr.IsRecordingSupported)
        {
            // 当前硬件不支持录屏，强行取消自动录制选项
            Option.AutoRecordVideo = false;
        }

        // Runs after the flag may have been cleared, so the hint matches the stored value.
        AutoRecordChanged(Option.AutoRecordVideo);
    }

    /// <summary>
    /// When recording is supported, the green inf094 hint shows only if auto-record is on and no
    /// recording is running. When it is unsupported, the red inf095 hint always shows, whatever
    /// enable is.
    /// </summary>
    void AutoRecordChanged(bool enable)
    {
        if (AutoRecordHintLabel == null)
        {
            return;
        }

        Localization2 local = Localization2.instance;
        bool visible = true;
        string txt = string.Empty;
        Color color = Color.green;

        // 作一下详细状态，给用户提示
        if (RecordVideoMgr.IsRecordingSupported)
        {
            visible = !RecordVideoMgr.IsRecord && enable;
            txt = visible ? local.Get("inf094") : string.Empty;
        }
        else
        {
            visible = true;
            txt = local.Get("inf095");
            color = Color.red;
        }

        AutoRecordHintLabel.IsVisible = visible;
        AutoRecordHintLabel.Text = txt;
        AutoRecordHintLabel.Color = color;
    }

    void OnPreviewVideo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        RecordVideoMgr.PlayLastRecording();
    }

    void OnShareVideo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        RecordVideoMgr.ShareVideo();
    }

    /// <summary>
    /// Hides the share button once RecordVideoMgr reports a share.
    /// </summary>
    void OnShareNotify()
    {
        VideoShareBtn.Hide();
    }

    /// <summary>
    /// Selects which Option flag a LabelClick handler flips.
    /// </summary>
    enum SetOptionOnOff
    {
        Music,
        Sound,
        SingleShoot,
        AutoRecord,
		AimRelease,
    }
}
