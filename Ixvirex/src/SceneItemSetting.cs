/*
 * Per-item animator, and the seconds removal waits before retrieving the item.
 */
using UnityEngine;

public class SceneItemSetting : MonoBehaviour
{
    public Animator Ani;
    public float LifeTime = 1f;
}
