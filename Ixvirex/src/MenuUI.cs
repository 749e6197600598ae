/*
 * Shows a centred settings panel where the player sets a name and either hosts or joins a game.
 * Start makes sure a GameFlowMgr exists, because OnGUI reads its Instance every frame. Start also
 * loads the saved scene into the shared static Scene. Both buttons pass the address, the fixed
 * port and Scene to LevelLoader.LazyLoad.
 */
using UnityEngine;

public class MenuUI : MonoBehaviour 
{
	/// <summary>
	/// Start overwrites this from the PlayerPrefs key "scene", and "S002" is used when that key is
	/// missing.
	/// </summary>
	public static string Scene	= "S002"; // Default
	private string mServerAddress;
	private int mServerPort;
	
	// Use this for initialization
	void Start () 
	{
		// OnGUI dereferences GameFlowMgr.Instance.PlayerName, so the prefab is created here when
		// no instance exists yet.
		if (GameFlowMgr.Instance == null)
		{
			Instantiate(Resources.Load("Prefab/GameFlowMgr"));
		}
		
		AssetLibrary.RemoveAll();

		Scene = PlayerPrefs.GetString("scene", "S002");

		mServerAddress = Network.player.ipAddress;
		mServerPort = 12345;
	}

	/// <summary>
	/// Only Start Server clears this, and from then on OnGUI returns at once, while Connect leaves
	/// the panel drawn.
	/// </summary>
	bool drawGUI=true;
    void OnGUI() 
    {
    	if (!drawGUI)
    	{
    		return;
    	}
		
		int bigButtonSize	= 40;
		// GUI.skin is shared by all OnGUI code, so the old font sizes are saved here and restored
		// after EndGroup.
		int oldButtonGUISize= GUI.skin.button.fontSize;
		int oldLabelGUISize	= GUI.skin.label.fontSize;
		int oldBoxGUISize	= GUI.skin.box.fontSize;
		GUI.skin.button.fontSize	= bigButtonSize;
		GUI.skin.label.fontSize		= bigButtonSize;
		GUI.skin.box.fontSize		= bigButtonSize;
		
    	// The group covers the middle half of the screen, so at 1280x720 it starts at (320,180)
    	// and is 640x360; the child rects inside are relative to that corner.
    	Rect viewRect = new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2);
        GUI.BeginGroup(viewRect);
        	GUI.Box(new Rect(0, 0, Screen.width / 2, Screen.height / 2), "Setting");
        	
        	GameFlowMgr.Instance.PlayerName = GUI.TextField (new Rect (20, 80, 128, 32), GameFlowMgr.Instance.PlayerName);
        	if (GUI.Button (new Rect (20, 120, Screen.width / 2 - 40, 32), "Start Server")) 
        	{
        		drawGUI = false;
        		// Hosting passes an empty address, while Connect passes the address typed in the
        		// field.
        		LevelLoader.LazyLoad(string.Empty, mServerPort, Scene);
			}
			
			mServerAddress = GUI.TextField (new Rect (20, 180, 128, 32), mServerAddress);
			if (GUI.Button (new Rect (20, 220, Screen.width / 2 - 40, 32), "Connect")) 
			{
				LevelLoader.LazyLoad(mServerAddress, mServerPort, Scene);
			}

        GUI.EndGroup();
        
        GUI.skin.button.fontSize = oldButtonGUISize;
        GUI.skin.label.fontSize = oldLabelGUISize;
        GUI.skin.box.fontSize = oldBoxGUISize;
    }		
}
