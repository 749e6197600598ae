/*
 * A click plays the click sound, closes the last panel and advances an active tutorial step; the
 * base onClick listeners never run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Ixvirex.Tank.UI.V3;

public class ReturnButton : Button{
    public override void OnPointerClick(PointerEventData eventData)
    {
        SoundMgr.ClickSound();
        // 如果有開啟頁面，則關閉。
        UIPanelManager.CloseLast();

        if(TeachManager.Guideing)
            TeachManager.StepEndGoNext(1);
    }
}
