/*
 * Instantiates the temporary NGUI prefab from Resources only while no instance of this singleton
 * exists.
 */
using UnityEngine;

public class TemporaryNGUI : MonoSingleton<TemporaryNGUI> {

    const string TEMPNGUIPATH = "Prefab/TempNGUI";
    public UICamera NGUICamera;

    public static void CreateTempNGUIPanel()
    {
        if (TemporaryNGUI.Instance == null)
            Instantiate(Resources.Load(TEMPNGUIPATH));
    }
}
