/*
 * Builds the invite popup on demand inside the lobby's user-interactive panel, holding the invite
 * pages under a tab strip. Open shows the popup, brings it to the front and registers it with
 * PopManager2, returning Close; both Close and the back press hide it and unregister it.
 */
using System;
using UnityEngine;
using Ixvirex;

public class InviteUI : MonoBehaviour, IPopBackClickHandler
{
	#region Inspector Variable
	[SerializeField] private dfPanel m_SelfPanel;
	[SerializeField] private dfTabstrip m_Tabstrip;
    #endregion
	
    #region Custom Variable
    private static InviteUI mInstance = null;
    /// <summary>
    /// mInstance is set only by Awake, so when the lobby host or the prefab is missing, the getter
    /// leaves it null and Open returns null.
    /// </summary>
    public static InviteUI Instance
    {
        get{
            if(mInstance == null)
                InstanceUI();
            return mInstance;
        }
        private set{
            mInstance = value;
        }
    }
    #endregion

    #region public - function

    public static Func<bool> Open()
    {
        if (InviteUI.Instance != null)
		{
			InviteUI.Instance.Show(true);
			return Close;
		}
        return null;
    }
    
    public bool OnBackClick()
    {
        return Close();
    }
    #endregion

    #region private - function

    private static bool Close()
    {
        InviteUI.Instance.Show(false);
        return true;
    }

    private static void InstanceUI()
    {
		dfPanel dfControlHost = null;
		if(Lobby2.Instance != null)
			dfControlHost = Lobby2.Instance.Panels.UserInteractivePanel;
		
		if (dfControlHost == null)
		{
			return;
		}
		
		GameObject prefab = Resources.Load("Prefab/InviteUI/InviteUI", typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			return;
		}
		
		dfControlHost.AddPrefab(prefab);
	}
	#endregion

    #region MonoBehaviour
    void Awake()
    {
        InviteUI.Instance = this;
    }

    void Start()
    {
        // Start runs once after Awake, so the first tab is selected only on creation; later opens
        // keep whichever tab was last chosen.
        this.m_Tabstrip.SelectedIndex = 0;
    }

    void OnDestroy()
    {
        InviteUI.Instance = null;
    }
	#endregion
	
    private void Show(bool visible)
    {
        this.m_SelfPanel.IsVisible = visible;
		if(visible)
		{
			this.m_SelfPanel.BringToFront();
			PopManager2.Register(this.m_SelfPanel, this);
		}
		else
		{
			PopManager2.Remove(this);
		}
    }
}
