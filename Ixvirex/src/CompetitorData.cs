/*
 * Builds a read-only competitor record from one server dictionary. It reads identity and battle
 * power directly, plus two positional lists: "tank_driver" holds the tank id then the driver id,
 * and "reward" holds score, experience and coin. A missing list falls back to empty strings or
 * zeros.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

public class CompetitorData
{
    private string          mAccount;
    private string          mNickname;
    private string          mTankId;
    private string          mDriverId;
    private string          mLegionTag;
    private int             mRewardScore;
    private int             mRewardExp;
    private int             mRewardCoin;
    private int             mBattlePower;

    public CompetitorData( Dictionary<string, object> dict )
    {
        mAccount = Utility.GetStringValue( dict, "userid", string.Empty ) ;
        mNickname = Utility.GetStringValue( dict , "nick" , string.Empty ) ;
        mLegionTag = Utility.GetStringValue( dict , "legion_tag" , string.Empty ) ;
        mBattlePower = Utility.GetIntValue( dict , "battle_score" , 0 ) ;
        List<object> data ;

        // Index 0 is the tank id and index 1 the driver id; when the list is absent, both become
        // empty strings.
        if( (data = (List<object>)Utility.GetListValue( dict , "tank_driver" , null )) != null )
        {
            mTankId = Utility.GetStringValue( data , 0 , string.Empty ) ;
            mDriverId = Utility.GetStringValue( data , 1 , string.Empty ) ;
        }
        else
        {
            mTankId = string.Empty ;
            mDriverId = string.Empty ;
        }

        // Rewards are positional: 0 is score, 1 is experience and 2 is coin, each read as an int
        // with 0 as the default.
        if( (data = (List<object>)Utility.GetListValue( dict , "reward" , null )) != null )
        {
            mRewardScore = Utility.GetIntValue( data , 0 , 0 ) ;
            mRewardExp = Utility.GetIntValue( data , 1 , 0 ) ;
            mRewardCoin = Utility.GetIntValue( data , 2 , 0 ) ;
        }
        else
        {
            mRewardScore = 0 ;
            mRewardExp = 0 ;
            mRewardCoin = 0 ;
        }
    }

    public string Account
    {
        get { return mAccount ; }
    }

    public string Name
    {
        // Joins the legion tag and nickname with a space only when a tag exists: tag "ABC" and
        // nick "Foo" give "ABC Foo", while an empty tag gives "Foo".
        get { return string.Format( "{0}{1}{2}" , mLegionTag , string.IsNullOrEmpty( mLegionTag ) ? string.Empty : " " , mNickname ) ; }
    }

    public string TankId
    {
        get { return mTankId ; }
    }

    public string DriverId
    {
        get { return mDriverId ; }
    }

    public int RewardScore
    {
        get { return mRewardScore ; }
    }

    public int RewardExp
    {
        get { return mRewardExp ; }
    }

    public int RewardCoin
    {
        get { return mRewardCoin ; }
    }

    public int BattlePower
    {
        get { return mBattlePower ; }
    }
}
