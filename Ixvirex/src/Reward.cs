using UnityEngine;
using System.Diagnostics;

/// <summary>
/// Offer wall and ad entry points. Calls to these are removed at compile time unless SUPPORT_REWARD
/// is defined where they are called.
/// </summary>
public class Reward : MonoBehaviour {

    /// <summary>
    /// Ofer Wall
    /// </summary>
    /// <param name="username"></param>
    [Conditional("SUPPORT_REWARD")]
    public static void SetupOfferWall(string username)
    {
    }

    /// <summary>
    /// Show OfferWall
    /// </summary>
    /// <param name="cid"></param>
    [Conditional("SUPPORT_REWARD")]
    public static void ShowTapjoyOfferWall(string cid)
    {
    }

    /// <summary>
    /// sponsorpay ofer wall
    /// </summary>
    /// <param name="cid"></param>
    [Conditional("SUPPORT_REWARD")]
    public static void ShowSponsorPayOfferWall(string cid)
    {
    }

    [Conditional("SUPPORT_REWARD")]
    public static void ShowVungleIncentivizedAd()
    {
    }
}
