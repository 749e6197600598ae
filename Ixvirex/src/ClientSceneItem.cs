/*
 * Shows a placed item by setting its animator's showBool and, on removal, clears it, waits the
 * setting's LifeTime, then returns the item to SceneItemManager. Both paths need the child setting
 * found by the base scan; without it, spawn shows nothing and removal retrieves the item at once.
 */
using System.Collections;
using UnityEngine;

public class ClientSceneItem : ClientSceneItemBase
{
    private static int SHOW_HASH = Animator.StringToHash("showBool");
    public void Initialize(int guid, string itemId, int showType, Vector3 pos)
    {
        mGUID = guid;
        mId = itemId;
        mShowType = showType;
        // Set Pos
        this.transform.position = pos;
        name = string.Format("item[{0}][{1}]", mGUID, mId);
    }

    public void PlaySpawnAnim()
    {
        gameObject.SetActive(true);
        StartCoroutine(CoPlaySpawnAnim());
    }

    IEnumerator CoPlaySpawnAnim()
    {
        yield return StartCoroutine(CoGetSetting());
        if (mSetting != null)
        {
            ShowEnable(true);
        }
    }

    public void PlayRemoveAnim()
    {
        // Stops a pending setting scan so it cannot show the item after removal begins.
        StopAllCoroutines();
        StartCoroutine(CoPlayRemoveAnim());
    }

    IEnumerator CoPlayRemoveAnim()
    {
        if (mSetting != null)
        {
            ShowEnable(false);
            yield return new WaitForSeconds(mSetting.LifeTime);
        }
        SceneItemManager.Instance.Retrieve(this);
    }
    void ShowEnable(bool show)
    {
        mSetting.Ani.SetBool(SHOW_HASH, show);
    }
}
