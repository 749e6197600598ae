/*
 * Names the scenes by constant, loads one by name through Unity's scene loading, and reports being
 * in game when a U_TankUIManager singleton instance exists.
 */
using UnityEngine;

public static class SceneMgr
{
    public const string SCENE_LOAD = "NewLoad";
    public const string SCENE_MENU = "Menu";
    public const string SCENE_LOGIN = "NewLogin";
    public const string SCENE_LOBBY = "NewLobby";
    public const string SCENE_TRANSITION = "Transition";
    public const string SCENE_TACTICS = "Tactics";
    public static void LoadLevel(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }

    public static bool InGame
    {
        get
        {
            return UGUISingleton<U_TankUIManager>.Instance != null;
        }
    }
}
