/*
 * Shows the level-up popup. Reward data is staged in a static field by PrepareData, from a server
 * list or from a level and reward list, and OpenUI then opens the popup from it. OpenUI loads the
 * prefab from Resources when no instance exists and opens the panel. Opening locks UIPanelManager,
 * hides the lobby or battle UI, and starts a 5 second wait overlay while the rank icon loads.
 * Either the load callback or the timeout calls StartLevelUp, which fills up to three reward
 * slots, starts the animation and enables Skip. Skip unlocks panels, restores the UI, clears the
 * data and destroys the popup.
 */
using System;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Tank.UI;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

public class NewLevelUpUI : MonoBehaviour
{
	public class LevelUpData
	{
		public List<RewardData> RewardList = new List<RewardData>();
        public int Level = 1;
        public bool IsShowMagnetFullMsg = true;

		public struct RewardData
		{
			public RewardItemType Type;
			public int RewardNum;
			public int RewardTime;
			public string RewardInfo;

			public RewardData(RewardItemType type, int num)
			{
				Type = type;
				RewardNum = num;
				RewardTime = 0;
				RewardInfo = null;
			}
		}

	}

	/// <summary>
	/// Static so it outlives the popup. It is cleared on close, on destroy, and when OpenUI finds
	/// level 0.
	/// </summary>
	private static LevelUpData mRewardData = null;
	[SerializeField]
	private RawImage m_RankImage;
	[SerializeField]
	private CanvasGroup m_RankPanel;
	[SerializeField]
	private Text m_Level;
	[SerializeField]
	private LevelUpRewardItem m_Reward2;
	[SerializeField]
	private LevelUpRewardItem m_Reward3;
	[SerializeField]
	private LevelUpRewardItem m_Reward4;
	[SerializeField]
	private Button m_SkipBtn;
	[SerializeField]
	private Animator m_Animator;
	[SerializeField]
	private LevelUpWaitPanel m_LevelUpWaitPanel;

	private bool mIsLobby;
	private bool mIsBattle;

	private int START = Animator.StringToHash("start");
	private int END = Animator.StringToHash("end");
	private int LOOP = Animator.StringToHash("Loop");
	/// <summary>
	/// Set in Awake. OpenUI relies on Instantiate running the prefab's Awake at once, so mInstance
	/// is set right after CreateInstance.
	/// </summary>
	private static NewLevelUpUI mInstance = null;
	public static NewLevelUpUI Instance
	{
		get { return mInstance; }
	}

	public static LevelUpData RewardData
	{
		get { return mRewardData; }
	}

	public bool RankVisible
	{
		get { return m_RankPanel.alpha == 1; }
		set { m_RankPanel.alpha = value ? 1 : 0; }
	}

	private void Awake()
	{
		mInstance = this;

		m_SkipBtn.onClick.AddListener(OnSkipClick);
	}

	private void OnDestroy()
	{
		mInstance = null;
		mRewardData = null;
	}

	private static void CreateInstance()
	{
		var prefab = Resources.Load("Art/UIEffect/NewLvup", typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			DebugHelper.LogError("The NewLvup prefab is not exist !!!");
			return;
		}
		var go = Instantiate(prefab);
    }

    public static void OpenUI()
    {
        if (mRewardData == null)
        {
            return;
        }

        // A level of 0 discards the staged data without showing anything.
        if (mRewardData.Level == 0)
        {
            mRewardData = null;
            return;
        }

        if (mInstance == null)
        {
            CreateInstance();
        }

        if (mInstance != null)
        {
            mInstance.OpenPanel();
        }
    }

	private void OpenPanel()
	{
		ShowPanel(true);

		UIPanelManager.Lock();

		// Skip stays disabled until StartLevelUp runs, so the popup can't be closed while the icon
		// loads.
		m_SkipBtn.interactable = false;

		SetLevel(RewardData.Level);
		DisplayProcess(false);
		SoundMgr.PlaySfx2D("LevelUp", false, 2);
	}

	private void ClosePanel()
	{
		UIPanelManager.UnLock();

		if (MonoSingleton<WaitingProcessManager>.Instance != null)
		{
			MonoSingleton<WaitingProcessManager>.Instance.StartCheck();
		}
		mRewardData = null;

		DisplayProcess(true);

		Destroy(gameObject);
	}

	private void ShowPanel(bool visible)
	{
		Utility.SetActive(this, visible);
		if (visible)
		{
			RectTransform rect = GetComponent<RectTransform>();

			if (rect != null)
			{
				rect.anchoredPosition = new Vector2(-10.0f, 0);
			}
		}
	}

	private void DisplayProcess(bool visible)
	{
		// The lobby is checked first, so if both the lobby and battle input exist, only the lobby
		// canvas is toggled.
		mIsLobby = Lobby.Instance != null;
		mIsBattle = U_TankInput.Instance != null;

		if (mIsLobby)
		{
			Lobby.Instance.LobbyCanvas(visible);
		}
		else if (mIsBattle)
		{
			U_TankInput.Instance.ShowBattleUI(visible);
		}
	}
    private void SetLevel(int level)
    {
        // Pads to two digits: level 7 gives lv_07, while level 123 gives lv_123.
        var startText = "lv_" + (level).ToString("00");
        m_Level.text = string.Format("Lv.{0}", level);
        m_LevelUpWaitPanel.OpenUI(Localization2.Localize("inf182"), OnLoadIconTimeOut, 5f);

        uGUITools.UGuiLoadingIcon(m_RankImage, startText, new Vector2(128, 128), delegate (string s, RectTransform r, RawImage i)
        {
            m_LevelUpWaitPanel.CloseUI();
            RankVisible = true;
            RankImageResize();
            // If the timeout has already started the sequence and the animator has reached the
            // Loop state, a late icon load only shows the image and does not restart the sequence.
            if (!m_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash.Equals(LOOP))
            {
                StartLevelUp();
            }
        });
    }

	private void SetRewardData()
	{
		// Slots are shown by list size. Entries beyond the third are ignored.
		m_Reward2.ShowReward(mRewardData.RewardList.Count > 0);
		m_Reward3.ShowReward(mRewardData.RewardList.Count > 1);
		m_Reward4.ShowReward(mRewardData.RewardList.Count > 2);

        if (mRewardData.RewardList.Count > 0)
        {
            m_Reward2.SetReward(mRewardData.RewardList[0]);
        }
        if (mRewardData.RewardList.Count > 1)
        {
            m_Reward3.SetReward(mRewardData.RewardList[1]);
        }
        if (mRewardData.RewardList.Count > 2)
        {
            m_Reward4.SetReward(mRewardData.RewardList[2]);
        }
	}

	private void StartLevelUp()
	{
		SetRewardData();

		m_Animator.SetTrigger(START);

		m_SkipBtn.interactable = true;
	}

	private void RankImageResize()
	{
		m_RankImage.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		m_RankImage.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		m_RankImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
		m_RankImage.SetNativeSize();
	}
	
	private void OnLoadIconTimeOut()
	{
		RankVisible = false;
		StartLevelUp();
	}
	 
	private void OnSkipClick()
	{
		m_Animator.SetTrigger(END);
		ClosePanel();
	}

	/// <summary>
	/// Stages level 10 with three sample rewards of 10 each and opens the popup.
	/// </summary>
	public static void TestLevelUp()
	{
		mRewardData = new LevelUpData();
		mRewardData.Level = 10;

		var data1 = new LevelUpData.RewardData(RewardItemType.Gold, 10);
		var data2 = new LevelUpData.RewardData(RewardItemType.TCoin, 10);
		var data3 = new LevelUpData.RewardData(RewardItemType.Meritorious, 10);

		mRewardData.RewardList.Add(data1);
		mRewardData.RewardList.Add(data2);
		mRewardData.RewardList.Add(data3);

		OpenUI();
	}

	/// <summary>
	/// Expects a List&lt;object&gt; with the level at index 0 and the reward entries at index 1.
	/// </summary>
	public static void PrepareData(object obj)
	{
		mRewardData = new LevelUpData();
		List<object> list = obj as List<object>;
		int level = list.GetIntValue(0);
		List<object> data = list.GetListValue<object>(1);

		mRewardData.Level = level;
		mRewardData.RewardList = GetRewardData(data);
	}

	public static void PrepareData(int level, List<object> rewardList)
	{
		mRewardData = new LevelUpData();

		mRewardData.Level = level;
		mRewardData.RewardList = GetRewardData(rewardList);
	}

	/// <summary>
	/// Entries that aren't dictionaries are skipped. An empty item_id becomes null, so that reward
	/// falls through to the type sprite in LevelUpRewardItem. item_time is optional and stays 0
	/// when absent.
	/// </summary>
	private static List<LevelUpData.RewardData> GetRewardData(List<object> rewardList)
	{
		if (rewardList == null)
		{
			return new List<LevelUpData.RewardData>();
		}

		var dataList = new List<LevelUpData.RewardData>();

		for (var i = 0; i < rewardList.Count; i++)
		{
			var dict = rewardList[i] as Dictionary<string, object>;
			if (dict != null)
			{
				var type = (RewardItemType)dict.GetIntValue("item_type");
				var num = dict.GetIntValue("item_num");

				var data = new LevelUpData.RewardData(type, num);

				if (dict.ContainsKey("item_id"))
				{
					var info = dict.GetStringValue("item_id");
					data.RewardInfo = string.IsNullOrEmpty(info) ? null : info;
				}

				if (dict.ContainsKey("item_time"))
				{
					data.RewardTime = dict.GetIntValue("item_time");
				}

				dataList.Add(data);
			}
		}

		return dataList;
	}
}
