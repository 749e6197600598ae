/*
 * Runs the turn-turret step. Show hides the tank controls on the first tutorial, reveals the step
 * by alpha and starts its ping-pong tween. It then starts a coroutine that polls every frame until
 * the game has started and the turret has turned, and then reports the step complete.
 */
using UnityEngine;
using System.Collections;

public class BattleTutorial_TurnTurret : MonoBehaviour, BattleTutorialPanel.IBattleTutorialStep
{
    #region SerializeField

    [SerializeField]
    private CanvasGroup m_SelfPanel;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_PingPong;

    #endregion //SerializeField

    #region IBattleTutorialStep

    public BattleTutorialPanel.TutorialType tutorialType
    {
        get
        {
            return BattleTutorialPanel.TutorialType.TurnTurret;
        }
    }

    public bool isOpen
    {
        get
        {
            return m_SelfPanel.alpha == 1;
        }
    }

    public void Show()
    {
        if (BattleTutorialPanel.Instance.isFirstTutorial)
        {
            UGUISingleton<U_TankInput>.Instance.SetControlVisible(false, false);
        }

        m_SelfPanel.alpha = 1;
        m_PingPong.Play();

        StartCoroutine(CoWaitComplete());
    }

    public void Hide()
    {
        m_SelfPanel.alpha = 0;
        m_PingPong.Stop();
    }

    #endregion //IBattleTutorialStep

    #region Private Methods

    IEnumerator CoWaitComplete()
    {
        // The loop continues while either condition is false, so completion needs
        // MainGame.GameStarted and isTurnTurret both true on the same frame.
        while (!MainGame.GameStarted || !BattleTutorialPanel.Instance.isTurnTurret)
        {
            yield return null;
        }

        BattleTutorialPanel.Instance.CompleteStep(this.tutorialType);
    }

    #endregion //Private Methods
}
