/*
 * Holds per-player connection data: account, network view id, client version and a ready flag.
 */
using UnityEngine;

public class PlayerNetworkState
{
    #region Variables
    private string mAccount;
    private NetworkViewID mViewID;
    private bool mReady;
    private string mClientVersion;
    #endregion

    #region Constructors
    public PlayerNetworkState(string account, NetworkViewID viewID, string version)
    {
        mAccount = account;
        mClientVersion = version;
        mViewID = viewID;
        // Every player starts not ready. MarkReady is the only way to set the flag, and nothing
        // clears it.
        mReady = false;
    }
    #endregion

    #region Properties
    public string Account
    {
        get { return mAccount; }
    }

    public bool Ready
    {
        get { return mReady; }
    }
	
	public string ClientVersion
	{
		get { return mClientVersion; }
	}
	public NetworkViewID ViewID
	{
		get	{ return mViewID; }
		// Only code in the same assembly can replace the view id.
		internal set { mViewID = value; }
	}
    #endregion

    #region Methods
    public void MarkReady()
    {
        mReady = true;
    }
    #endregion
}
