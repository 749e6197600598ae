/*
 * Tags a shop menu entry with its tank category.
 */
using UnityEngine;

public class ShopMenuItem : MonoBehaviour {

	public enum ButtonType
	{
		/// <summary>
		/// The values are explicit: NewArrival is 5 even though it is listed first.
		/// </summary>
		NewArrival = 5,
		Light = 1,
		Mid = 2,
		Heavy = 3,
		Destroyer = 4
	}

	public ShopMenuItem.ButtonType Type;
}
