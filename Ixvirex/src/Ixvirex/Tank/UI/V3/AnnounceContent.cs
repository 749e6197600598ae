/*
 * Shows one announcement page inside a swipeable announcement view. ShowContent stores the
 * AnnounceData and turns on the picture-only panel for Type 1 or the picture-and-text panel for
 * Type 0. It then highlights the page dot and points mCurrentShowImage at the big or small image
 * before starting CoGetPic. CoGetPic takes the picture from a per-URL texture cache or downloads
 * it, then sizes it with SetTexture. CheckPagePoint has to create the dots before
 * SetPagePointLight can highlight one. While a picture is pending, isLoading makes swipes do
 * nothing; the go-to button reports the click to the server and opens a URL or an in-game link.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 公告內容頁面。
    /// </summary>
    public class AnnounceContent : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_TouchPanel;

        [SerializeField]
        private GameObject m_PicPanel;
        [SerializeField]
        private GameObject m_PicTextPanel;

        [SerializeField]
        private RawImage m_BigPic;
        [SerializeField]
        private RawImage m_SmallPic;
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Content;
        [SerializeField]
        private Image m_LoadingImage;

        [SerializeField]
        private GameObject m_PagePointPanel;
        [SerializeField]
        private GameObject m_PagePointPrefab;

        [SerializeField]
        private Button m_GotoBtn;


        /// <summary>
        /// Page dots in creation order, where index i stands for page i. Dots are only added and
        /// never removed, so the list keeps its largest size.
        /// </summary>
        private List<Button> mPagePointList = new List<Button>();

        private AnnounceData mAnnounceData;
        private RawImage mCurrentShowImage;
        /// <summary>
        /// Textures keyed by the PicInfo URL and kept for the component's lifetime. Only successful
        /// downloads are added, so a URL that failed is requested again the next time it is shown.
        /// </summary>
        private Dictionary<string, Texture> mTexturePool;
        private Coroutine mGetPicCoroutine;

        /// <summary>
        /// True from the start of CoGetPic until it finishes; OnTouchUp ignores swipes meanwhile.
        /// </summary>
        public bool isLoading;


        void Awake()
        {
            m_GotoBtn.onClick.AddListener(OnGoToBtnClick);
            PointerEventExtension.AddListener(m_TouchPanel).OnMouseUp += OnTouchUp;
            mTexturePool = new Dictionary<string, Texture>();
        }

        void OnDestroy()
        {
            m_GotoBtn.onClick.RemoveListener(OnGoToBtnClick);
            // AddListener is called again here to reach m_TouchPanel's pointer events so OnTouchUp
            // can be unsubscribed.
            PointerEventExtension.AddListener(m_TouchPanel).OnMouseUp -= OnTouchUp;
        }

        public void ShowContent(AnnounceData announce, int pageNum)
        {
            // A null announcement leaves the previous page's content and state unchanged.
            if (announce == null) return;

            mAnnounceData = announce;
            ContentPanelEnable(announce.Type);
            SetPagePointLight(pageNum);

            if (announce.Type == 1)
            {
                ShowOnlyPicContent();
            }
            else
            {
                ShowPicAndTextContent();
            }
        }

        void ShowOnlyPicContent()
        {
            // Stops a download still running, so a slow earlier request cannot write into
            // mCurrentShowImage.
            if (mGetPicCoroutine != null) StopCoroutine(mGetPicCoroutine);

            mCurrentShowImage = m_BigPic;
            mGetPicCoroutine = StartCoroutine(CoGetPic());
        }

        void ShowPicAndTextContent()
        {
            if (mGetPicCoroutine != null) StopCoroutine(mGetPicCoroutine);

            m_Title.text = mAnnounceData.Title;
            m_Content.text = mAnnounceData.Message;
            mCurrentShowImage = m_SmallPic;
            mGetPicCoroutine = StartCoroutine(CoGetPic());
        }

        void ContentPanelEnable(int type)
        {
            // Any Type other than 0 or 1 hides both panels, while ShowContent still takes the
            // picture-and-text path.
            m_PicPanel.SetActive(type == 1);
            m_PicTextPanel.SetActive(type == 0);
        }

        IEnumerator CoGetPic()
        {
            mCurrentShowImage.enabled = false;
            // The loading indicator is moved under the image being loaded and centred on it. The
            // image itself stays hidden until SetTexture turns it back on.
            m_LoadingImage.rectTransform.SetParent(mCurrentShowImage.rectTransform);
            m_LoadingImage.rectTransform.anchoredPosition = Vector2.zero;
            m_LoadingImage.enabled = true;
            isLoading = true;

            Texture texture;
            if (mTexturePool.TryGetValue(mAnnounceData.PicInfo, out texture))
            {
                SetTexture(texture);
            }
            else
            {
                using (var www = new WWW(mAnnounceData.PicInfo))
                {
                    yield return www;

                    // On a failed download the image stays hidden and the loading indicator stays
                    // visible; isLoading is still cleared below.
                    if (string.IsNullOrEmpty(www.error) && www.texture != null)
                    {
                        SetTexture(www.texture);
                        mTexturePool.Add(mAnnounceData.PicInfo, www.texture);
                    }
                }
            }

            isLoading = false;
        }

        void SetTexture(Texture texture)
        {
            var mParentRect = mCurrentShowImage.rectTransform.parent.GetComponent<RectTransform>();
            var sizeControl = mCurrentShowImage.GetComponent<AspectRatioFitter>();
            if (sizeControl != null && mParentRect != null)
            {
                // Aspect ratio is width over height, so an 800x400 texture gives 2.
                sizeControl.aspectRatio = (float)texture.width / (float)texture.height;

                // A parent taller than wide lets width drive height: the image width is set to the
                // parent's width and the fitter computes the height. Otherwise the parent's height
                // is used and the width follows.
                if (mParentRect.rect.size.x < mParentRect.rect.size.y)
                {
                    sizeControl.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                    mCurrentShowImage.rectTransform.sizeDelta = new Vector2(mParentRect.rect.size.x, 0);
                }
                else
                {
                    sizeControl.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                    mCurrentShowImage.rectTransform.sizeDelta = new Vector2(0, mParentRect.rect.size.y);
                }
            }
            m_LoadingImage.enabled = false;
            mCurrentShowImage.enabled = true;
            mCurrentShowImage.texture = texture;
        }

        public void OnGoToBtnClick()
        {
            if (mAnnounceData == null) return;

            SoundMgr.ClickSound();

            // Reports the click with the announcement id before the announcement UI is closed and
            // the target is opened.
            NetworkManager.Instance.WriteSocket(string.Format("lobby_banner_click [\"{0}\"]", mAnnounceData.AnnounceId));

            MonoSingleton<WaitingProcessManager>.Instance.SetPause();
            NewAnnounceUI.Instance.CloseUI();

            // The Url type opens BtnUrl with Application.OpenURL; every other UrlType is handed to
            // AchievementLink.OpenLink.
            if (mAnnounceData.UrlType == AchievementLink.Link.Url)
                Application.OpenURL(mAnnounceData.BtnUrl);
            else
                AchievementLink.OpenLink(mAnnounceData.UrlType);
        }

        void OnTouchUp(PointerEventData eventData)
        {
            if (isLoading) return;

            //判斷滑動長度
            if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) < 10f) return;

            //是否為向右滑動
            bool isToRight = eventData.position.x < eventData.pressPosition.x;
            // Movement under 10 pixels counts as a tap. Pressing at x=300 and releasing at x=250
            // is a leftward drag of 50, so isToRight is true.
            NewAnnounceUI.Instance.OnScrollNextPage(isToRight);
        }

        public void CheckPagePoint(int maxPageNum)
        {
            // Creates only the missing dots, then shows the first maxPageNum and hides the rest.
            // With 5 dots and maxPageNum 3, dots 3 and 4 are hidden.
            if (maxPageNum > mPagePointList.Count)
            {
                CreateNewPagePoint(maxPageNum - mPagePointList.Count);
            }

            for (int i = 0; i < mPagePointList.Count; i++)
            {
                mPagePointList[i].gameObject.SetActive(i < maxPageNum);
            }
        }

        void CreateNewPagePoint(int num)
        {
            for (int i = 0; i < num; i++)
            {
                var newPagePoint = uGUITools.AddPrefab(m_PagePointPanel, m_PagePointPrefab);
                // An instance without a Button stays under the panel but is not tracked, so the
                // list can end up shorter than requested.
                var pageBtn = newPagePoint.GetComponent<Button>();
                if (pageBtn != null)
                {
                    mPagePointList.Add(pageBtn);
                }
            }
        }

        void SetPagePointLight(int pageNum)
        {
            // Only the current page's dot is interactable. A pageNum at or past the dot count
            // leaves the previous highlight as it was.
            if (pageNum < mPagePointList.Count)
            {
                for (int i = 0; i < mPagePointList.Count; i++)
                {
                    mPagePointList[i].interactable = (pageNum == i);
                }
            }
        }
    }
}
