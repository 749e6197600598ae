/*
 * One flag entry in the nation selector's list. Initial sets the flag and name and clears the
 * highlight. A click clears the highlight on every U_NationButton under the same parent and then
 * sets its own, so one entry stays highlighted for the confirm button to find.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_NationButton : UGUIContainer
{
    public Image Flag;
    public Image HighlightBox;
    public Image HighlightTick;
    public Text FlagText;

    private Button mButton;
    public int ZOrder
    {
        set
        {
            // Order within the scroll content follows the index in the region's list.
            mButton.transform.SetSiblingIndex(value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        mButton = GetComponent<Button>();
    }

    void Start()
    {
        mButton.onClick.AddListener(() =>
        {
            foreach (U_NationButton other in mButton.transform.parent.GetComponentsInChildren<U_NationButton>())
            {
                other.DeSelect();
            }
            this.Select();
        });
    }

    public void Initial(NationInfo info)
    {
        this.Initial(info.Flag, info.Name);
    }

    public void Initial(string flag, string nationName)
    {
        UGUISpriteTool.ChangerSprite(Flag, flag);
        // Sprite names carry .png; when the applied sprite is not named flag.png, the FLAG_OTHERS
        // flag is used instead.
        if (Flag.sprite.name != flag + ".png")
        {
            UGUISpriteTool.ChangerSprite(Flag, NationInfo.FLAG_OTHERS);
        }
        FlagText.text = nationName;
        HighlightBox.enabled = false;
        HighlightTick.enabled = false;
    }

    private void DeSelect()
    {
        HighlightBox.enabled = false;
        HighlightTick.enabled = false;
    }

    private void Select()
    {
        SoundMgr.ClickSound();
        HighlightBox.enabled = true;
        HighlightTick.enabled = true;
    }
}
