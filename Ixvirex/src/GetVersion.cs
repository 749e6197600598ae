using UnityEngine.UI;

/// <summary>
/// Get version. 顯示遊戲的Hash Version
/// </summary>
public class GetVersion : UnityEngine.MonoBehaviour
{
	public Text Version;
	
	void Start()
	{
		// Text comes from Platform.getAppVersion when the object starts and is not updated later.
		Version.text = Platform.getAppVersion();
	}
}
