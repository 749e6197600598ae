/*
 * Fills one recruit menu entry from a RecruitMenuItemData. It spawns a buy button per ButtonData,
 * loads the background from a URL in a coroutine, and sets localized title and tip keys, sprites
 * and button spacing. It also routes the magnifier button to a lottery-content request carrying
 * the entry's LotteryCode and type. SetParam must run before MenuItemType is read, since that
 * property reads the stored data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class RecruitMenuItem : MonoBehaviour
	{
		public class RecruitMenuItemData
		{
			public RecruitMenuItemType MenuItemType;

			public string BgURL = string.Empty;

			public string FrameImgKey = string.Empty;

			public string TitleImgKey = string.Empty;

			public string TitleTxt = string.Empty;

			public string Tip = string.Empty;

			public float ButtonSpacing = 20f;

			public RecruitButtonItem.ButtonData[] ButtonDatas = new RecruitButtonItem.ButtonData[0];

			public int LotteryCode = -1;
		}

		public enum RecruitMenuItemType
		{
			None,
			Elite,
			Activity,
			Normal
		}

		[SerializeField]
		private RawImage m_BgRawImg;

		[SerializeField]
		private Image m_FrameImg;

		[SerializeField]
		private Image m_TitleImg;

		[SerializeField]
		private LocalizeText m_TitleLocal;

		[SerializeField]
		private GameObject m_ButtonPrefab;

		[SerializeField]
		private LocalizeText m_TipLocal;

		[SerializeField]
		private RectTransform m_ButtonContainer;

		[SerializeField]
		private HorizontalLayoutGroup m_ButtonsHorizontalLayoutGroup;

		[SerializeField]
		private Button m_MagnifierBtn;

		[SerializeField]
		private Image m_Loading;

		private RecruitMenuItemData mData;

		public RecruitMenuItemType MenuItemType { get { return mData.MenuItemType; } }

		#region Monobehaviour Methods

		private void Awake()
		{
		}

		private void OnDestroy()
		{
			m_MagnifierBtn.onClick.RemoveAllListeners();
		}
		#endregion

		#region Public Method
		public void SetParam(RecruitMenuItemData data)
		{
			mData = data;

			Refresh();
		}
		#endregion

		#region Private Method
		private void Refresh()
		{
			// An exception at any step is logged and the remaining steps are skipped, so a failure
			// early on leaves the later fields unset.
			try
			{
				CreateButtons();
				SetBackground();

				m_TitleLocal.SetLangKey(mData.TitleTxt);
				m_TipLocal.SetLangKey(mData.Tip);

				m_ButtonsHorizontalLayoutGroup.spacing = mData.ButtonSpacing;

				UGUISpriteTool.ChangerSprite(m_TitleImg, mData.TitleImgKey);
				UGUISpriteTool.ChangerSprite(m_FrameImg, mData.FrameImgKey);

				// Clearing before adding keeps a single listener even when Refresh runs several
				// times.
				m_MagnifierBtn.onClick.RemoveAllListeners();
				m_MagnifierBtn.onClick.AddListener(RequestLotteryContent);
			}
			catch (Exception e)
			{
				DebugHelper.FormatLogError("RecruitMenuItem Refresh Error:{0}", e.ToString());
			}
		}

		private void CreateButtons()
		{
			// Each ButtonData gets a new prefab instance under the container; an empty array
			// creates no buttons.
			for (int i = 0; i < mData.ButtonDatas.Length; i++)
			{
				RecruitButtonItem.ButtonData data = mData.ButtonDatas[i];
				GameObject buttonGO = uGUITools.AddPrefab(m_ButtonContainer, m_ButtonPrefab);
				RecruitButtonItem item = buttonGO.GetComponent<RecruitButtonItem>();
				item.SetParam(data);
			}
		}

		private void SetBackground()
		{
			StartCoroutine(LoadBackground());
		}

		private IEnumerator LoadBackground()
		{
			// The image stays black until a texture arrives. If the load leaves the texture null,
			// it stays black instead of turning white.
			m_BgRawImg.color = Color.black;
			AspectRatioFitter aspect = m_BgRawImg.GetComponent<AspectRatioFitter>();
			yield return StartCoroutine(uGUITools.CoUGUILoadTextureUseURL(m_BgRawImg, mData.BgURL, aspect, m_Loading));
			if (m_BgRawImg.texture != null)
			{
				m_BgRawImg.color = Color.white;
			}
		}

		private void RequestLotteryContent()
		{
			RecruitMenuUGUI.RequestLotteryContent(mData.LotteryCode, MenuItemType);
		}
		#endregion
	}
}
