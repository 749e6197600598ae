/*
 * Side panel told which decoration type is active and which decoration is selected. After an
 * unlock or set event it refreshes with the stored decoration, whatever item id the event carries.
 * DecalPaint reads Type when filling buttons.
 */
using UnityEngine;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
	public class DecalPaintManager : DecorationManager
	{
		DecorationType mType;
		Decoration mDecoration;
		
		public override DecorationType Type
		{
			get { return mType; }
		}

		protected override void Start()
		{
			base.Start();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public override void OnOpenLockDecoration(string itemId)
		{
			if (mDecoration != null)
			{
				Refresh(mDecoration);
			}
		}

		public override void OnSetDecoration(string itemId)
		{
			if (mDecoration != null)
			{
				Refresh(mDecoration);
			}
		}

		public void SetType(DecorationType decorationType)
		{
			mType = decorationType;
		}

		/// <summary>
		/// Stores the decoration so the unlock and set handlers can refresh it again, then shows
		/// the panel root.
		/// </summary>
		public void Refresh(Decoration decoration)
		{
			mDecoration = decoration;

			RootGameObject.SetActive(true);

			int level = Client.Instance.SessionInfo.Level;
			int maxusedetpoint = 1; //獲得信用點上限
			int cash = Client.Instance.SessionInfo.Cash; //虛擬金幣
			int gold = Client.Instance.SessionInfo.GMoney; // [金貨]
		}
	}
}
