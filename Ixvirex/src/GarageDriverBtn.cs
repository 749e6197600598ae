/*
 * Shows one slot of a driver list inside a masked button: the driver's figure when the index is
 * inside the list, otherwise an empty placeholder. Clicking the button plays a click sound and
 * opens the driver selection UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Mask))]
public class GarageDriverBtn : MonoBehaviour 
{
    public Button DriverBtn;
    public uGUILoadDriverFigure DriverFigure;
    public GameObject EmptyObject;

	void Start () 
    {
        DriverBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                Ixvirex.Tank.UI.V3.SelectTankDriversUI.OpenUI();
            });
	}
	
    public void Refresh(List<Driver> drivers, int index, Vector2 size )
    {
        Canvas.ForceUpdateCanvases();

        // An index at or past the end of the list hides the figure image and shows EmptyObject.
        if (index < drivers.Count)
        {
            DriverFigure.LoadFigure(drivers[index].Id, size, (rectTrans, image) =>
                {
                    RectTransform t = rectTrans;
                    rectTrans.anchorMin = rectTrans.anchorMax = rectTrans.pivot = new Vector2(0.5f, 1f);
                    rectTrans.anchoredPosition = Vector2.zero;
                    Vector2 m = (DriverBtn.transform as RectTransform).sizeDelta;
                    // Fits the figure to the button width and keeps the source aspect ratio: a
                    // 200x300 size on a 100-wide button gives a height of 150.
                    rectTrans.sizeDelta = new Vector2(m.x, size.y / size.x * m.x);
                });
            EmptyObject.SetActive(false);
        }
        else
        {
            DriverFigure.DriverImage.enabled = false;
            EmptyObject.SetActive(true);
        }
    }
}
