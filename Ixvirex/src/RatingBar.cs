/*
 * Shows a rating as stars: the first num sprites are full and the rest empty, so a num of zero or
 * below leaves all of them empty.
 */
using UnityEngine;

public class RatingBar : MonoBehaviour
{
	private const string STAR_FULL = "icon_star_full";
	private const string STAR_NULL = "icon_star_null";

	[SerializeField] private dfSprite[] m_Stars;

	public void SetRating(int num)
	{
		for (int i = 0; i < m_Stars.Length; ++i)
		{
			var star = m_Stars[i];
			star.SpriteName = i < num ? STAR_FULL : STAR_NULL;
		}
	}
}
