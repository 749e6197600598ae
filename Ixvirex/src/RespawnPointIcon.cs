/*
 * Minimap icon for one respawn point. ChangeSprite binds the point and sets the sprite. Each
 * frame, Update rebinds the point and turns on the Selectable marker only when the game has a
 * base, the point is on the local team, and its RespawnDelay is below zero. Clicking the icon
 * raises OnSelected with the point and this icon, but only while the marker is active.
 */
using System;
using UnityEngine;


public class RespawnPointIcon : MonoBehaviour
{
    public Action<RespawnPoint, RespawnPointIcon> OnSelected;

    private static readonly string BASE_RED = "miniMap_base_orange";
    private static readonly string BASE_BLUE = "miniMap_base_blue";

    private static readonly string CAMP_RED = "map_icon_key_r";
    private static readonly string CAMP_BLUE = "map_icon_key_b";
    private static readonly string CAMP_WHITE = "map_icon_key";

    public dfSprite MainSprite;
    public GameObject Selectable;
    public GameObject Selected;

    public Transform Trans;
    
    RespawnPoint mRespawnPoint;

    private dfControl mThePage;

    private void Awake()
    {
        Trans = transform;
        mThePage = GetComponent<dfControl>();
    }

    private void Start()
    {
        // The handler is attached in Start because mThePage is looked up in Awake.
        mThePage.Click += (df, e) =>
        {
	        if (OnSelected != null &&
	            mRespawnPoint != null &&
	            Selectable.activeInHierarchy)
	        {
	            OnSelected(mRespawnPoint, this);
	        }
        };
    }

    private void Update()
    {
        ChangeSprite(mRespawnPoint);
        if (!mRespawnPoint) { return; }

        // A RespawnDelay of zero or more keeps the point unselectable.
        bool selectable = MainGame.HasBase && mRespawnPoint.TeamID == MainGame.TeamID && mRespawnPoint.RespawnDelay < 0;

        // If a point that was selectable and selected becomes unavailable, OnSelected(null, null)
        // tells the listener to drop the selection before the marker is turned off.
        if (Selectable.activeSelf &&
            !selectable &&
            Selected.activeSelf &&
            OnSelected != null)
        {
            OnSelected(null, null);
        }

        Selectable.SetActive(selectable);
    }

    private void OnDestroy()
    {
        // Dropping the listener stops callbacks into an owner that may already be gone.
        OnSelected = null;
    }

    public void ChangeSprite(RespawnPoint respawnPoint)
    {
        mRespawnPoint = respawnPoint;
        MainSprite.SpriteName = CAMP_WHITE;
    }
}
