/*
 * Shared modal message box, created lazily from a prefab and reused for every prompt. All static
 * Show overloads funnel into Refresh, which sets the texts, picks zero, one or two buttons from
 * which button names are non-empty, and shows a currency icon and price unless cashType is
 * int.MinValue. Callers attach YesClickEvent, NoClickEvent or ContinueClickEvent on Instance. Each
 * click plays a sound, raises its event, and then ClearEvent drops all three handlers and hides
 * the box. While IsLock is true, ClearEvent does nothing, so the box stays open with its handlers
 * until Close resets the lock.
 */
using UnityEngine;
using System;
using System.Linq;

public class MessageUI : MonoBehaviour {
    public event System.Action YesClickEvent;
    public event System.Action NoClickEvent;
    public event System.Action ContinueClickEvent;

    public UILabel m_Title;
    public UILabel m_Msg;
    public UIButton m_YesBtn;
    public UIButton m_NoBtn;
    public UIButton m_ContinueBtn;
    public UISprite m_CashSprite;
    public UILabel m_ItemName;
    public UILabel m_PriceLabel;

    /// <summary>
    /// None shows no buttons, One the continue button, Two the yes and no buttons.
    /// </summary>
    public enum BtnType
    {
        None,
        One,
        Two,
    }

    private BtnType mBtnType;
    /// <summary>
    /// The setter also toggles the matching button objects, so assigning it is what shows or hides
    /// them.
    /// </summary>
    public BtnType ButtonType
    {
        get
        {
            return mBtnType;
        }
        set
        {
            mBtnType = value;
            m_ContinueBtn.gameObject.SetActive(mBtnType == BtnType.One);
            m_YesBtn.gameObject.SetActive(mBtnType == BtnType.Two);
            m_NoBtn.gameObject.SetActive(mBtnType == BtnType.Two);
        }
    }

    private static MessageUI mInstance = null;
    /// <summary>
    /// While true, clicks and OnDestroy leave the handlers attached and the box visible.
    /// </summary>
    public static bool IsLock = false;

    /// <summary>
    /// In the lobby the box is parented under the last LobbyRoot camera, otherwise under a
    /// GameObject named Camera, at local z = -100. It stays inactive until Refresh. If the prefab
    /// is missing, this returns null on every access.
    /// </summary>
    public static MessageUI Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject o = Resources.Load("Prefab/Lobby/MessageUI") as GameObject;
                if (o != null)
                {
                    GameObject parent = null;
                    if (MonoSingleton<LobbyRoot>.Instance != null)
                    {
                        parent = MonoSingleton<LobbyRoot>.Instance.CameraList.Last().gameObject;
                    }
                    else
                    {
                        parent = GameObject.Find("Camera");
                    }
                    GameObject g = NGUITools.AddChild(parent, o);
                    g.transform.localPosition = new Vector3(0, 0, -100);
                    mInstance = g.GetComponent<MessageUI>();

                    mInstance.gameObject.SetActive(false);
                }
            }
            return mInstance;
        }
        set
        {
            mInstance = value;
        }
    }

    /// <summary>
    /// Continue-only form; passing int.MinValue for the cash arguments hides the price.
    /// </summary>
    public static void Show(string title, string msg, string continueBtnName)
    {
        Show(title, msg, continueBtnName, string.Empty, string.Empty, int.MinValue, int.MinValue, string.Empty);
    }
    public static void Show(string title, string msg, string yesBtnName, string noBtnName)
    {
        Show(title, msg, string.Empty, yesBtnName, noBtnName, int.MinValue, int.MinValue, string.Empty);
    }
    public static void Show(string title, string msg, string yesBtnName, string noBtnName, int cashType, int cash, string itemName)
    {
        Show(title, msg, string.Empty, yesBtnName, noBtnName, cashType, cash, itemName);
    }
    /// <summary>
    /// A non-empty continue name takes priority, and the yes and no names are then ignored.
    /// </summary>
    public static void Show(string title, string msg, string continueBtnName, string yesBtnName, string noBtnName, int cashType, int cash, string itemName)
    {
        Instance.Refresh(title, msg, continueBtnName, yesBtnName, noBtnName, cashType, cash, itemName);
    }
    /// <summary>
    /// The lock is reset first so ClearEvent actually clears and hides.
    /// </summary>
    public static void Close()
    {
        IsLock = false;
        Instance.ClearEvent();
    }
    /// <summary>
    /// 在鍵盤有檔到的地方必須用這個改成置中 不然會被擋住
    /// </summary>
    public static void SetMsgPivot(UIWidget.Pivot pivot)
    {
        Instance.m_Msg.pivot = pivot;
    }

    protected void Awake()
    {
        UIEventListener.Get(m_YesBtn.gameObject).onClick += YesClick;
        UIEventListener.Get(m_NoBtn.gameObject).onClick += NoClick;
        UIEventListener.Get(m_ContinueBtn.gameObject).onClick += ContinueClick;
    }

    /// <summary>
    /// Clearing mInstance lets the next Instance access build a fresh box.
    /// </summary>
    private void OnDestroy()
    {
        mInstance = null;
        ClearEvent();
    }

    /// <summary>
    /// Example: continue empty, yes "OK" and no empty falls through to None, leaving no buttons
    /// visible at all.
    /// </summary>
    public void Refresh(string title, string msg, string continueBtnName, string yesBtnName, string noBtnName, int cashType, int cash, string itemName)
    {
        gameObject.SetActive(true);
        m_Title.text = title;
        m_Msg.text = msg;
        m_ItemName.text = itemName;

        //清洗掉在這之前被調整過的MsgPivot
        Instance.m_Msg.pivot = UIWidget.Pivot.TopLeft;

        //判斷Button種類
        if (continueBtnName != string.Empty)
        {
            ButtonType = BtnType.One;
        }
        else if (yesBtnName != string.Empty && noBtnName != string.Empty)
        {
            ButtonType = BtnType.Two;
        }
        else
        {
            ButtonType = BtnType.None;
        }

        //塞入按鈕文字
        switch (ButtonType)
        {
            case BtnType.One:
                m_ContinueBtn.GetComponentInChildren<UILabel>().text = continueBtnName;
                break;
            case BtnType.Two:
                m_YesBtn.GetComponentInChildren<UILabel>().text = yesBtnName;
                m_NoBtn.GetComponentInChildren<UILabel>().text = noBtnName;
                break;
        }
        
        //無資料給空字串或int.MinValue
        if (cashType != int.MinValue)
        {
            // A cashType of 1 selects icon_gold; any other value except int.MinValue selects
            // icon_coin.
            m_CashSprite.spriteName = (cashType == 1) ? "icon_gold" : "icon_coin";
            m_CashSprite.enabled = true;
            m_PriceLabel.text = System.Convert.ToString(cash);
            m_PriceLabel.enabled = true;
        }
        else
        {
            m_CashSprite.enabled = false;
            m_PriceLabel.enabled = false;
        }
    }

    /// <summary>
    /// Handlers are nulled before hiding so a later Show does not fire the previous caller's
    /// callbacks.
    /// </summary>
    private void ClearEvent()
    {
        if (IsLock)
            return;
            
        YesClickEvent = null;
        NoClickEvent = null;
        ContinueClickEvent = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The handler runs before ClearEvent. A handler that reopens the box must set IsLock, or
    /// ClearEvent hides it and drops the handlers it attached.
    /// </summary>
    private void YesClick(GameObject go)
    {
        SoundEffectManager.ClickSound();
        if (YesClickEvent != null)
        {
            YesClickEvent();
        }

        ClearEvent();
    }

    private void NoClick(GameObject go)
    {
        SoundEffectManager.ClickSound();
        if (NoClickEvent != null)
        {
            NoClickEvent();
        }

        ClearEvent();
    }

    private void ContinueClick(GameObject go)
    {
        SoundEffectManager.ClickSound();
        if (ContinueClickEvent != null)
        {
            ContinueClickEvent();
        }

        ClearEvent();
    }


}
