/*
 * Treats the text typed into the sibling Text component as a key and, in Awake, replaces it with
 * the string returned by Localization2.Localize.
 */
using UnityEngine;

namespace UnityEngine.UI
{
[AddComponentMenu("UI/Extension/Localizer/TextLocalizer")]
public class TextLocalizer : BaseLocalizer
{
    private Text mText;
    protected override string localizationKey
    {
        // Empty when no Text component was found.
        get { return mText? mText.text : string.Empty; }
    }

    protected override void Awake()
    {
        if((mText = GetComponent<Text>())) mText.text = Localization2.Localize(localizationKey);
    }
}
}
