using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Token: 0x0200024E RID: 590
public class Debug_UIControl : UGUISingleton<Debug_UIControl>
{
	// Token: 0x04000E47 RID: 3655
	public Toggle IsKeyControl;

	// Token: 0x04000E48 RID: 3656
	public Text AllCanvasNum;

	// Token: 0x04000E49 RID: 3657
	public Button CloseBtn;

	// Token: 0x04000E4A RID: 3658
	public Button SellAllDriverBtn;

	/// <summary>
	/// Static so that other code can read the camera-unlock switch. It is flipped with V, but only
	/// while key control is on.
	/// </summary>
	public static bool UnlockCamera = false;

	// Token: 0x04000E4B RID: 3659
	private List<Debug_UIControl.CanvasMgr> mCanvasMgr = new List<Debug_UIControl.CanvasMgr>();

	// Token: 0x04000E4C RID: 3660
	private bool mIsOn = true;

	// Token: 0x04000E4D RID: 3661
	private Canvas[] mAllCanvas;

	// Token: 0x04000E4E RID: 3662
	private bool mSlow;

	// Token: 0x060013C9 RID: 5065 RVA: 0x000987E0 File Offset: 0x000969E0
	private void Start()
	{
		// Starts the list empty; Refresh then fills it from the canvases that exist now.
		this.mCanvasMgr = new List<Debug_UIControl.CanvasMgr>();
		this.CloseBtn.onClick.AddListener(new UnityAction(this.Hide));
		this.SellAllDriverBtn.onClick.AddListener(new UnityAction(this.SellAllDriver));
		this.Refresh();
	}

	// Token: 0x060013CA RID: 5066 RVA: 0x00098834 File Offset: 0x00096A34
	private void Update()
	{
		// All shortcuts and the time-scale easing run only while the key-control toggle is on.
		if (this.IsKeyControl.isOn)
		{
			if (Input.GetKeyDown(KeyCode.C))
			{
				// C switches every recorded canvas between hidden and the state it had at the last
				// Refresh.
				this.mIsOn = !this.mIsOn;
				this.SwitchUI(this.mIsOn);
			}
			if (Input.GetKeyDown(KeyCode.R))
			{
				this.Refresh();
			}
			if (Input.GetKeyDown(KeyCode.Space))
			{
				this.mSlow = !this.mSlow;
			}
			if (Input.GetKeyDown(KeyCode.V))
			{
				Debug_UIControl.UnlockCamera = !Debug_UIControl.UnlockCamera;
			}
			// Time scale moves by one frame's deltaTime each frame instead of jumping. It goes
			// down while slow mode is on and up otherwise.
			Time.timeScale += ((!this.mSlow) ? Time.deltaTime : (-Time.deltaTime));
			// The clamp keeps timeScale within [0.4, 1], so this overlay never pauses the game and
			// never speeds it past normal.
			if (Time.timeScale <= 0.4f)
			{
				Time.timeScale = 0.4f;
			}
			else if (Time.timeScale >= 1f)
			{
				Time.timeScale = 1f;
			}
		}
	}

	// Token: 0x060013CB RID: 5067 RVA: 0x00098938 File Offset: 0x00096B38
	private void Refresh()
	{
		// This is a snapshot. Canvases created later are not switched by C until R is pressed to
		// refresh.
		this.mAllCanvas = (UnityEngine.Object.FindObjectsOfType(typeof(Canvas)) as Canvas[]);
		if (this.mAllCanvas != null)
		{
			this.AllCanvasNum.text = "目前 Canvas 數量 : " + this.mAllCanvas.Length;
			this.mCanvasMgr.Clear();
			for (int i = 0; i < this.mAllCanvas.Length; i++)
			{
				// Each canvas's enabled state is recorded so that showing the UI again leaves
				// canvases that were already off still off.
				this.mCanvasMgr.Add(new Debug_UIControl.CanvasMgr
				{
					SelfCanvas = this.mAllCanvas[i],
					Cenable = this.mAllCanvas[i].enabled
				});
			}
		}
	}

	// Token: 0x060013CC RID: 5068 RVA: 0x000989E0 File Offset: 0x00096BE0
	private void SellAllDriver()
	{
		if (LobbyData.AllDrivers != null)
		{
			// Only drivers that are neither locked nor in a tank are sold. For example, ids A1 and
			// B2 give "sell_driver [A1,B2]", and no matches still sends "sell_driver []".
			List<Driver> list = LobbyData.AllDrivers.FindAll((Driver i) => !i.IsLock && !i.IsUseInTank);
			List<string> list2 = new List<string>();
			for (int i = 0; i < list.Count; i++)
			{
				list2.Add(list[i].SerialId);
			}
			Socket.WriteSocket(string.Format("{0} [{1}]", "sell_driver", string.Join(",", list2.ToArray())));
		}
		else
		{
			Debug.LogError("找不到所有駕駛員的資料");
		}
	}

	// Token: 0x060013CD RID: 5069 RVA: 0x00098A80 File Offset: 0x00096C80
	private void SwitchUI(bool isOn)
	{
		if (this.mCanvasMgr != null && this.mCanvasMgr.Count > 0)
		{
			for (int i = 0; i < this.mCanvasMgr.Count; i++)
			{
				if (this.mCanvasMgr[i] != null)
				{
					// A canvas is enabled only when showing and it was enabled at snapshot time.
					this.mCanvasMgr[i].SelfCanvas.enabled = (isOn && this.mCanvasMgr[i].Cenable);
				}
			}
		}
	}

	// Token: 0x02000250 RID: 592
	public class CanvasMgr
	{
		// Token: 0x04000E4F RID: 3663
		public Canvas SelfCanvas;

		// Token: 0x04000E50 RID: 3664
		public bool Cenable;
	}
}
