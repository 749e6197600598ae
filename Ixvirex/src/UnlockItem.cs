/// <summary>
/// 잠금해제한 아이템
/// </summary>
using UnityEngine;

public class UnlockItem : MonoBehaviour
{
	[SerializeField] dfPanel m_SelfPanel;
    [SerializeField] dfLabel m_NameLabel;
    [SerializeField] dfTextureSprite m_Icon;
    [SerializeField] dfTapGesture m_Gesture;

	/// <summary>
	/// Stays None until SetItemType is called, and a tap on a None item does nothing.
	/// </summary>
	private ContentUnlockUI.UnlockType mItemType = ContentUnlockUI.UnlockType.None;

	void Start()
	{
		// This tap handler is detached again in OnDestroy.
		m_Gesture.TapGesture += GotoTargetUI;
	}

	void OnDestroy()
	{
		m_Gesture.TapGesture -= GotoTargetUI;
	}

	public void SetItemType(ContentUnlockUI.UnlockType type)
	{
		mItemType = type;
	}

	public void SetNameText(string name)
	{
		m_NameLabel.Text = name;
	}

	public void LoadIcon(string Id)
	{
		Ixvirex.CommonTools.AddIconTexture(m_Icon, Id,  m_Icon.Size);
	}

	private void GotoTargetUI(dfTapGesture gesture)
	{
		if (mItemType == ContentUnlockUI.UnlockType.None)
		{
			return;
		}

		// Pending UI openings are cleared and the unlock popup closed before the target lobby
		// screen opens.
		UIWaitingOpenManager.Clear();
		ContentUnlockUI.Instance.OnClose();

		switch (mItemType)
		{
			case ContentUnlockUI.UnlockType.SPWeapon:
				Lobby2.Instance.WeaponBtn_Click(null, null);
				break;
			case ContentUnlockUI.UnlockType.Paint:
				// Paint and Sticker call the same handler, told apart only by the sender: this
				// row's panel for paint, null for sticker.
				Lobby2.Instance.PaintDecalBtn_Click(m_SelfPanel, null);
				break;
			case ContentUnlockUI.UnlockType.Sticker:
				Lobby2.Instance.PaintDecalBtn_Click(null, null);
				break;
			case ContentUnlockUI.UnlockType.Tank:
                Lobby2.Instance.GarageBtn_Click(null, null);
				break;
		}	
	}
}
