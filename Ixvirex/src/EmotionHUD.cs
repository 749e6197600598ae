/*
 * Shows one emotion animation above a tank, plays its sound, then returns itself to EmotionMgr's
 * pool. EmotionMgr creates it and calls SetParam. Play then attaches a tank, positions the panel
 * once, activates the object and starts CoPlay. CoPlay loads the sprite prefab on first use, plays
 * it with a 3D sound and stops after mAnimTime seconds. While active, LateUpdate projects the
 * tank's world point into GUI space each frame and hides the panel when that point is behind the
 * camera or off screen.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class EmotionHUD : MonoBehaviour
{
    private dfGUIManager mGUIManager;
    private Tank mTank;
    private bool mIsMyTank;
    private dfSpriteAnimation mSpriteAni;
    private SoundUnit.Setting mSoundSetting;

    private readonly Vector3 mWorldOffset = new Vector3( 0, 3, 0 );
    /// <summary>
    /// The own tank's emotion is shifted by this GUI offset; other tanks use none.
    /// </summary>
    private readonly static Vector2 GUI_OFFSET_SELF = new Vector2( 100, 0 );
    private readonly static Vector2 GUI_OFFSET_OTHER = new Vector2( 0, 0 );

    private Vector2 mGuiOffset = GUI_OFFSET_OTHER;

    [SerializeField]
    private dfPanel m_SelfPanel;

    #region Init Param

    /// <summary>
    /// Pool key built by EmotionMgr.GetKey; it also names the sound, whose id becomes "em_"
    /// followed by the key.
    /// </summary>
    public string Key { get; private set; }
    public string Serial { get; private set; }
    public string ID { get; private set; }

    #endregion

    private Vector3 EmPoint
    {
        get
        {
            if( mTank == null )
            {
                return Vector3.zero;
            }
            return mTank.Trans.position + mWorldOffset;
        }
    }

    private float mAnimTime = 2.0f;

    /// <summary>
    /// The object stays inactive until Play, so LateUpdate does nothing for idle pooled HUDs.
    /// </summary>
    private void Awake()
    {
        mGUIManager = m_SelfPanel.GetManager();
        SetActive( false );
    }

    public void SetParam( string key , string serial , string id )
    {
        Key = key;
        Serial = serial;
        ID = id;
        mSoundSetting = new SoundUnit.Setting()
        {
            ID = string.Format( "em_{0}" , Key ),
            IsRetrieve = true
        };
    }

    private void LateUpdate()
    {
        Follow();
    }

    private void Follow()
    {
        // A lost or dead tank ends the emotion early. Deactivating the object in Stop also halts
        // the running CoPlay.
        if( mTank == null || mTank.IsDeath )
        {
            Stop();
            return;
        }

        bool isForward = IsForward();
        // Visibility is judged from the panel's current position, which was set by the previous
        // call, before this frame's UpdatePosition.
        m_SelfPanel.IsVisible = IsInside() && isForward;
        if( isForward )
        {
            UpdatePosition();
        }
    }

    private void UpdatePosition()
    {
        SetPosition( mGUIManager.WorldPointToGUI( EmPoint ) + mGuiOffset );
    }

    private bool IsInside()
    {
        Vector2 emPos = m_SelfPanel.RelativePosition;
        Vector2 guiSize = mGUIManager.GetScreenSize();
        bool outter = emPos.x < 0
            || emPos.x > guiSize.x
            || emPos.y < 0
            || emPos.y > guiSize.y;

        return !outter;
    }

    private bool IsForward()
    {
        Transform camTs = TankCamera.Instance.MainCamTs;
        // A positive dot product between the camera's forward vector and the direction to the
        // point means the point lies in front. Example: with forward (0,0,1) and the point
        // straight behind, the direction is (0,0,-1) and the dot is -1, so the HUD hides and keeps
        // its last position.
        Vector3 towTankValue = ( EmPoint - camTs.position ).normalized;
        float dot = Vector3.Dot( camTs.forward , towTankValue );
        return dot > 0;
    }

    public void Play( Tank tank )
    {
        mTank = tank;
        mIsMyTank = MainGame.IsOwnTank( mTank );
        mGuiOffset = mIsMyTank ? GUI_OFFSET_SELF : GUI_OFFSET_OTHER;
        // Follow runs before activation so the panel is placed before its first visible frame.
        Follow();
        SetActive( true );
        StartCoroutine( CoPlay() );
    }

    private IEnumerator CoPlay()
    {
        // The sprite prefab is loaded only once per HUD; pooled reuse skips straight to Reset and
        // Play.
        if(mSpriteAni == null)
            yield return StartCoroutine( CreateNew() );

        mSpriteAni.Reset();
        mSpriteAni.Play();
        PlaySfx3D();
        yield return new WaitForSeconds( mAnimTime );
        Stop();
    }

    private IEnumerator CreateNew()
    {
        // Loads the emotion asset group named from Serial and waits for it. It then loads the
        // prefab named from ID inside that group and anchors it centred and proportional in the
        // panel.
        var unit = AssetLoader.Instance.Load( AssetLoader.AssetFolder.Emotion , string.Format( "MS_{0}" , Serial ) );
        yield return StartCoroutine( unit.WaitForLoading() );
        string emName = string.Format( "EM_{0}" , ID );
        var request = unit.Target.LoadAsync( emName , typeof( GameObject ) );
        yield return request;
        var control = m_SelfPanel.AddPrefab( request.asset as GameObject );
        control.Anchor = dfAnchorStyle.CenterHorizontal | dfAnchorStyle.CenterVertical | dfAnchorStyle.Proportional;
        mSpriteAni = control.GetComponent<dfSpriteAnimation>();
    }

    private void Stop()
    {
        SetActive( false );
        RmoveTarget();
        // Returns this HUD to the queue for its Key, where it is parked at a standby position.
        EmotionMgr.Retrieve( this );
    }

    public void SetPosition( Vector2 pos )
    {
        m_SelfPanel.SetRelativePosition( pos );
    }

    private void RmoveTarget()
    {
        mTank = null;
    }

    private void SetActive( bool enable )
    {
        gameObject.SetActive( enable );
    }

    private void PlaySfx3D()
    {
        if( mTank == null )
        {
            return;
        }
        var unit = SoundMgr.Request();
        unit.AddChild( mTank.gameObject );
        unit.Play( mSoundSetting );
    }
}
