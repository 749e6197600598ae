/*
 * Presents lobby prompts from the server as a pooled list of buttons and shows the chosen prompt's
 * localized text, handing coupon prompts to a JobCoupon panel. Start parses PromptCsv into Dict,
 * subscribes to Client prompt events and requests the prompt list. The show event replaces the
 * static PromptData, the update event merges into it by type, and both then call Refresh. Refresh
 * inserts or removes a level-unlock prompt, rewrites some prompt data into display strings, fits
 * the button pool to PromptData and reselects a button. PromptData is static, so it outlives a
 * single panel until OnDestroy clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
    public class Job : MonoSingleton<Job>, IPopPanel
    {
        [SerializeField] TextAsset PromptCsv;

        [SerializeField] GameObject m_JobBtnPrefab;
        [SerializeField] CanvasGroup m_RootCanvasGroup;
        [SerializeField] RectTransform m_ScrollContent;
        [SerializeField] Button m_ContentBtn;
        [SerializeField] Button m_GotoBtn;
        [SerializeField] Text m_UpperText;
        [SerializeField] Text m_LowerText;

        [SerializeField] JobCoupon jobCoupon;

        List<JobBtn> JobBtnPool;

        /// <summary>
        /// Type of the last selected prompt; Refresh looks it up again after rebinding, so the
        /// highlight follows the prompt even when its position in the list changes.
        /// </summary>
        PromptType mSelected;
        /// <summary>
        /// Whether Client.Instance.LobbyAnnounce was set at the last announce event; OpenPopUI
        /// applies it to the announce button when the panel opens.
        /// </summary>
        bool mNewAnnounce = false;

        /// <summary>
        /// Built in Start from PromptCsv; prompts whose type has no entry still get a button, with
        /// no icon sprite, and show the raw type name.
        /// </summary>
        Dictionary<PromptType, PromptEntry> Dict;
        public static List<Prompt> PromptData { get; set; }
        /// <summary>
        /// Built from the first coupon prompt Refresh sees and kept until ClearCouponInfo resets
        /// it, so later changes to the coupon prompt's Data are not picked up while it is set.
        /// </summary>
        public CouponData CachedCouponData { get; private set; }



        #region UIPanelManager

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.JOB; }
        }

        public static void OpenAfterRemoveAll()
        {
            UIPanelManager.OpenAfterRemoveAll(Instance);
        }

        public static void Open()
        {
            UIPanelManager.Open(Instance, true);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // The panel is shown and hidden through the CanvasGroup rather than by activation;
            // Instance_OnLobbyAnnounce tests alpha == 1 to tell whether it is visible.
            m_RootCanvasGroup.alpha = 1;
            m_RootCanvasGroup.interactable = true;
            m_RootCanvasGroup.blocksRaycasts = true;

            ShowTopInfo(true);
            ShowRightInfo(true);

            // On a push with data already loaded, asks the server for changes, which arrive
            // through Instance_OnUpdateLobbyPrompt and are merged rather than replacing the list.
            if (isPush && PromptData != null)
                NetworkManager.Instance.WriteSocket("update_lobby_prompt");

            Lobby.Instance.Info.ShowAnnounceBtn(mNewAnnounce);
            Lobby.Instance.Info.ShowNewbieGiftpackBtn(true);
            Lobby.Instance.Info.ShowPettyGiftpackBtn(true);
        }


        public void ClosePopUI()
        {
            m_RootCanvasGroup.alpha = 0;
            m_RootCanvasGroup.interactable = false;
            m_RootCanvasGroup.blocksRaycasts = false;

            ShowTopInfo(false);
            ShowRightInfo(false);

            Lobby.Instance.Info.ShowAnnounceBtn(false);
            Lobby.Instance.Info.ShowNewbieGiftpackBtn(false);
            Lobby.Instance.Info.ShowPettyGiftpackBtn(false);
        }

        #endregion



        protected override void Awake()
        {
            base.Awake();
            this.JobBtnPool = new List<JobBtn>();
        }

        void Start()
        {
            // Dict must exist before any Refresh or Select, since both index it without a null
            // check; it is built before the events are subscribed and before the request below.
            this.Dict = PromptEntry.ParseCsv(this.PromptCsv.bytes);
            Client.Instance.OnShowLobbyPrompt += Instance_OnShowLobbyPrompt;
            Client.Instance.OnUpdateLobbyPrompt += Instance_OnUpdateLobbyPrompt;
            Client.Instance.OnLobbyAnnounce += Instance_OnLobbyAnnounce;
            
            m_GotoBtn.onClick.AddListener(() => JobContent_Click());
            m_ContentBtn.onClick.AddListener(() => JobContent_Click());

            // If PromptData is already set it is drawn at once; the fresh list then arrives
            // through Instance_OnShowLobbyPrompt.
            if (Job.PromptData != null)
                Refresh();
            NetworkManager.Instance.WriteSocket("show_lobby_prompt");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clearing the static list keeps the next Job instance's Start from drawing this one's
            // data.
            Job.PromptData = null;
            Client.Instance.OnShowLobbyPrompt -= Instance_OnShowLobbyPrompt;
            Client.Instance.OnUpdateLobbyPrompt -= Instance_OnUpdateLobbyPrompt;
            Client.Instance.OnLobbyAnnounce -= Instance_OnLobbyAnnounce;
        }

        void Instance_OnShowLobbyPrompt(List<Prompt> data)
        {
            Job.PromptData = data;
            this.Refresh();
        }

        void Instance_OnUpdateLobbyPrompt(List<Prompt> data)
        {
            // Updates are ignored until a full list has arrived. Entries are matched by Type: a
            // known type gets the new Data, an unknown one is appended at the end, and types
            // missing from the update stay as they are.
            if (Job.PromptData == null)
                return;
            foreach (Prompt newItem in data)
            {
                var find = Job.PromptData.Find(d => d.Type == newItem.Type);
                if (find == null)
                {
                    Job.PromptData.Add(newItem);
                }
                else
                {
                    find.Data = newItem.Data;
                }
            }
            this.Refresh();
        }

        void Instance_OnUpdateMoney()
        {
            if (Job.PromptData == null)
                return;

            this.Refresh();
        }

        void Instance_OnLobbyAnnounce()
        {
            mNewAnnounce = Client.Instance.LobbyAnnounce != null;
            // When the panel is hidden the flag is only stored; OpenPopUI shows it the next time
            // the panel opens.
            if (this.gameObject.activeInHierarchy && (m_RootCanvasGroup.alpha == 1))
                Lobby.Instance.Info.ShowAnnounceBtn(mNewAnnounce);
        }

        void JobContent_Click()
        {
            // Clicks do nothing with no selection or for a type that has no CSV entry, since the
            // link comes from that entry.
            if (mSelected == PromptType.None)
                return;
            if (!this.Dict.ContainsKey(mSelected))
                return;

            SoundMgr.ClickSound();
            AchievementLink.OpenLink(this.Dict[mSelected].Link);
            GoogleTracker.AssistantLogEvent(this.Dict[mSelected].Link);
        }

        /// <summary>
        /// Adds a level_unlock prompt at GetUpgradeIndex when the unlock check passes and none
        /// exists, and removes the first one found when the check fails.
        /// </summary>
        void CheckLevelUp()
        {
            var prompt = Job.PromptData.Find(d => d.Type == PromptType.level_unlock);
            if (ContentUnlockUI.CheckShowContentUnlock())
            {
                if (prompt == null)
                {
                    int index = this.GetUpgradeIndex();
                    Job.PromptData.Insert(index, new Prompt(PromptType.level_unlock, null));
                }
            }
            else
            {
                if (prompt != null)
                    Job.PromptData.Remove(prompt);
            }
        }

        /// <summary>
        /// Adds a daily_lose prompt at the same position as level_unlock when
        /// BeginnerTutorial.CheckDailyLose() passes and none exists; unlike CheckLevelUp it never
        /// removes one.
        /// </summary>
        void CheckDailyLose()
        {
            if (BeginnerTutorial.CheckDailyLose())
            {
                var add = !Job.PromptData.Exists(d => d.Type == PromptType.daily_lose);
                if (add)
                {
                    var index = this.GetDailyLoseIndex();
                    Job.PromptData.Insert(index, new Prompt(PromptType.daily_lose, null));
                }
            }
        }

        void CheckGiftInbox()
        {
            if (Job.PromptData != null)
            {
                // The lobby reward badge mirrors whether any gift_box prompt is in the list.
                bool hasGift = Job.PromptData.Exists(d => d.Type == PromptType.gift_box);
                Lobby.Instance.Info.SetRewardNotify(hasGift);
            }
        }

        void CheckRecruitment()
        {
            if (Job.PromptData == null)
                return;
            int num = Client.Instance.SessionInfo.Recruitment;

            var find = Job.PromptData.Find(d => d.Type == PromptType.recruitment);

            // With 10 or more recruitments the recruitment prompt carries the count, e.g. 25, and
            // ReGenerateData then adds 25 / 10 = 2 as a second value; below 10 the prompt is
            // removed.
            if (num >= 10)
            {
                if (find == null)
                {
                    List<object> data = new List<object>() { num };
                    Job.PromptData.Add(new Prompt(PromptType.recruitment, data));
                }
                else
                {
                    find.Data = new List<string>() { num.ToString() };
                }
            }
            else
            {
                if (find != null)
                    Job.PromptData.Remove(find);
            }
        }

        /// <summary>
        /// Reads PromptData without a null check, so callers must have it set. Prompts are inserted
        /// or removed and their Data rewritten before buttons are bound, so the buttons show the
        /// final list.
        /// </summary>
        void Refresh()
        {
            if (this.CachedCouponData == null)
            {
                Prompt coupon = Job.PromptData.Find(e => e.Type == PromptType.coupon);
                if (coupon != null)
                    this.CachedCouponData = new CouponData(coupon.Data);
            }

            this.CheckLevelUp();
            ReGenerateData();
            for (int i = 0; i < Job.PromptData.Count; ++i)
            {
                // The pool only grows: a button is created from the prefab the first time the list
                // is this long, and spares are hidden below instead of destroyed.
                if (this.JobBtnPool.Count < (i + 1))
                    JobBtnPool.Add(m_ScrollContent.AddPrefab(m_JobBtnPrefab).GetComponent<JobBtn>());
                JobBtnPool[i].SetActive(true);

                if (this.Dict.ContainsKey(Job.PromptData[i].Type))
                {
                    JobBtnPool[i].Refresh(Job.PromptData[i], this.Dict[Job.PromptData[i].Type].Icon);
                }
                else
                {
                    JobBtnPool[i].Refresh(Job.PromptData[i], string.Empty);
                }
            }
            //hide
            for (int i = Job.PromptData.Count; i < this.JobBtnPool.Count; ++i)
                this.JobBtnPool[i].SetActive(false);

            //select
            var select = JobBtnPool.Find(b => b.Prompt.Type == this.mSelected && b.gameObject.activeInHierarchy);
            //select first one
            if (select == null && JobBtnPool.Count > 0)
            {
                // Falls back to the first button; its activeInHierarchy check fails when
                // PromptData is empty, leaving nothing selected and the texts unchanged.
                if (this.JobBtnPool[0].gameObject.activeInHierarchy)
                    select = JobBtnPool[0];
            }
            // Selecting silently rebinds the texts and highlight without a click sound; hidden
            // pool buttons keep stale prompts, which is why both lookups above require an active
            // button.
            if (select != null)
                this.Select(select, true);
        }

        /// <summary>
        /// Rewrites prompt Data in place into display strings, so a value already rewritten by an
        /// earlier Refresh no longer matches its test and is left alone.
        /// </summary>
        void ReGenerateData()
        {
            Prompt weak_battle_group = Job.PromptData.Find(d => d.Type == PromptType.weak_battle_group);
            if (weak_battle_group != null && weak_battle_group.Data != null && weak_battle_group.Data.Count > 0)
            {
                // Code 1 or 2 becomes the text of war012 or war013; any other value passes through
                // unchanged.
                if (weak_battle_group.Data[0] == "1")
                {
                    weak_battle_group.Data[0] = Localization2.GetLang("war012");
                }
                else if (weak_battle_group.Data[0] == "2")
                {
                    weak_battle_group.Data[0] = Localization2.GetLang("war013");
                }
            }
            
            Prompt recruitment = Job.PromptData.Find(d => d.Type == PromptType.recruitment);
            if (recruitment != null && recruitment.Data != null && recruitment.Data.Count > 0)
            {
                int num;
                if (int.TryParse(recruitment.Data[0], out num))
                {
                    // Integer division: a count of 25 gives 2, stored as the second value,
                    // overwriting one that already exists.
                    num /= 10;
                    if (recruitment.Data.Count > 1)
                    {
                        recruitment.Data[1] = num.ToString();
                    }
                    else
                    {
                        recruitment.Data.Add(num.ToString());
                    }
                }                
            }
            Prompt group_rank = Job.PromptData.Find(d => d.Type == PromptType.group_rank);
            if (group_rank != null && group_rank.Data != null && group_rank.Data.Count > 0)
            {
                string str = group_rank.Data[0];
                int id;
                if (int.TryParse(str, out id))
                {
                    // Ranks 1 to 5 map to keys rak001 to rak005, e.g. 3 gives rak003; other
                    // numbers stay as digits.
                    if (id >= 1 && id <= 5 )
                    {
                        string value = Localization2.GetLang("rak00" + id.ToString());
                        group_rank.Data[0] = value.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// Position for injected prompts: just before group_rank, else before coupon, else the top.
        /// For [gift_box, group_rank, coupon] it returns 1.
        /// </summary>
        int GetUpgradeIndex()
        {
            int index = Job.PromptData.FindIndex(d => d.Type == PromptType.group_rank);
            if (index == -1)
            {
                index = Job.PromptData.FindIndex(d => d.Type == PromptType.coupon);
                if (index == -1)
                {
                    index = 0;
                }
            }
            return index;
        }

        int GetDailyLoseIndex()
        {
            int index = this.GetUpgradeIndex();
            return index;
        }

        void ShowTopInfo(bool show)
        {
            Lobby.Instance.Info.TopInfo.ShowTopInfo(show ? TopInfoManager.TopInfoType.Rank : TopInfoManager.TopInfoType.None);
        }

        void ShowRightInfo(bool show)
        {
            Lobby.Instance.Info.TopInfo.ShowRightInfo(show);
        }

        public void Select(JobBtn jobBtn, bool silent = false)
        {
            if (!silent)
                SoundMgr.ClickSound();
            // Only the chosen button shows its highlight; JobBtn.Refresh clears it, which is why
            // Refresh reselects after rebinding.
            this.JobBtnPool.ForEach(b => b.Selected.SetActive(b == jobBtn));

            Prompt prompt = jobBtn.Prompt;
            mSelected = prompt.Type;
            if (this.Dict.ContainsKey(prompt.Type))
            {
                var entry = this.Dict[prompt.Type];
                // The upper text's {0} placeholder is filled with the player's nickname.
                m_UpperText.text = string.Format(Localization2.GetLang(entry.UpperText), Client.Instance.SessionInfo.Nickname);
                if (prompt.Type == PromptType.coupon)
                {
                    // Coupon prompts show the JobCoupon panel with the cached data instead of
                    // lower text; every other type hides that panel by passing nulls.
                    this.jobCoupon.Refresh(prompt, this.CachedCouponData);
                    m_LowerText.text = string.Empty;
                    return;
                }
                else
                {
                    this.jobCoupon.Refresh(null, null);
                    string format = Localization2.GetLang(entry.LowerText);
                    // Data values fill the format's placeholders; if the format needs more values
                    // than Data has, or is malformed, string.Format throws and the raw format is
                    // shown instead.
                    try
                    {
                        if (prompt.Data == null)
                        {
                            m_LowerText.text = format;
                        }
                        else
                        {
                            m_LowerText.text = string.Format(format, prompt.Data.ToArray());
                        }
                    }
                    catch (System.Exception)
                    {
                        m_LowerText.text = format;
                    }
                }
            }
            else
            {
                // Without a CSV entry the raw enum name is shown and the lower text is cleared.
                m_UpperText.text = prompt.Type.ToString();
                m_LowerText.text = string.Empty;
            }
        }

        public void RemoveInbox()
        {
            if (Job.PromptData == null)
                return;
            // Removes the gift_box prompt and redraws; nothing is redrawn when there was none.
            var prompt = Job.PromptData.Find(p => p.Type == PromptType.gift_box);
            if (prompt != null)
            {
                Job.PromptData.Remove(prompt);
                this.Refresh();
            }
        }

        /// <summary>
        /// Drops the coupon prompt and the cached data without redrawing, so the next Refresh
        /// rebuilds the cache from a later coupon prompt; PromptData must be set before calling.
        /// </summary>
        public void ClearCouponInfo()
        {
            Prompt coupon = Job.PromptData.Find(e => e.Type == PromptType.coupon);
            if (coupon != null)
                Job.PromptData.Remove(coupon);
            this.CachedCouponData = null;
        }
    }
}
