/*
 * Holds one team's id, name, score and bloody life, and converts to and from a dictionary keyed by
 * id, name and score. Life starts at Judge.Instance.BloodyMaxLife, and AddBloodyLife keeps it
 * between 0 and that maximum. Score has no bounds.
 */
using UnityEngine;
using System.Collections.Generic; // List, Dictionary
using Ixvirex;

public class TeamReport
{
    int mId;
    int mScore;
    string mName;
    int mBloodyLife;

    public TeamReport(int id)
    {
        this.mId = id;
        this.mScore = 0;
        this.mName = mId.ToString();
        this.mBloodyLife = Judge.Instance.BloodyMaxLife;
    }

    public TeamReport(object report)
        : this(int.MinValue)
    {
        Dictionary<string, object> singleTeamReport = report as Dictionary<string, object>;

        if (singleTeamReport != null)
        {
            mId = Utility.GetIntValue<string, object>(singleTeamReport, "id", int.MinValue);
            mName = Utility.GetStringValue<string, object>(singleTeamReport, "name", string.Empty);
            mScore = Utility.GetIntValue<string, object>(singleTeamReport, "score", 0);
        }
    }

    public int Team
    {
        get
        {
            return this.mId;
        }
    }
    public int Score
    {
        get
        {
            return this.mScore;
        }
    }
    public string Name
    {
        get
        {
            return this.mName;
        }
    }
    public int BloodlyLife
    {
        get
        {
            return this.mBloodyLife;
        }
    }

    /// <summary>
    /// The keys the dictionary constructor reads (id, name, score), so a report sent this way is
    /// read back the same.
    /// </summary>
    public Dictionary<string, object> Serialize()
    {
        // Life is not written, so a report rebuilt from this dictionary starts again at full life.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("id", mId);
        dict.Add("name", mName);
        dict.Add("score", mScore);
        return dict;
    }

    public void AddScore(int score)
    {
        this.mScore += score;
    }

    public int AddBloodyLife(int life)
    {
        // Example: with a maximum of 100, life 80 plus 30 is clamped to 100, and 80 minus 90 is
        // clamped to 0. The clamped value is returned.
        this.mBloodyLife += life;
        
        if (this.mBloodyLife < 0)
        {
            this.mBloodyLife = 0;
        }

        if (this.mBloodyLife > Judge.Instance.BloodyMaxLife)
        {
            this.mBloodyLife = Judge.Instance.BloodyMaxLife;
        }

        return this.mBloodyLife;
    }
}
