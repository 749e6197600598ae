/*
 * Central facade for the battle screen UI: it holds the panels as serialized references and
 * forwards calls to them, so battle code talks to one singleton. Awake caches the canvas
 * RectTransform and the camera used for world-to-canvas mapping, and wires the skip button to
 * SkipEvent. ShowDamage is the one method that computes anything: it turns a world position into a
 * canvas position for a pooled damage card. Per-team loops run over the length of m_TeamControlUI,
 * so that array's size sets how many teams the team info panel is asked about.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 戰鬥 UI 介面的管理器
/// </summary>
[AddComponentMenu("Tactics/Perform/TacticBattleUIManager")]
public class TacticBattleUIManager : MonoSingleton<TacticBattleUIManager>
{
    #region Serialize Fileds

    /// <summary>
    /// UI root 為介面物件的管理及可見性等功能
    /// </summary>
    [SerializeField]
    private GameObject m_Root;

    /// <summary>
    /// Canvas root
    /// </summary>
    [SerializeField]
    private Canvas m_CanvasRoot;

    [SerializeField]
    private TeamControlUI[] m_TeamControlUI;

    [SerializeField]
    private TacticDriverIntroHUDManager m_DriverIntroHUDManager;

    [SerializeField]
    private TacticTankHUDManager m_TankHUDManager;

    [SerializeField]
    private TacticDamageHUDManager m_DamageHUDManager;

    [SerializeField]
    private TacticTeamInfoUI m_TeamInfoUI;

    [SerializeField]
    private TacticBattleResultUI m_BattleResultUI;

    [SerializeField]
    private TacticPowerTextManager m_PowerTextManager;

    [SerializeField]
    private Button m_ButtonSkip;

    [SerializeField]
    private NoiseFactory m_NoiseFactory;

    #endregion Serialize Fileds

    /// <summary>
    /// 主要攝影機，UI 介面用的
    /// </summary>
    private Camera mMainCam;

    /// <summary>
    /// 畫面寬高
    /// </summary>
    private RectTransform mCanvasRTs;

    /// <summary>
    /// 戰車面板狀態的管理及取得
    /// </summary>
    public TacticTankHUDManager TankHUDManager { get { return m_TankHUDManager; } }

    /// <summary>
    /// 盤面資訊
    /// </summary>
    public TacticPowerTextManager PowerTextManager { get { return m_PowerTextManager; } }

    /// <summary>
    /// 跳過事件
    /// </summary>
    public event Action SkipEvent;

    protected override void Awake()
    {
        base.Awake();

        // Cached so that ShowDamage can read the canvas size on every call without a cast.
        mCanvasRTs = m_CanvasRoot.transform as RectTransform;

        // 擷取主要攝影機
        if (TacticPerformManager.Instance != null)
        {
            // The perform manager's camera is used when that singleton exists; otherwise the
            // camera tagged MainCamera is used.
            mMainCam = TacticPerformManager.Instance.MainCam;
        }
        else
        {
            mMainCam = Camera.main;
        }

        // A click on the skip button goes through OnSkip, which raises SkipEvent only when it has
        // subscribers.
        EventTriggerListener.Get(m_ButtonSkip.gameObject).onClick = OnSkip;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clearing the subscribers here keeps the event from holding references to listeners after
        // this object is destroyed.
        SkipEvent = null;
    }

    /// <summary>
    /// 畫面開啟
    /// </summary>
    public void Open()
    {
        m_CanvasRoot.enabled = true;
    }

    /// <summary>
    /// 關閉畫面
    /// </summary>
    public void Close()
    {
        m_CanvasRoot.enabled = false;
    }

    /// <summary>
    /// 設定跳過按鈕是否顯示
    /// </summary>
    /// <param name="show"></param>
    public void SetSkipBtnDisplay(bool show)
    {
        // This shows or hides the whole button object, so a hidden button receives no clicks.
        m_ButtonSkip.gameObject.SetActive(show);
    }

    /// <summary>
    /// 按下跳過按鈕
    /// </summary>
    public void OnSkip(GameObject go, PointerEventData eventData)
    {
        if (SkipEvent != null)
        {
            SkipEvent();
        }
    }

    /// <summary>
    /// 取得噪點貼圖
    /// </summary>
    /// <returns></returns>
    public Sprite GetNoiseRefSprite()
    {
        return m_NoiseFactory.GetNoiseRefSprite();
    }

    /// <summary>
    /// 取得隊伍介面
    /// </summary>
    /// <param name="team">隊伍編號</param>
    /// <returns></returns>
    public TeamControlUI GetTeamControlUI(int team)
    {
        // The team number is used directly as an array index, so it must lie between 0 and the
        // array length minus one.
        return m_TeamControlUI[team];
    }

    /// <summary>
    /// 駕駛資訊入場或退場
    /// </summary>
    /// <param name="team"></param>
    /// <param name="tweenIn">true:入場；false:退場</param>
    public void PlayTankDriverHUD(int team, bool tweenIn)
    {
        m_DriverIntroHUDManager.PlayTankDriverHUD(team, tweenIn);
    }

    /// <summary>
    /// 2D UI 入場；訓令資訊和地型分析除外
    /// </summary>
    public void PlayIntroTween(int team, bool tweenIn)
    {
        GetTeamControlUI(team).PlayIntroTween(tweenIn);
    }

    /// <summary>
    /// 移除地形效果的資訊
    /// </summary>
    public void RemoveTerrainEffect(int team)
    {
        GetTeamControlUI(team).RemoveTerrainEffect();
    }

    /// <summary>
    /// 訓令資訊入場
    /// </summary>
    public void PlayTeamInfoTweenIn(bool tweenIn)
    {
        m_TeamInfoUI.TweenIn(tweenIn);
    }

    /// <summary>
    /// 訓令資訊退場
    /// </summary>
    public void PlayTeamInfoTweenOut()
    {
        // 訓令資訊的退場事件；和進場事件分開
        m_TeamInfoUI.TweenOut();
    }

    /// <summary>
    /// 播訓令選擇的特效
    /// </summary>
    public void PlayBathArrangeEffect()
    {
        // Team numbers from 0 up to the number of team control panels are passed to the team info
        // panel.
        for (int team = 0; team < m_TeamControlUI.Length; team++)
        {
            m_TeamInfoUI.PlayArrangeEffect(team);
        }
    }

    /// <summary>
    /// 收回選取訓令的特效
    /// </summary>
    public void RemoveBathArrangeEffect()
    {
        for (int team = 0; team < m_TeamControlUI.Length; team++)
        {
            m_TeamInfoUI.RemoveArrangeEffect(team);
        }
    }

    /// <summary>
    /// 移除正在使用的傷害數字
    /// </summary>
    public void RemoveUseDamageHUD()
    {
        // Returns every damage card currently on screen to the pool at once.
        m_DamageHUDManager.RemoveUseHUD();
    }

    /// <summary>
    /// 介紹雙方駕駛人資訊進場
    /// </summary>
    public void PlayBothDriverAdditionTweenIn()
    {
        for (int team = 0; team < m_TeamControlUI.Length; team++)
        {
            m_TeamInfoUI.PlayDriverAdditionTweenIn(team);
        }
    }

    /// <summary>
    /// 建立所有戰車的 HUD
    /// </summary>
    public void CreateAllTankHUD()
    {
        m_TankHUDManager.CreateAllTankHUD();
    }

    /// <summary>
    /// 戰車血量面板顯示
    /// </summary>
    public void TankBloodUpdate(int team, int seat)
    {
        m_TankHUDManager.TankBloodUpdate(team, seat);
    }

    /// <summary>
    /// 移除 HUD
    /// </summary>
    /// <param name="team"></param>
    /// <param name="seat"></param>
    public void RemoveTankHUD(int team, int seat)
    {
        m_TankHUDManager.RemoveTankHUD(team, seat);
    }

    /// <summary>
    /// 移除所有 HUD
    /// </summary>
    public void RemoveAllTankHUD()
    {
        m_TankHUDManager.RemoveAllTankHUD();
    }

    /// <summary>
    /// 顯示傷害傷害噴濺卡片
    /// </summary>
    public void ShowDamage(Vector3 wPos, int damage)
    {
        // Takes a card from the pool, maps the world position into canvas units, then scatters it
        // by up to 30 units in a random direction so that repeated hits on one spot don't stack
        // exactly.
        Vector2 canvasSize = mCanvasRTs.sizeDelta;
        TacticDamageHUD damageHUD = m_DamageHUDManager.Obtain();
        Vector2 pos = GetScreenPosition(wPos, canvasSize, mMainCam);

        // 偏移 30 像素
        damageHUD.SetScreenPos(pos + UnityEngine.Random.insideUnitCircle * 30);
        damageHUD.PlayTween(damage);
    }

    /// <summary>
    /// 取得螢幕的座標
    /// </summary>
    /// <param name="wPos">世界坐標</param>
    /// <param name="canvasSize">畫面 Canvas 迅寸</param>
    /// <param name="cam">主攝影機</param>
    /// <returns></returns>
    private static Vector2 GetScreenPosition(Vector3 wPos, Vector2 canvasSize, Camera cam)
    {
        // Screen pixels are turned into fractions of the screen, scaled to canvas units, and
        // shifted so the result is measured from the canvas center. Example: on a 1280x720 screen
        // with a 1920x1080 canvas, pixel (960, 180) gives fractions 0.75 and 0.25, so x =
        // 0.75*1920 - 960 = 480 and y = 0.25*1080 - 540 = -270.
        var playerX = canvasSize.x;
        var playerY = canvasSize.y;
        // Only the x and y of the camera result are kept; the conversion to Vector2 drops the
        // depth.
        Vector2 screenPosition = cam.WorldToScreenPoint(wPos);
        var playerPosX = screenPosition.x / Screen.width;
        var playerPosY = screenPosition.y / Screen.height;

        var anchoredPosX = playerPosX * playerX - (playerX * 0.5f);
        var anchoredPosY = playerPosY * playerY - (playerY * 0.5f);

        return new Vector2(anchoredPosX, anchoredPosY);
    }

    /// <summary>
    /// 指定隊伍加入第幾個位置產生動作
    /// </summary>
    /// <param name="team"></param>
    /// <param name="seat">座位編號 Seat1~5</param>
    public void PlayDamageShake(int team, int seat)
    {
        m_TeamInfoUI.PlayDamageShake(team, seat);
    }

    /// <summary>
    /// 設定指定隊伍第幾個位置駕駛人物資訊噪點
    /// </summary>
    public void SetDriverNoise(int team, int seat)
    {
        m_TeamInfoUI.SetDriverNoise(team, seat);
    }

    /// <summary>
    /// 播放結算動畫
    /// </summary>
    public void PlayResultTweenIn(int resultType)
    {
        m_BattleResultUI.PlayAnimation(resultType);
    }

    /// <summary>
    /// 設兩隊駕駛最終火力
    /// </summary>
    public void SetBothDriverFinalPower()
    {
        // Uses the same team range as the other per-team loops, with one call per team control
        // panel.
        for (int team = 0; team < m_TeamControlUI.Length; team++)
        {
            m_TeamInfoUI.SetFinalPower(team);
        }
    }
}
