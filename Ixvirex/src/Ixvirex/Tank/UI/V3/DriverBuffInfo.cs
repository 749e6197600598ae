/*
 * Pop-up listing driver buffs, with an optional combo buff first. List rows are pooled: FillInfo
 * reuses existing rows, creates more only when the pool runs short, and hides the rest. Initial
 * adds the prefab once, fills it, then opens it through the panel manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
	public class DriverBuffInfo : MonoSingleton<DriverBuffInfo>, IPopPanel
	{
		const string PREFAB = "Prefab/Lobby3/DriverBuffInfo";

		[SerializeField]
		GameObject m_ItemPrefab;
		[SerializeField]
		ScrollRect m_ScrollRect;

		/// <summary>
		/// Rows are kept for reuse between openings and are never removed; unused ones are only
		/// deactivated.
		/// </summary>
		List<DriverBuffInfoItem> mPool;

		public static void Initial(RectTransform parent, string comboBuff, Dictionary<string, int> buffs)
		{
			if (MonoSingleton<DriverBuffInfo>.Instance == null)
			{
				uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
			}
			MonoSingleton<DriverBuffInfo>.Instance.FillInfo(comboBuff, buffs);
			UIPanelManager.Open(MonoSingleton<DriverBuffInfo>.Instance, closePrevious: false);
		}

		protected override void Awake()
		{
			base.Awake();
			mPool = new List<DriverBuffInfoItem>();
		}

		void FillInfo(string comboBuff, Dictionary<string, int> buffs)
		{
			// i is the offset for regular buffs: 1 when slot 0 holds the combo buff, else 0.
			int i = 0;
			if (string.IsNullOrEmpty(comboBuff) == false)
			{
				if (mPool.Count == 0)
				{
					mPool.Add(uGUITools.AddPrefab(m_ScrollRect.content, m_ItemPrefab).GetComponent<DriverBuffInfoItem>());
				}
				mPool[0].SetBuff(comboBuff, true);
				i = 1;
			}

			int j = 0;
			foreach (var info in buffs)
			{
				if (j + i >= mPool.Count) // need to get more item prefab
				{
					mPool.Add(uGUITools.AddPrefab(m_ScrollRect.content, m_ItemPrefab).GetComponent<DriverBuffInfoItem>());
				}
				// A buff counts as positive when its value is above zero. Example: a combo buff
				// plus two buffs in a pool of 4 fills slots 0 to 2 and hides slot 3.
				mPool[j + i].SetBuff(info.Key, info.Value > 0);
				j++;
			}
			for (int k = j + i; k < mPool.Count; k++)
			{
				mPool[k].gameObject.SetActive(false);
			}
		}

		#region IPopPanel
		public UIEnum.UI UID { get { return UIEnum.UI.DRIVER_BUFF_INFO; } }

		public void OpenPopUI(bool isPush, params object[] args)
		{
			transform.SetAsLastSibling();
			gameObject.SetActive(true);
		}

		public void ClosePopUI()
		{
			gameObject.SetActive(false);
		}
		#endregion
	}
}
