/*
 * Shows a beginner instruction panel for the local player's tank once the game has started. The
 * panel is hidden after five seconds, or earlier when the buff is disabled.
 */
using UnityEngine;
using System.Collections;

public class NewbieBuff : Buff
{
    const string PREFAB_PATH = "Prefab/UI/dfBeginnerInstruction";

    GameObject mGO;

    public override void ActiveBuff()
    {
        base.ActiveBuff();
        StartCoroutine(ActiveNewbieBuff());
    }

    IEnumerator ActiveNewbieBuff()
    {
        if (TankBehaviour == MainGame.RefTank)
        {
            while (!MainGame.GameStarted)
                yield return 0;

            // ShowEnemyIndicator serves as a once-only guard: it is set before the panel is added,
            // so later activations skip adding it again.
            if (!MainGame.ShowEnemyIndicator)
            {
                MainGame.ShowEnemyIndicator = true;
                dfGUIManager uiManager;
                if (dfGuiTools.TryGetGuiManager(out uiManager))
                {
                    var instruction = uiManager.AddPrefab((Resources.Load(PREFAB_PATH) as GameObject));
                    mGO = instruction.gameObject;
                }

                yield return new WaitForSeconds(5.0f);
                // mGO stays null when no GUI manager was found, and then there is nothing to hide.
                if (mGO != null)
                    mGO.SetActive(false);
            }
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        StopAllCoroutines();
        if (TankBehaviour == MainGame.RefTank && mGO != null)
            mGO.SetActive(false);
        
    }
}
