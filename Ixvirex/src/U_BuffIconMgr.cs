using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The buff icons of the player's own tank on the uGUI HUD: one icon per buff, its time mask
/// running down over the buff's effect time; icons are kept for reuse when a buff ends. The
/// icons ("icon_" + buff id) come from the icon bundle.
/// </summary>
public class U_BuffIconMgr : UGUISingleton<U_BuffIconMgr>
{
    public GameObject BuffIconPrefab;

    private List<BuffIcon> mIcons = new List<BuffIcon>();

    /// <summary>
    /// A buff already shown restarts its mask; effectTime 0 means a buff without end.
    /// </summary>
    public void AddBuff(string buffId, float remainTime, float effectTime)
    {
        BuffIcon icon = mIcons.Find(i => i.BuffID == buffId);
        if (icon == null)
            icon = mIcons.Find(i => !i.gameObject.activeSelf);
        if (icon == null)
        {
            icon = uGUITools.AddPrefab(RectTrans, BuffIconPrefab).GetComponent<BuffIcon>();
            mIcons.Add(icon);
        }

        icon.gameObject.SetActive(true);
        icon.StopAllCoroutines();
        icon.BuffID = buffId;
        icon.StartCoroutine(GetBuffIcon(icon.Icon, "icon_" + buffId));
        icon.TimeMask.fillAmount = 0f;
        if (effectTime > 0f)
            icon.StartCoroutine(RunTimeMask(icon, remainTime, effectTime));
    }

    public void CloseBuffID(string buffId)
    {
        BuffIcon icon = mIcons.Find(i => i.BuffID == buffId);
        if (icon != null)
        {
            icon.StopAllCoroutines();
            icon.BuffID = string.Empty;
            icon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the named icon from the icon bundle into the image; the image is hidden while none is
    /// found.
    /// </summary>
    public static IEnumerator GetBuffIcon(Image image, string iconName)
    {
        AssetLoader.csBundleUnit unit = AssetLoader.Instance.LoadIcon(iconName);
        if (!unit.IsDone)
            yield return unit.WaitForLoading();

        Sprite sprite = unit.Target != null ? unit.Target.LoadAsset(iconName, typeof(Sprite)) as Sprite : null;
        if (image != null)
        {
            image.overrideSprite = sprite;
            image.enabled = sprite != null;
        }
    }

    /// <summary>
    /// The mask fills as the buff runs out: empty at full time, full at its end.
    /// </summary>
    private static IEnumerator RunTimeMask(BuffIcon icon, float remainTime, float effectTime)
    {
        while (remainTime > 0f)
        {
            icon.TimeMask.fillAmount = 1f - remainTime / effectTime;
            yield return null;
            remainTime -= Time.deltaTime;
        }
        icon.TimeMask.fillAmount = 1f;
    }
}
