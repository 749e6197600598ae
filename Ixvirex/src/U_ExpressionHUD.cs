/*
 * Floats an emotion above a tank. Play binds the tank, picks a screen offset, cancels any
 * expression still showing and starts CoPlay. CoPlay reuses a cached emotion object with the same
 * name, or loads and instantiates one through CreateNew. It then shows the team-colored children,
 * plays the sound and hides everything after mAnimTime seconds. Each LateUpdate re-projects the
 * HUD while the tank point is in front of the camera, and stops the display once the tank is gone
 * or dead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

public class U_ExpressionHUD : UGUIContainer
{
    #region Properties
    /// <summary>
    /// Screen offsets added after projection: the player's own tank shifts 100 to the right, other
    /// tanks shift 150 up.
    /// </summary>
    static readonly Vector2 GUI_OFFSET_SELF = new Vector2(100, 0);
    static readonly Vector2 GUI_OFFSET_OTHER = new Vector2(0, 150);

    public string ExpressionId { get; private set; }

    Vector3 mWorldOffset = new Vector3(0, 3, 0);
    Tank mTank;
    bool mIsMyTank;
    bool mIsMyTeam;
    Vector2 mGUIOffset = GUI_OFFSET_OTHER;
    float mAnimTime=2;

    /// <summary>
    /// Every object created so far, each named by its expression id so CoPlay can find and reuse
    /// it.
    /// </summary>
    List<GameObject> mExpressionObjects = new List<GameObject>();
    GameObject mActiveObject;
    SoundUnit.Setting mSoundSetting;

    public Tank RefTank { get { return mTank; } }
    /// <summary>
    /// Returns zero when no tank is bound; Follow stops before using it in that case.
    /// </summary>
    Vector3 EmPoint
    {
        get 
        {
            if (mTank == null)
            {
                return Vector3.zero;
            }
            else
            {
                return mTank.Trans.position + mWorldOffset; 
            } 
        }
    }
    #endregion

    #region UnityFunction
    void LateUpdate()
    {
        Follow();
    }

    #endregion

    #region "Other Function "
    void Follow()
    {
        if(mTank == null || mTank.IsDeath)
        {
            Stop();
            return;
        }

        // Behind the camera the HUD keeps its last position instead of being projected.
        bool forwardFlag = IsForward();
        if (forwardFlag)
        {
            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        uGUITools.SetWorldToScreenPos(EmPoint, RectTrans,RectParnet);
        RectTrans.anchoredPosition += mGUIOffset;
    }

    bool IsForward()
    {
        Transform camTrans = TankCamera.Instance.MainCamTs;
        Vector3 dir = (EmPoint - camTrans.position).normalized;
        // A positive dot product between the camera's forward and the direction to the point means
        // the point is in front of the camera plane.
        float dotFlag = Vector3.Dot(camTrans.forward, dir);
        return dotFlag > 0;
    }

    public void Play(Tank tank,string expId)
    {
        SetActive(true);
        ExpressionId = expId;
        mSoundSetting = new SoundUnit.Setting() { ID = expId, IsRetrieve = true };
        mTank = tank;
        mIsMyTank = MainGame.IsOwnTank(mTank);
        mIsMyTeam = MainGame.TeamID == mTank.TeamID;
        mGUIOffset = mIsMyTank ? GUI_OFFSET_SELF : GUI_OFFSET_OTHER;
        // Hides the previous expression and stops its coroutines. This prevents the earlier
        // CoPlay's timed Stop from hiding the new one, and also cancels any CreateNew still
        // loading.
        if (mActiveObject != null)
        {
            //隱藏掉表情動畫
            SetExpressionActive(false);
            //取消掉最後在表情動畫之後的coroutine
            StopAllCoroutines();
        }
        // Positions the HUD this frame, before LateUpdate runs.
        Follow();
        StartCoroutine(CoPlay(expId));
    }

    IEnumerator CoPlay(string expId)
    {
        // 進行查詢
        mActiveObject = mExpressionObjects.Find((GameObject obj) => { return obj.name == expId; });

        // null的情況下就創建一個新的
        if (mActiveObject == null)
        {
            // CreateNew assigns mActiveObject once the bundle has loaded.
            yield return StartCoroutine(CreateNew());
        }
        
        // 再次判斷是否存在
        if (mActiveObject != null)
        {
            SetExpressionActive(true);
        }
        else 
        {
            Debug.LogError("ExpressionObject is Null");
        }
        // Sound plays even if the object could not be created. PlaySfx3D does nothing once the
        // tank is cleared.
        PlaySfx3D();

        //播放完畢後關閉
        yield return new WaitForSeconds(mAnimTime);
        Stop();
    }

    /// <summary>
    /// EMT01 toggles its whole object. Other expressions keep the root active and toggle its
    /// children. When showing, children named with _B show for the player's team, children named
    /// with _R show for the enemy, and other children always show. Hiding turns every child off.
    /// </summary>
    void SetExpressionActive(bool b)
    {
        //EMT01 不需要藍色或紅色的部分
        bool emt01 = mActiveObject.name.Contains("EMT01");
        if (!emt01)
        {
            for (int i = 0; i < mActiveObject.transform.childCount; i++)
            {
                Transform child = mActiveObject.transform.GetChild(i);

                //不管開或關先讓child打開
                child.gameObject.SetActive(true);
                //當要打開的時候,因為剛剛打開,所以保證帶有_B就是藍色,_R就是紅色
                if (b)
                {
                    if (child.name.Contains("_B"))
                    {
                        child.gameObject.SetActive(mIsMyTeam);
                    }
                    else if (child.name.Contains("_R"))
                    {
                        child.gameObject.SetActive(!mIsMyTeam);
                    }
                }
                else
                {
                    //當b關的時候類似EMT01的表情,否則會有關不掉或者一直顯示的問題
                    child.gameObject.SetActive(b);

                }

            }
        }
        else
        {
            mActiveObject.SetActive(b);
        }
        
    }

    IEnumerator CreateNew()
    {
        // 讀下所需assetBundle 資源
        AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Emotion, ExpressionId);
        yield return StartCoroutine(unit.WaitForLoading());
        // The asset is read straight after this call.
        AssetBundleRequest async = unit.Target.LoadAsync(ExpressionId, typeof(GameObject));
        
        // 創建表情
        mActiveObject = uGUITools.AddPrefab(RectTrans, async.asset as GameObject);

        // 置中
        RectTransform rtrans = mActiveObject.GetComponent<RectTransform>();
        if (rtrans != null)
        {
            // Centers anchors and pivot so the emotion sits on the HUD's center.
            Vector2 ratio = new Vector2(0.5f, 0.5f);
            rtrans.anchorMax = ratio;
            rtrans.anchorMin = ratio;
            rtrans.pivot = ratio;
        }

        // 紀錄
        mActiveObject.name = ExpressionId;
        mExpressionObjects.Add(mActiveObject);

        yield return async;
    }

    void Stop()
    {
        // Hides the expression and the HUD, then drops the tank so Follow and PlaySfx3D see none.
        SetExpressionActive(false);
        SetActive(false);
        RmoveTarget();
    }

    public void SetPosition(Vector3 pos)
    {
        uGUITools.SetWorldToScreenPos(pos, RectTrans,RectParnet);
    }

    void RmoveTarget()
    {
        mTank = null;
    }

    void PlaySfx3D()
    {
        if(mTank == null)
        {
            return;
        }
        
        // The sound unit is attached to the tank so the 3D sound follows it. EMT02 plays the main
        // menu click sound instead of its own sound id.
        SoundUnit unit = SoundMgr.Request();
        unit.AddChild(mTank.gameObject);
        
        if(ExpressionId.Contains("EMT02"))
        {
            SoundMgr.ClickMainMenuSound();
        }
        else
        {
            unit.Play(mSoundSetting);
        }
        
    }
    #endregion

}
