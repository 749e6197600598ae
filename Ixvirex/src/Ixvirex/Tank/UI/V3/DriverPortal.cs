/*
 * A tab-style portal that opens one of five driver screens (list, score upgrade, combine, dismiss,
 * gallery) and highlights the matching button. Initial creates the prefab on first use, puts it
 * above its siblings with TankInfoUI beside it, and opens it through UIPanelManager with the entry
 * tab as argument. On a push, OpenPopUI shows the panel and starts PrepareDriverData, which asks
 * the server for driver data when LobbyData marks it stale, waits for the flag to clear, then
 * opens the entry tab without a click sound. The mDoClose flag is shared between the tab handlers
 * and the two pop callbacks, so that opening a child screen does not hide or close the portal.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using UnityEngine.UI;
    using Ixvirex.Networking;

    public class DriverPortal : MonoSingleton<DriverPortal>, IPopPanel
    {
        private const string PREFAB = "Prefab/Lobby3/DriverPortal/DriverPortal";

        [SerializeField]
        private CanvasGroup RootCanvasGroup = null;

        [SerializeField]
        public Sprite BtnSprite = null;

        [SerializeField]
        public Sprite BtnSpriteSelected = null;

        [SerializeField]
        public Button ListBtn = null;

        [SerializeField]
        public Button UpgradeBtn = null;

        [SerializeField]
        public Button CombineBtn = null;

        [SerializeField]
        public Button DismissBtn = null;

        [SerializeField]
        public Button GalleryBtn = null;

        /// <summary>
        /// Handle of the running PrepareDriverData coroutine; while it is set, every tab handler
        /// returns without doing anything.
        /// </summary>
        private Coroutine mSocketRequest = null;
        /// <summary>
        /// Last button accepted by TryClick and the real time of that click, used together to
        /// debounce tab clicks.
        /// </summary>
        private Button mSelected = null;
        private float mSelectedTime = 0f;
        /// <summary>
        /// When false, the next ClosePopUI only resets it and keeps the panel visible, and a
        /// non-push OpenPopUI leaves UIPanelManager alone.
        /// </summary>
        private bool mDoClose = true;

        public static void Initial(RectTransform parent, DriverPortalEntry entry = DriverPortalEntry.List)
        {
            // The prefab is instantiated under parent only when no instance exists; later calls
            // reuse it and only reorder and reopen it.
            if (DriverPortal.Instance == null)
            {
                parent.AddPrefab(Resources.Load<GameObject>(PREFAB));
            }

            // Putting the portal last draws it above its siblings, and TankInfoUI is then set up
            // at the portal's own sibling index.
            DriverPortal.Instance.transform.SetAsLastSibling();
            TankInfoUI.Initial(parent, DriverPortal.Instance.transform.GetSiblingIndex());

            DriverPortal.Instance.Open(entry);
        }

        //========================================= Unity function =========================================

        private void Start()
        {
            ListBtn.onClick.AddListener(() =>
            {
                if (TryClick(ListBtn))
                {
                    ListBtn_Click();
                }
            });

            UpgradeBtn.onClick.AddListener(() =>
            {
                if (TryClick(UpgradeBtn))
                {
                    UpgradeBtn_Click();
                }
            });

            CombineBtn.onClick.AddListener(() =>
            {
                if (TryClick(CombineBtn))
                {
                    CombineBtn_Click();
                }
            });

            DismissBtn.onClick.AddListener(() =>
            {
                if (TryClick(DismissBtn))
                {
                    DismissBtn_Click();
                }
            });

            GalleryBtn.onClick.AddListener(() =>
            {
                if (TryClick(GalleryBtn))
                {
                    GalleryBtn_Click();
                }
            });
        }

        //========================================= Function =========================================

        private bool TryClick(Button btn)
        {
            // Accepts only a button other than the last accepted one, and only more than 0.5 s of
            // real time after that click. Example: a tab accepted at 10.0 s rejects another tab at
            // 10.3 s and accepts it at 10.6 s. Re-clicking the current tab is rejected until
            // ClosePopUI clears mSelected. Tabs opened by PrepareDriverData bypass this check, so
            // they are not recorded here.
            if (btn != mSelected && Time.realtimeSinceStartup - mSelectedTime > 0.5f)
            {
                mSelected = btn;
                mSelectedTime = Time.realtimeSinceStartup;
                return true;
            }

            return false;
        }

        private void ListBtn_Click(bool sfx = true)
        {
            // Clicks are ignored while driver data is still being fetched.
            if (mSocketRequest != null)
            {
                return;
            }

            if (sfx)
            {
                SoundMgr.ClickSound();
            }

            ButtonState(ListBtn);
            // The flag is lowered before OpenAssignPop and the child screen open, so the
            // ClosePopUI and non-push OpenPopUI calls that follow keep the portal instead of
            // hiding or closing it.
            mDoClose = false;
            UIPanelManager.OpenAssignPop(UID);
            DriverListUI.OpenUI();
        }

        private void UpgradeBtn_Click(bool sfx = true)
        {
            if (mSocketRequest != null)
            {
                return;
            }

            if (sfx)
            {
                SoundMgr.ClickSound();
            }

            ButtonState(UpgradeBtn);
            mDoClose = false;
            UIPanelManager.OpenAssignPop(UID);
            DriverManagerUI.OpenUI(DriverManagerUI.ProcessType.ScoreUpgrade);
        }

        private void CombineBtn_Click(bool sfx = true)
        {
            if (mSocketRequest != null)
            {
                return;
            }

            if (sfx)
            {
                SoundMgr.ClickSound();
            }

            ButtonState(CombineBtn);
            mDoClose = false;
            UIPanelManager.OpenAssignPop(UID);
            DriverManagerUI.OpenUI(DriverManagerUI.ProcessType.Combine);
        }

        private void DismissBtn_Click(bool sfx = true)
        {
            if (mSocketRequest != null)
            {
                return;
            }

            if (sfx)
            {
                SoundMgr.ClickSound();
            }

            ButtonState(DismissBtn);
            mDoClose = false;
            UIPanelManager.OpenAssignPop(UID);
            DriverManagerUI.OpenUI(DriverManagerUI.ProcessType.Dismiss);
        }

        private void GalleryBtn_Click(bool sfx = true)
        {
            if (mSocketRequest != null)
            {
                return;
            }

            if (sfx)
            {
                SoundMgr.ClickSound();
            }

            ButtonState(GalleryBtn);
            mDoClose = false;
            UIPanelManager.OpenAssignPop(UID);
            DriverGalleryUI.OpenUI();
        }

        /// <summary>
        /// Gives the selected button the highlighted sprite and every other tab the plain one.
        /// </summary>
        private void ButtonState(Button selectedBtn)
        {
            ListBtn.image.sprite = (ListBtn == selectedBtn) ? BtnSpriteSelected : BtnSprite;
            UpgradeBtn.image.sprite = (UpgradeBtn == selectedBtn) ? BtnSpriteSelected : BtnSprite;
            CombineBtn.image.sprite = (CombineBtn == selectedBtn) ? BtnSpriteSelected : BtnSprite;
            DismissBtn.image.sprite = (DismissBtn == selectedBtn) ? BtnSpriteSelected : BtnSprite;
            GalleryBtn.image.sprite = (GalleryBtn == selectedBtn) ? BtnSpriteSelected : BtnSprite;
        }

        private void Open(DriverPortalEntry entry)
        {
            UIPanelManager.Open(this, true, new object[] { entry });
        }

        //========================================= IPopPanel member =========================================

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.DRIVER_PORTAL;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // A non-push call never reshows the panel; it only asks UIPanelManager to close the
            // last panel when mDoClose is true.
            if (!isPush)
            {
                if (mDoClose)
                {
                    UIPanelManager.CloseLast();
                }

                return;
            }

            // Restore raycast blocker state
            RootCanvasGroup.alpha = 1f;
            RootCanvasGroup.blocksRaycasts = true;

            // TankInfoUI is hidden while the portal is shown and shown again in ClosePopUI.
            TankInfoUI.Instance.Show(false);

            DriverPortalEntry entry = DriverPortalEntry.List;
            // A missing argument, or a first argument that cannot be cast, falls back to the List
            // tab; the cast exception is swallowed.
            if (args != null && args.Length > 0)
            {
                try
                {
                    entry = (DriverPortalEntry)args[0];
                }
                catch (System.Exception)
                {
                }
            }

            mSocketRequest = StartCoroutine(PrepareDriverData(entry));
        }

        private System.Collections.IEnumerator PrepareDriverData(DriverPortalEntry entry)
        {
            // The request is sent only when the data is marked stale; the loop below then polls
            // once per frame until the flag is cleared.
            if (LobbyData.isDriverNeedRefresh)
            {
                NetworkManager.Instance.WriteSocket("get_driver_all_info");
            }

            while (LobbyData.isDriverNeedRefresh)
            {
                yield return null;
            }

            // Cleared before the switch below, because each tab handler returns early while
            // mSocketRequest is set.
            mSocketRequest = null;

            // If this UI is not active currently.
            if (RootCanvasGroup.alpha != 1f)
            {
                yield break;
            }

            switch (entry)
            {
                case DriverPortalEntry.List:
                    ListBtn_Click(false);
                    break;
                case DriverPortalEntry.Upgrade:
                    UpgradeBtn_Click(false);
                    break;
                case DriverPortalEntry.Combine:
                    CombineBtn_Click(false);
                    break;
                case DriverPortalEntry.Dismiss:
                    DismissBtn_Click(false);
                    break;
                case DriverPortalEntry.Gallery:
                    GalleryBtn_Click(false);
                    break;
            }
        }

        public void ClosePopUI()
        {
            // A close that follows a tab click is absorbed here: the flag is reset and the panel
            // stays visible.
            if (!mDoClose)
            {
                mDoClose = true;
                return;
            }

            // Resetting the debounce state lets any tab be clicked again as soon as the portal is
            // reopened.
            mSelected = null;
            mSelectedTime = 0f;

            // Lose raycast blocker state
            RootCanvasGroup.alpha = 0f;
            RootCanvasGroup.blocksRaycasts = false;

            // A pending data wait is stopped so it cannot open a tab after the panel is hidden.
            if (mSocketRequest != null)
            {
                StopCoroutine(mSocketRequest);
            }

            TankInfoUI.Instance.Show(true);
        }
    }
}
