/*
 * Editable asset holding main and skin tint colors with their gain multipliers.
 */
using UnityEngine;
public class TankColor : ScriptableObject 
{
	public Color MainColor	=	Color.white;
	public Color SkinColor	= new Color(0.392156869f, 0.392156869f, 0.392156869f);
	public float MainColorGain = 1.0f;
	public float SkinColorGain = 1.0f;
}
