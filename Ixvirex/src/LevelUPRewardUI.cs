/*
 * Holds the sprite and label references for one level-up reward entry.
 */
using UnityEngine;

public class LevelUPRewardUI : MonoBehaviour {
	public UISprite Default;
	public UISprite ItemTex;
	public UILabel ItemAmount;
	public UILabel ItemName;
}
