using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Team scores of the battle: the server's score reports set them; camps add to their owner's
/// score and a destroyed base gives the destroying team the win score.
/// </summary>
public class ScoreMgr : MonoSingleton<ScoreMgr>
{
    public const int CAMP_SCORE = 1;
    public const int BASE_SCORE = 100;

    private Dictionary<int, int> mScores = new Dictionary<int, int>();

    /// <summary>
    /// Makes the battle's score keeper (once per level load).
    /// </summary>
    public static void Initial()
    {
        if (Instance == null)
        {
            new GameObject("_ScoreMgr").AddComponent<ScoreMgr>();
        }
        Instance.mScores.Clear();
    }

    public int GetScore(int team)
    {
        int score;
        mScores.TryGetValue(team, out score);
        return score;
    }

    public void SetScore(int team, int score)
    {
        mScores[team] = score;
    }

    public void CampAddScore(ICamp camp)
    {
        if (camp.TeamID >= 0)
        {
            SetScore(camp.TeamID, GetScore(camp.TeamID) + CAMP_SCORE);
        }
    }

    public void BaseDestory(Tank tank)
    {
        if (tank != null)
        {
            SetScore(tank.TeamID, GetScore(tank.TeamID) + BASE_SCORE);
        }
    }
}
