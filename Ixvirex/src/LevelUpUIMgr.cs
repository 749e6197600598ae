using UnityEngine;

/// <summary>
/// Opens the level-up reward screen after a battle.
/// </summary>
public class LevelUpUIMgr : MonoBehaviour
{
    private const string PREFAB_PATH = "Prefab/UI/LevelUpUI";

    public static UserGameStat.LevelUpData Data { get; private set; }

    public static void Open(UserGameStat.LevelUpData data)
    {
        Data = data;
        GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH);
        if (prefab != null)
        {
            Object.Instantiate(prefab);
        }
    }
}
