/*
 * Draws a draggable IMGUI debug window with two buttons. One destroys the Socket object and loads
 * the Menu scene, and the other deletes all PlayerPrefs.
 */
using UnityEngine;
using Ixvirex.Tank.UI.V3;

public class DebugControl : MonoBehaviour 
{
    private const float BTN_HEIGHT = 50;
    private Rect windowRect;
    public string Link = string.Empty ;

    void Awake()
	{
		// The window sits on the left half of the screen when no Login singleton exists, and on
		// the right half otherwise. For example, on an 800-pixel-wide screen it starts at x 0 or x
		// 400 and is 400 wide.
		if(MonoSingleton<Ixvirex.Tank.UI.V3.Login>.Instance == null)
        {
            windowRect = new Rect(0, 0, Screen.width / 2, 30);
		}
		else
		{
			windowRect = new Rect(Screen.width / 2, 0,Screen.width / 2, 30);
		}
	}

    void OnGUI()
    {
        // The returned rect is stored back, so a drag made through GUI.DragWindow carries over to
        // the next frame.
        windowRect = GUILayout.Window(0, windowRect, DoMyWindow, "測試視窗");
    }

    void DoMyWindow(int windowID)
    {
        GUILayout.BeginHorizontal();
        {
            // This changes the shared skin's button style, so other IMGUI buttons drawn afterwards
            // get the same fixed height.
            GUI.skin.button.fixedHeight = BTN_HEIGHT;
            if (GUILayout.Button("Old lobby", GUILayout.Width(100)))
            {
                GameObject socket = GameObject.Find("Socket");
                if (socket != null)
                {
                    Destroy(socket);
                }
                NGUIDebug.Log("目前讀取Assetbundle資料夾路徑 : " + AssetLoader.AssetLocal);
                SceneMgr.LoadLevel("Menu");
            }
            GUILayout.Space(20);
            if (GUILayout.Button("清除記錄資料", GUILayout.Width(100)))
            {
                PlayerPrefs.DeleteAll();
            }
        }
        GUILayout.EndHorizontal();
        GUI.DragWindow();
    }
}
