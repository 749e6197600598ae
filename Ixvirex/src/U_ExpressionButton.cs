/*
 * An emotion button with a cooldown. A click shows the cooldown container, plays the float tween,
 * disables the button and raises OnShow with ExpressionId. When the tween completes, the cooldown
 * is hidden and OnCompleted is raised. The button is re-enabled only if U_BattleExpressionMgr does
 * not forbid expressions at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DaikonForge.Tween.Components;

public class U_ExpressionButton : MonoBehaviour 
{
    [SerializeField]
    CanvasGroup		        m_Icon;

    [SerializeField]
    UGUIContainer	        m_CDContainer;
    [SerializeField]
    UnityEngine.UI.Image    m_CDProgressImg;
    [SerializeField] 
    TweenFloatProperty      TweenFloat;

    public Button	Btn;
    public string   ExpressionId = string.Empty;
    public event    Action<string> OnShow;
    public event    Action OnCompleted;

	void Start () 
    {
        Btn.onClick.AddListener(UseExpression);
        TweenFloat.TweenCompleted += TweenFloat_TweenCompleted;
	}

    void TweenFloat_TweenCompleted(TweenPlayableComponent sender)
    {
        m_CDContainer.Hide();
        BtnEnable(true && !U_BattleExpressionMgr.Instance.IsForbid);

        if (OnCompleted != null)
        {
            OnCompleted();
        }
    }

	public void SetBtnIcon (string iconName) 
	{
        // The id is stored before the image loads, so OnShow reports it even when the icon has no
        // Image.
        ExpressionId = iconName;
		Image img = m_Icon.GetComponent<Image>();
		if(img != null)
		{
            uGUITools.UGUILoadAssetbundleEmotionImage(img, iconName);
		}
	}

    public void BtnEnable(bool enabled)
    {
        Btn.enabled = enabled;
        // A disabled button stays visible but is dimmed to 0.3 alpha.
        m_Icon.alpha = enabled ? 1 : 0.3f;
    }

    public void UseExpression()
    {    
        {
            m_CDContainer.Show();
            TweenFloat.Play();
            BtnEnable(false);
            if (OnShow != null)
            {
                OnShow(ExpressionId);
            }
        }
    }
}
