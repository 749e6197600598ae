using UnityEngine;
using System;
using System.Collections.Generic;

public class CheckBoxUI : MonoSingleton<CheckBoxUI> , IPopBackClickHandler
{
    const string PATH = "Prefab/Lobby/CheckBoxPanel";

    public dfPanel ThisPanel;
    public dfSprite BackGround;

    public dfButton YesBtn, NoBtn, ContinueBtn;
    public dfLabel TitleLable;
    public dfLabel MsgLabel;

    Action OnYesClick;
    Action OnNoClick;

    private bool mUseBackCallback = true;

    protected override void Awake()
    {
        base.Awake();
        YesBtn.Click += YesBtn_Click;
        NoBtn.Click += NoBtn_Click;
        // Continue shares the Yes handler, so the single-button popup runs yesClick.
        ContinueBtn.Click += YesBtn_Click;
    }

    #region PopUp
    /// <summary>
    /// 1버튼 팝업 열기
    /// </summary>
    /// <param name="titleMsg">팝업 타이틀</param>
    /// <param name="msg">팝업 메세지</param>
    /// <param name="yesClick">버튼 클릭 이벤트</param>
    public static void OpenCheckBox(string titleMsg, string msg, Action yesClick)
    {
        // The one-button popup has no no-action, so the back key just closes it.
        CreateCheckBox(titleMsg, msg, yesClick, null, false);
    }

    /// <summary>
    /// 2버튼 팝업 열기
    /// </summary>
    /// <param name="titleMsg">팝업 타이틀</param>
    /// <param name="msg">팝업 메세지</param>
    /// <param name="yesClick">Yes 버튼 클릭이벤트</param>
    /// <param name="noClcik">No 버튼 클릭이벤트</param>
    public static void OpenCheckBox(string titleMsg, string msg, Action yesClick, Action noClcik)
    {
        CreateCheckBox(titleMsg, msg, yesClick, noClcik);
    }

    /// <summary>
    /// 뒤로가기 취소
    /// </summary>
    public static void CancelBackCallback()
    {
        if (Instance != null)
            MonoSingleton<CheckBoxUI>.Instance.SetBackCallback(false);
    }

    /// <summary>
    /// 버튼 텍스트 변경
    /// </summary>
    /// <param name="button_1">변경할 텍스트(왼쪽)</param>
    /// <param name="button_2">변경할 텍스트(오른쪽)</param>
    public static void ChangeBtnText(string button_1, string button_2)
    {
        if (Instance != null)
        {
            MonoSingleton<CheckBoxUI>.Instance.SetButtonText(button_1, button_2);
        }
    }

    /// <summary>
    /// CheckBox 생성
    /// </summary>
    /// <param name="titleMsg">타이틀</param>
    /// <param name="msg">메세지</param>
    /// <param name="yesClick">Yes 버튼 이벤트</param>
    /// <param name="noClick">No 버튼 이벤트</param>
    /// <param name="isTwoButton">1버튼 or 2버튼</param>
    static void CreateCheckBox(string titleMsg, string msg, Action yesClick, Action noClick, bool isTwoButton = true)
    {
        //프리팹 로드하며 팝업 패널에 부착
        if (Lobby2.Instance != null && Instance == null)
        {
            Lobby2.Instance.Panels.PopupPanel.AddPrefab(Resources.Load(PATH) as GameObject);
        }
        if (Instance != null)
        {
            // Registering with PopManager2 lets the back key reach OnBackClick; ClosePanel removes
            // it again.
            PopManager2.Register(Instance.ThisPanel, Instance);
            Instance.CheckBoxOpen(titleMsg, msg, yesClick, noClick, isTwoButton);
        }
    }
    #endregion

    #region PopUpMethod
    public bool OnBackClick()
    {
        // With the back callback cancelled, the back key still closes the popup but runs neither
        // the yes nor the no action.
        if (!mUseBackCallback)
        {
            OnYesClick = null;
            OnNoClick = null;
        }

        NoBtn_Click(null, null);
        return false;
    }

    void CheckBoxOpen(string titleMsg, string msg, Action yesClick, Action noClick, bool isTwoButton)
    {
        ThisPanel.Show();
        ThisPanel.BringToFront();
        //BackGround SIZE
        if (Lobby2.Instance != null)
            BackGround.Size = Lobby2.Instance.Panels.PopupPanel.Size;

        //텍스트
        TitleLable.IsVisible = !string.IsNullOrEmpty(titleMsg);
        TitleLable.Text = titleMsg;
        MsgLabel.IsVisible = !string.IsNullOrEmpty(msg);
        MsgLabel.Text = msg;

        YesBtn.IsVisible = isTwoButton;
        NoBtn.IsVisible = isTwoButton;
        ContinueBtn.IsVisible = !isTwoButton;

        OnYesClick = yesClick;
        OnNoClick = noClick;

        // Re-enabled on every open, so CancelBackCallback only takes effect when called after
        // OpenCheckBox.
        SetBackCallback(true);
        // Captions are reset to the localised defaults on every open, so ChangeBtnText must be
        // called after OpenCheckBox, or the new text is overwritten.
        SetButtonText(dfGuiTools.GetLang("btn001"), dfGuiTools.GetLang("btn002"));
    }

    void SetButtonText(string button_1, string button_2)
    {
        // The left caption is shared by Yes and Continue, since only one of them is visible at a
        // time.
        ContinueBtn.Text = YesBtn.Text = button_1;
        NoBtn.Text = button_2;
    }

    void SetBackCallback(bool use)
    {
        mUseBackCallback = use;
    }

    #endregion

    #region Button Event
    void ContinueBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ClosePanel(OnYesClick);
    }

    void NoBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ClosePanel(OnNoClick);
    }

    void YesBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ClosePanel(OnYesClick);
    }

    #endregion

    void ClosePanel(Action callback)
    {
        SoundMgr.ClickSound();
       
        ThisPanel.Hide();
        PopManager2.Remove(this);

        // Both actions are dropped before the callback runs, so a later back key or click cannot
        // run them a second time, and a callback that opens another popup keeps its new actions.
        OnYesClick = null;
        OnNoClick = null;

        // A null action just closes the popup.
        if (callback != null)
            callback();

    }
}
