/*
 * A level-up reward popup. Refresh fills the title and two captions with the current and next
 * player level, then fills two fixed pools of reward slots, showing one slot per reward and hiding
 * the rest. Closing hides the popup, clears the pending reward on the client and closes the popup
 * entry.
 */
using UnityEngine;

public class RewardLevelUp : MonoSingleton<RewardLevelUp> {	

	public UILabel txt_title;
	public UILabel txt_reward;
	public UILabel txt_nextReward;
	public LevelUPRewardUI[] LevelUPRewardUIs;
	public LevelUPRewardUI[] NextLevelUPRewardUIs;
	

	public GameObject BtnClose;
	/// <summary>
	/// Hooks the close button when the popup first starts; BtnClose must be assigned in the
	/// inspector.
	/// </summary>
	void Start () {
		UIEventListener.Get(BtnClose).onClick += OnClose;
	}

	void OnClose (GameObject go)
	{
		gameObject.SetActive(false);
		Client.Instance.ClearLevelUpReward();
		PopManager.ClosePopUI();
	}

	public void Refresh (LevelUpRewardVO data, int dataOffset = 0) {
		txt_title.text = Localization2.instance.Get("dlg0452");

		txt_reward.text = string.Format(Localization2.instance.Get("lv_up_1"),Client.Instance.SessionInfo.Level);
		txt_nextReward.text = string.Format(Localization2.instance.Get("lv_up_2"),Client.Instance.SessionInfo.Level+1);

		var thisLv = data.Rewards;
		var nextLv = data.NextRewards;
		// Slots beyond the reward count are hidden, and rewards beyond the slot count are not
		// shown. With 3 slots and 5 rewards, slots 0 to 2 show rewards 0 to 2; with 2 rewards,
		// slot 2 is hidden.
		for (var i =0; i<LevelUPRewardUIs.Length;i++)
		{
			if (i< data.Rewards.Count)
			{
				NGUITools.SetActive(LevelUPRewardUIs[i].gameObject,true);
				// The sprite name comes from the reward type's numeric value: a type value of 3
				// gives "Reward_3".
				LevelUPRewardUIs[i].ItemTex.spriteName = "Reward_"+ (int)thisLv[i].RType;
				LevelUPRewardUIs[i].ItemName.text = thisLv[i].ItemKind;
				LevelUPRewardUIs[i].ItemAmount.text = "x"+thisLv[i].Count.ToString();
			}
			else
			{
				NGUITools.SetActive(LevelUPRewardUIs[i].gameObject,false);
			}

		}

		for (var i =0; i<NextLevelUPRewardUIs.Length;i++)
		{
			if (i< data.NextRewards.Count)
			{
				NGUITools.SetActive(NextLevelUPRewardUIs[i].gameObject,true);
				NextLevelUPRewardUIs[i].ItemTex.spriteName = "Reward_"+ (int)nextLv[i].RType;
				NextLevelUPRewardUIs[i].ItemName.text = nextLv[i].ItemKind;
				NextLevelUPRewardUIs[i].ItemAmount.text = "x"+nextLv[i].Count.ToString();
			}
			else
			{
				NGUITools.SetActive(NextLevelUPRewardUIs[i].gameObject,false);
			}
			
		}
		

	}
}
