/*
 * Fills one recruit buy button from a ButtonData: localized intro and label keys, icon sprite,
 * cost text and click callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecruitButtonItem : MonoBehaviour
{
    public class ButtonData
    {
        public string Intro;
        public string ImageIcon;
        public int Cost;
        public string ButtonTxt;
        public UnityAction Callback;
        public string GuideTag = string.Empty;

    }

    //Inspector
    [SerializeField]
    private LocalizeText m_IntroLocal;
    [SerializeField]
    private Image m_IconImg;
    [SerializeField]
    private Text m_CostTxt;
    [SerializeField]
    private Button m_BuyBtn;
    [SerializeField]
    private LocalizeText m_ButtonLocal;

    #region MonoBehaviour

    private void OnDestroy()
    {
        m_BuyBtn.onClick.RemoveAllListeners();
    }

    #endregion
    public void SetParam(ButtonData data)
    {
        m_IntroLocal.SetLangKey(data.Intro);
        UGUISpriteTool.ChangerSprite(m_IconImg, data.ImageIcon);
        m_CostTxt.text = data.Cost.ToString();
        m_ButtonLocal.SetLangKey(data.ButtonTxt);
        // Listeners accumulate, so each SetParam call adds another callback; OnDestroy removes
        // them all.
        m_BuyBtn.onClick.AddListener(data.Callback);
        // The tag changes only for a non-empty GuideTag, and Unity accepts only tags defined in
        // the project's tag list.
        if(!string.IsNullOrEmpty(data.GuideTag))
        {
            m_BuyBtn.gameObject.tag = data.GuideTag;
        }
    }
}
