/*
 * Exposes a panel's visibility as one property.
 */
using UnityEngine;

public class UIContainer : MonoBehaviour
{
	public dfPanel Container;

    public bool IsVisible
    {
        set { Container.IsVisible = value; }
        get { return Container.IsVisible; }
    }
}
