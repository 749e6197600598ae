/*
 * Shows a popup of content unlocked by a level-up. Open creates the popup under the lobby's
 * user-interactive panel if needed, then sets the close callback and back handling. It then scans
 * tank, gun and decal data for store items whose unlock level lies in (preLevel, currentLevel].
 * Decal IDs are split into paints and stickers by their first character. Results are listed as
 * tanks, guns, paints, then stickers, and each becomes a tappable UnlockItem row. An empty result
 * closes the user-interactive panel instead of showing the popup.
 */
using System.Collections.Generic;
using UnityEngine;

[NullCheckable]
public class ContentUnlockUI : MonoBehaviour, IPopBackClickHandler
{
	public enum UnlockType
	{
		SPWeapon,
		Paint,
		Sticker,
		Tank,
		None,
	}

	public dfControl Container;

	[SerializeField] dfScrollPanel m_ScrollPanel;
	[SerializeField] dfLabel m_CongratulationLabel;

	[SerializeField] GameObject m_UnlockItemPrefab;
	[SerializeField] GameObject m_NewMarkPrefab;

	static private ContentUnlockUI mInstance = null;
	static public ContentUnlockUI Instance { get { return mInstance; } }


	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		mInstance = null;
	}

	void Start()
	{
		// Places the new-item mark centred horizontally, 10 units below the container's top.
		dfPanel mark = Container.AddPrefab(m_NewMarkPrefab) as dfPanel;
		mark.SetRelativePosition(Container.Size.x / 2f, 10f);
	}

	static private void CreateUnlockInstance()
	{
		IDFControlHost parent = null;

		if (Lobby2.Instance.Panels.UserInteractivePanel != null)
		{
			parent = Lobby2.Instance.Panels.UserInteractivePanel;
		}

		if (parent == null)
		{
			// With no host panel nothing is created, and Open then does nothing.
			return;
		}

		GameObject prefab = Resources.Load("Prefab/UI/ContentUnlock/ContentUnlockUI", typeof(GameObject)) as GameObject;

		if (prefab == null)
		{
			return;
		}

		parent.AddPrefab(prefab);
	}

	static public void Open(int preLevel, int currentLevel)
	{
		if (Instance == null)
		{
			CreateUnlockInstance();
		}

		// CreateUnlockInstance can return without adding anything, so Instance is checked again
		// before use.
		if (Instance != null)
		{
			Lobby2.Instance.SysMenu2.SetCloseCallback(Close);
			PopManager2.Register(Instance.Container, Instance);

			Instance.CheckUnlockItem(preLevel, currentLevel);
		}
	}

	/// <summary>
	/// Rows are destroyed so the next Open starts empty. Returning true reports the close as
	/// handled.
	/// </summary>
	static private bool Close()
	{
		Instance.ClearItem();
		Instance.Container.Hide();

		PopManager2.Remove(Instance);

		return true;
	}

	public bool OnBackClick()
	{
		return Close();
	}

	public void OnClose()
	{
		Lobby2.Instance.SysMenu2.CloseUserInteractive();
	}

	private void ClearItem()
	{
		foreach (dfControl control in m_ScrollPanel.Controls)
		{
            dfPanel item = control as dfPanel;
            Destroy(item.gameObject);
		}
	}

	private void ShowUI()
	{
		Container.Show();

		Lobby2.Instance.SysMenu2.OpenUserInteractivePanel(true);
	}

	private void CheckUnlockItem(int preLevel, int currentLevel)
	{
		// If any of the three data tables has not been loaded, the popup is neither shown nor
		// closed.
		if (GameDataDownloader.TankData == null)
		{
			return;
		}
		if (GameDataDownloader.GunData == null)
		{
			return;
		}
		if (GameDataDownloader.DecalData == null)
		{
			return;
		}

		List<string> unlockList = new List<string>();

		// Levels run from preLevel + 1 to currentLevel inclusive; for example, 3 and 5 check
		// levels 4 and 5, and preLevel >= currentLevel checks none. Looping by level first keeps
		// each category in level order. Tanks match on UnlockVariable.
		for (int level = (preLevel + 1); level <= currentLevel; level++)
		{
			foreach (var item in GameDataDownloader.TankData)
			{
				if (item.Value.Store == 1 && item.Value.UnlockVariable == level)
				{
					unlockList.Add(item.Key);
				}
			}
		}

		for (int level = (preLevel + 1); level <= currentLevel; level++)
		{
			foreach (var item in GameDataDownloader.GunData)
			{
				// Guns match on UnlockLevel rather than UnlockVariable.
				if (item.Value.Store == 1 && item.Value.UnlockLevel == level)
				{
					unlockList.Add(item.Key);
				}
			}
		}

		for (int level = (preLevel + 1); level <= currentLevel; level++)
		{
			foreach (var item in GameDataDownloader.DecalData)
			{
				UnlockType type = GetUnlockType(item.Key);
				if (item.Value.Store == 1 && type == UnlockType.Paint && item.Value.UnlockVariable == level)
				{
					unlockList.Add(item.Key);
				}
			}
		}

		for (int level = (preLevel + 1); level <= currentLevel; level++)
		{
			foreach (var item in GameDataDownloader.DecalData)
			{
				UnlockType type = GetUnlockType(item.Key);
				if (item.Value.Store == 1 && type == UnlockType.Sticker && item.Value.UnlockVariable == level)
				{
					unlockList.Add(item.Key);
				}
			}
		}

		// Rows are added after the container is shown.
		if (unlockList.Count > 0)
		{
			ShowUI();
			UpdateContent(unlockList);
		}
		else
		{
			OnClose();
		}
	}

	private void UpdateContent(List<string> list)
	{
		string contain = dfGuiTools.GetLang("inf115");
		int level = Client.Instance.SessionInfo.Level;
		// The greeting uses the session's current level and its badge text, not the currentLevel
		// passed to Open.
		m_CongratulationLabel.Text = string.Format(contain, level, Ixvirex.CommonTools.GetBadgeLang(level));

		foreach (string Id in list)
		{
			if (string.IsNullOrEmpty(Id))
			{
				continue;
			}

			// The first character maps '4' to SPWeapon, '5' to Paint, '6' to Sticker and '9' to
			// Tank. Any other ID maps to None and gets no row.
			UnlockType Type = GetUnlockType(Id);
			if (Type != UnlockType.None)
			{
				AddContent(Id, Type);
			}
		}
	}

	private UnlockType GetUnlockType(string Id)
	{
		UnlockType type = UnlockType.None;
		char[] chars = Id.ToCharArray();

		switch (chars[0])
		{
			case '4':
				type = UnlockType.SPWeapon;
				break;
			case '5':
				type = UnlockType.Paint;
				break;
			case '6':
				type = UnlockType.Sticker;
				break;
			case '9':
				type = UnlockType.Tank;
				break;
			default:
				break;
		}

		return type;
	}

	private void AddContent(string Id, UnlockType Type)
	{
		dfPanel content = m_ScrollPanel.AddPrefab(m_UnlockItemPrefab) as dfPanel;
		UnlockItem item = content.GetComponent<UnlockItem>();

		if (item != null)
		{
			item.SetNameText(dfGuiTools.GetLang(Id));
			item.LoadIcon(Id);
			item.SetItemType(Type);
		}
	}
}
