/*
 * Pools emotion HUDs and carries emotion use between client and server. UseEmotion sends the
 * account, serial and emotion id to the server as a JSON list over RPC. S2C_UseEmotion decodes the
 * same three positions from the reply and passes them to PlayEmotion. HUDs are kept in one queue
 * per serial_emId key: Request takes a queued one or creates a new one under the centre panel, and
 * Retrieve puts a finished one back.
 */
using System.Collections;
using System.Collections.Generic;
using Ixvirex;
using UnityEngine;
using System.IO;

public class EmotionMgr : MonoSingleton<EmotionMgr>
{
    private TankUIMgr mTankUIMgr;
    private dfPanel mEmotionPanel;
    private Dictionary<string , Queue<EmotionHUD>> mEmotionDict = new Dictionary<string , Queue<EmotionHUD>>();
    private static readonly Vector3 STANDBY_POSITION = new Vector3( -10 , -10 , 0 );

    protected override void Awake()
    {
        base.Awake();
        mTankUIMgr = GetComponent<TankUIMgr>();
        // Must sit on the same object as TankUIMgr; its CenterF panel hosts every emotion HUD.
        mEmotionPanel = mTankUIMgr.CenterF;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public static void Emotion( string serial , string emId )
    {
        if( EmotionMgr.Instance == null )
            return;

        EmotionMgr.Instance.UseEmotion( serial , emId );
    }

    public void UseEmotion( string serial , string emId )
    {
        var protocal = new List<object>();
        protocal.Add( Client.Instance.SessionInfo.Account );
        protocal.Add( serial );
        protocal.Add( emId );
        GameFlowMgr.Instance.NetworkFooBehaviour.networkView.RPC( 
            "C2S_UseEmotion" , RPCMode.Server , protocal.ToJson() );
    }

    public void S2C_UseEmotion( byte[] raw )
    {
        // Missing entries fall back to empty strings, so a short payload still reaches
        // PlayEmotion.
        var protocal = new MemoryStream( raw ).ToList();
        string account = protocal.GetStringValue( 0 , string.Empty );
        string serial = protocal.GetStringValue( 1 , string.Empty );
        string emId = protocal.GetStringValue( 2 , string.Empty );
        this.PlayEmotion( account , serial , emId );
    }

    public void PlayEmotion( string account , string serial , string emId )
    {
    }

    private EmotionHUD Request( string serial , string emId )
    {
        string key = GetKey( serial , emId );
        if( mEmotionDict.ContainsKey( key ) )
        {
            var cache = mEmotionDict[ key ];
            if( cache.Count > 0 )
            {
                return cache.Dequeue();
            }
        }

        // Runs when no queue exists for the key or the queue is empty, so the pool grows only on
        // demand.
        return CreateNew( key , serial , emId );
    }

    private EmotionHUD CreateNew( string key , string serial , string emId )
    {
        var retCtrl = mEmotionPanel.AddPrefab( Resources.Load<GameObject>( "EmotionHUD" ) );
        var emHUD = retCtrl.GetComponent<EmotionHUD>();
        // The HUD stores the composed key, which InsRetrieve later uses to find its queue.
        emHUD.SetParam( key , serial , emId );
        return emHUD;
    }

    /// <summary>
    /// Static entry point so HUDs can return themselves; it does nothing once the singleton is
    /// gone.
    /// </summary>
    public static void Retrieve( EmotionHUD emHUD )
    {
        if( EmotionMgr.Instance == null )
            return;

        EmotionMgr.Instance.InsRetrieve( emHUD );
    }

    private void InsRetrieve( EmotionHUD emHUD )
    {
        string key = emHUD.Key;
        if( !mEmotionDict.ContainsKey( key ) )
        {
            mEmotionDict.Add( key , new Queue<EmotionHUD>() );
        }
        var cache = mEmotionDict[ key ];
        // Keeps the same HUD from being queued twice, which would hand it out to two requests at
        // once.
        if( !cache.Contains( emHUD ) )
        {
            cache.Enqueue( emHUD );
        }
        // Parks the idle HUD at a fixed spot outside the visible area.
        emHUD.SetPosition( STANDBY_POSITION );
    }

    public static string GetKey( string serial , string emId )
    {
        // Example: serial "A7" and emId "3" give "A7_3".
        return string.Format( "{0}_{1}" , serial , emId );
    }
}
