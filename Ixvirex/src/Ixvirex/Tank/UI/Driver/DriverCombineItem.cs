/*
 * Draws one driver cell: portrait, star rank, level, and in-use and lock markers. A click toggles
 * the cell's selection and reports it to DriverCombine's SelectManager. A long press opens the
 * driver's detail view. The list calls OnSelect before Refresh, so the frame sprite matches the
 * stored selection.
 */
using NGUI.LowMemory;
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.Driver
{
	[RequireComponent(typeof(LoadDriverFigure))]
	[NullCheckable]
	public class DriverCombineItem : MonoBehaviour
	{
		public event Action OnSelectChagne;
		public global::Driver Driver { get; private set; }
		public dfPanel ThisPanel;
		public dfLabel Level;
		public dfLabel IsUseLabel;
		public dfScrollPanel StarPanel;
		public LoadDriverFigure DriverTexture;
		public dfSprite LockTexture;
		public dfHoldGesture Hold;
		public bool ThisOpen;
        bool mSelected;
        bool mTextureLoaded;
        static Action<string> ps;

        public bool Selected
        {
            get { return mSelected; }
        }

		void Start()
		{
			ThisPanel.IsVisibleChanged += ThisPanel_IsVisibleChanged;
			Hold.HoldGestureStart += Hold_HoldGestureStart;
		}

		/// <summary>
		/// The panel is hidden again whenever it becomes visible while ThisOpen is false, so only a
		/// panel opened by RefreshUI can stay on screen.
		/// </summary>
		private void ThisPanel_IsVisibleChanged(dfControl control, bool value)
		{
			if (!ThisOpen && ThisPanel.IsVisible)
				ThisPanel.Hide();
		}

		void Hold_HoldGestureStart(dfHoldGesture gesture)
		{
			DriverDetail.OpenDetailView(Driver, s => { });
		}


        void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            ///未選擇  等於  10
            if (!mSelected && DriverCombine.Instance.SelectedNum >= 10)
            {
                return;
            }
            ///已使用中  或是  已上鎖
            if (Driver.IsUseInTank || Driver.IsLock)
            {
                return;
            }

            SoundEffectManager.ClickSound();
            // The limit check above only blocks picking an eleventh driver; deselecting goes
            // through, unless the driver is in use or locked.
            mSelected = !mSelected;
            ThisPanel.BackgroundSprite = mSelected ? "frame_driver_selected" : "frame_01";
            if (DriverCombine.Instance != null)
                DriverCombine.Instance.SelectManager.SelectDriver(mSelected, Driver);
            RefreshUI();
        }

		/// <summary>
		/// Only stores the flag; the frame sprite changes on the next RefreshUI.
		/// </summary>
		public void OnSelect(bool selected)
		{
			mSelected = selected;
		}

		public void Refresh(global::Driver driver)
		{
			this.Driver = driver;
            RefreshUI();
		}

		public void RefreshUI()
		{
			ThisOpen = true;

			ThisPanel.BackgroundSprite = mSelected ? "frame_driver_selected" : "frame_01";
			DriverTexture.LoadFigure(Driver.Element.Id, new Vector2(150, 190));
            CommonTools.SetRatingStar(this.StarPanel, Driver.Element.Rank);
			IsUseLabel.IsVisible = Driver.IsUseInTank;
			// Locked or in-use portraits drop to 30% opacity, the same cases that OnClick refuses
			// to select.
			DriverTexture.SelfPanel.Opacity = (Driver.IsLock || Driver.IsUseInTank) ? 0.3f : 1f;
            LockTexture.IsVisible = Driver.IsLock;
            // Level is zero-based for display, so a stored Level of 0 shows as "Lv.1".
            Level.Text = "Lv." + (Driver.Level + 1);
        }
	}
}
