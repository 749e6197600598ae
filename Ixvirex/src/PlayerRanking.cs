/*
 * Parses ranking entries from server dictionaries. PlayerRankingData holds one player's identity,
 * flag, score and ability, and MyRankingData pairs the local player's rank with such an entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

public class PlayerRankingData
{
    private string          mAccount;
    private string          mNickname;
    private string          mLegionTag;
    private string          mFlag;
    private int             mScore;
    private int             mAbility;

    public PlayerRankingData( Dictionary<string, object> dict )
    {
        mAccount = Utility.GetStringValue( dict , "userid" , string.Empty ) ;
        mNickname = Utility.GetStringValue( dict , "nick" , string.Empty ) ;
        mLegionTag = Utility.GetStringValue( dict , "legion_tag" , string.Empty ) ;
        mFlag = Utility.GetStringValue( dict , "flag" , string.Empty ) ;
        mScore = Utility.GetIntValue( dict , "score" , 0 ) ;
        mAbility = Utility.GetIntValue( dict , "fighting_ability" , 0 ) ;
    }

    public string Account
    {
        get { return mAccount ; }
    }

    public string Nickname
    {
        get { return mNickname ; }
    }

    public string LegionTag
    {
        get { return mLegionTag ; }
    }

    public string Flag
    {
        get { return mFlag ; }
    }

    public string ShowingName
    {
        // Tag "ABC" with nick "Foo" gives "ABC Foo"; an empty tag gives just the nickname, with no
        // leading space.
        get { return string.Format( "{0}{1}{2}" , mLegionTag , string.IsNullOrEmpty( mLegionTag ) ? string.Empty : " " , mNickname ) ; }
    }

    public int Score
    {
        get { return mScore ; }
    }

    public int Ability
    {
        get { return mAbility ; }
    }
}


/// <summary>
/// int.MaxValue stands for no rank here; it compares greater than any real rank number.
/// </summary>
public class MyRankingData
{
    private int             mRank;
    private readonly PlayerRankingData
                            mData;

    public MyRankingData( Dictionary<string, object> dict )
    {
        // A null dictionary produces no data at all, so callers must check Data for null before
        // using it.
        if( dict == null )
        {
            mRank = int.MaxValue ;
            mData = null ;
        }
        else
        {
            // A dictionary without "rank" still builds Data but keeps the rank at int.MaxValue.
            mRank = Utility.GetIntValue( dict , "rank" , int.MaxValue ) ;
            mData = new PlayerRankingData( dict );
        }
    }

    public int Rank
    {
        get { return mRank ; }
    }

    public PlayerRankingData Data
    {
        get { return mData ; }
    }
}
