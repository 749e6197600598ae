/*
 * Holds an item's ID, GUID and show type; only subclasses can set them.
 */
using UnityEngine;

public class SceneItem : MonoBehaviour
{
    protected string mId;
    protected int mGUID;
    protected int mShowType;

    public string Id { get { return mId; } }
    public int GUID { get { return mGUID; } }
    public int ShowType { get { return mShowType; } }
}
