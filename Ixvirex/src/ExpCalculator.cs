/// <summary>
/// Computes experience and score from fixed tables. Tank types 1 to 4 index the per-type arrays
/// after subtracting 1, and star values 0 to 4 index StarWeight directly. Values outside those
/// ranges throw IndexOutOfRangeException; only GetCampScore checks its bounds.
/// </summary>
public static class ExpCalculator
{
    private const int NPCKilledPersonalScore = 10;

    private const int NPCKilledTeamScore = 5;

    private const int CampTickScore_ = 2;

    //[ 我 ] [ 敵 ]輕 中 重 火
    private static readonly float[][] TypeWeight = {
        new float[] { 1.0f, 1.1f, 1.2f, 1.0f },//我輕
        new float[] { 1.0f, 1.0f, 1.1f, 1.0f },//我中
        new float[] { 1.0f, 1.0f, 1.0f, 1.0f },//我重
        new float[] { 1.0f, 1.0f, 1.0f, 1.0f },//我火
    };

    /// <summary>
    /// Rows are the caller's star and columns are the other tank's star. Each step the target is
    /// above one's own star adds 0.1, and each step below takes 0.1 away.
    /// </summary>
    private readonly static float[][] StarWeight = {
        new float[] { 1.0f, 1.1f, 1.2f, 1.3f, 1.4f },
        new float[] { 0.9f, 1.0f, 1.1f, 1.2f, 1.3f },
        new float[] { 0.8f, 0.9f, 1.0f, 1.1f, 1.2f },
        new float[] { 0.7f, 0.8f, 0.9f, 1.0f, 1.1f },
        new float[] { 0.6f, 0.7f, 0.8f, 0.9f, 1.0f }
    };

    private static readonly float[] KillRatio = { 3.5f, 4.0f, 5.0f, 4.0f };

    private static readonly int[] ExpBase = { 14, 16, 20, 14 };

    private static readonly int[] PersonalScoreBase = { 14, 16, 20, 14 };

    private static readonly int[] TeamScoreBase = { 7, 8, 10, 7 };

    private static readonly int[] CampOnlyScore = { 0, 2, 6, 15 };

    public static int GetKillExp(TankType myType, TankType killType, int myStar, int killStar)
    {
        // The float product is truncated. A type-1 tank at star 0 killing a type-3 tank at star 2
        // gives 20 × 1.2 × 1.2 = 28.8, which is returned as 28.
        return (int)(
            ExpBase[(int)killType-1] * 
            TypeWeight[(int)myType-1][(int)killType-1]  * 
            StarWeight[myStar][killStar]);
    }

    public static int GetDamageExp(int damage, TankType myType, TankType damageType, int myStar, int damageStar)
    {
        // Uses the same weights as GetKillExp, with the damage dealt in place of ExpBase. For
        // example, 100 damage between two type-2 tanks, star 1 against star 3, gives 100 × 1.0 ×
        // 1.2 = 120.
        return (int)(
            damage * 
            TypeWeight[(int)myType-1][(int)damageType-1]  * 
            StarWeight[myStar][damageStar]);
    }

    public static int GetKillScore(TankType killType)
    {
        return PersonalScoreBase[(int)killType-1];
    }

    public static int GetKillTeamScore(TankType killType)
    {
        return TeamScoreBase[(int)killType-1];
    }

    public static int GetCampScore(int campCount)
    {
        // Counts below 0 or above 3 score 0. Within range, 2 camps score 6.
        if (campCount < 0 || campCount >= CampOnlyScore.Length) return 0;
        return CampOnlyScore[campCount];
    }

    public static int NPCKillScore
    {
        get { return NPCKilledPersonalScore; }
    }

    public static int NPCKillTeamScore
    {
        get { return NPCKilledTeamScore; }
    }

    public static int CampTickScore
    {
        get { return CampTickScore_; }
    }
}
