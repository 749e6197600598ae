/*
 * Draws the tutorial prompt as one shared panel. Initial creates it from a prefab under the given
 * parent the first time, stretches it over that parent, fills its text and button, and registers
 * it for back-button handling. The returned Close hides the panel and unregisters it. Pressing the
 * action button clears the waiting-UI queue, closes the interactive panel and then runs the
 * caller's action.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class BeginnerTutorialUI : MonoSingleton<BeginnerTutorialUI>, IPopBackClickHandler
{
    #region Path

    const string PREFAB = "Prefab/Lobby/BeginnerTutorialUI";

    #endregion

    [SerializeField]
    dfPanel m_Container;

    [SerializeField]
    dfLabel m_Content;

    [SerializeField]
    dfSprite[] m_Girls;

    [SerializeField]
    dfButton m_ActionBtn;

    /// <summary>
    /// Action from the latest Initial call; each Refresh replaces it.
    /// </summary>
    Action mClick;

    #region Initial Function
    public static Func<bool> Initial(dfControl parent, string text, string btnText, Action click)
    {
        if (MonoSingleton<BeginnerTutorialUI>.Instance == null) {
            var prefab = Resources.Load<GameObject>(PREFAB);
            parent.AddPrefab(prefab);
        }

        MonoSingleton<BeginnerTutorialUI>.Instance.m_Container.Size = MonoSingleton<BeginnerTutorialUI>.Instance.m_Container.Parent.Size;
        MonoSingleton<BeginnerTutorialUI>.Instance.m_Container.RelativePosition = Vector3.zero;
        MonoSingleton<BeginnerTutorialUI>.Instance.m_Container.IsVisible = true;
        MonoSingleton<BeginnerTutorialUI>.Instance.m_Container.BringToFront();
        MonoSingleton<BeginnerTutorialUI>.Instance.Refresh(text, btnText, click);

        PopManager2.Register(MonoSingleton<BeginnerTutorialUI>.Instance.m_Container, MonoSingleton<BeginnerTutorialUI>.Instance);
        return MonoSingleton<BeginnerTutorialUI>.Instance.Close;
    }

    #endregion

    void Start()
    {
        m_ActionBtn.Click += delegate(dfControl s, dfMouseEventArgs args) {
            UIWaitingOpenManager.Clear();
            Lobby2.Instance.SysMenu2.CloseUserInteractive();
            if (mClick != null) mClick();
        };
    }

    void Refresh(string text, string btnText, Action click)
    {
        // Range with int bounds excludes the maximum, so exactly one portrait is shown; with no
        // portraits the loop does nothing.
        int random = UnityEngine.Random.Range(0, m_Girls.Length);
        for (int i = 0; i < m_Girls.Length; i++) {
            m_Girls[i].IsVisible = (i == random);
        }
        m_Content.Text    = text;
        m_ActionBtn.Text  = btnText;
        mClick            = click;
    }

    #region IPopBackClickHandler implementation

    public bool OnBackClick()
    {
        return Close();
    }

    #endregion

    /// <summary>
    /// Returns true, which OnBackClick passes back to PopManager2 as the back handler's result.
    /// </summary>
    bool Close()
    {
        MonoSingleton<BeginnerTutorialUI>.Instance.m_Container.IsVisible = false;
        PopManager2.Remove(this);
        return true;
    }
}
