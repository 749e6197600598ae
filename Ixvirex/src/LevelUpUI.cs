/*
 * Shows a level-up popup. Initial instantiates the prefab, and its Awake runs during that call: it
 * plays the sound, moves the popup under the UI camera of an open MyGameStatUI, and makes a
 * background click destroy it. Initial then sets the old and new level sprites by name.
 */
using UnityEngine;

public class LevelUpUI : MonoBehaviour {
	const string PREFAB_PATH = "Prefab/Lobby/Result/LevelUpUI";
    const string SFX_PATH = "Sound/Effect/lvlup";

    public static void Initial(int oldLevel, int newLevel) {
        GameObject levelUP = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        LevelUpUI levelUPUI = levelUP.GetComponent<LevelUpUI>();

        // The "00" format pads to two digits, so level 7 becomes "lv_07" and level 12 becomes
        // "lv_12".
        string spriteName = "lv_" + oldLevel.ToString("00");
        levelUPUI.GetSprite(levelUPUI.CurLevel, spriteName);

        spriteName = "lv_" + newLevel.ToString("00");
        levelUPUI.GetSprite(levelUPUI.NewLevel, spriteName);
    }
	
	public UIAnchor Anchor;
	public UISprite CurLevel;
	public UISprite NewLevel;
    public GameObject ContinueBtn;
    public GameObject Background;
	
	// Use this for initialization
	void Awake () {
        if (MonoSingleton<SoundEffectManager>.Instance != null)
        {
            SoundEffectManager.Play(SFX_PATH, Vector3.zero);
        }
		
		MyGameStatUI stat = GameObject.FindObjectOfType<MyGameStatUI>();
		if (stat != null) 
        {
            UICamera cam = NGUITools.FindInParents<UICamera>(stat.gameObject);
            if (cam != null)
            {
                // After reparenting, scale is reset and z is set to -50, which places the popup in
                // front of the stat screen under the same camera.
                this.transform.parent = cam.transform;
                this.transform.localScale = Vector3.one;
                this.transform.localPosition = new Vector3(0, 0, -50);

                this.Anchor.uiCamera = cam.cachedCamera;
            }
		}
			
        // The continue button stays hidden; a click on the background is the only way this code
        // closes the popup.
        ContinueBtn.SetActive(false);
        UIEventListener.Get(Background).onClick += delegate(GameObject go)
        {
            Destroy(this.gameObject);
        };
	}
	
    /// <summary>
    /// Assigns sprite name n only when the sprite's atlas holds it. A null sprite, a null atlas or
    /// an unknown name leaves the prefab's sprite in place.
    /// </summary>
    void GetSprite(UISprite s, string n)
    {
        if (s == null || s.atlas == null)
        {
            return;
        }

        if (s.atlas.GetSprite(n) != null)
        {
            s.spriteName = n;
        }
    }
}
