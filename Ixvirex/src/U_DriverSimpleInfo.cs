/*
 * Draws one slot in the profile's driver list, either a driver or an empty placeholder. Refresh
 * sets IsOpen, so MyStateUI2's pool treats the slot as taken until the next redraw releases it.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_DriverSimpleInfo : MonoBehaviour
{
    public RectTransform Container;

    [AutoReference]
    public Image DriverEmpty;
    [AutoReference]
    public RectTransform StarList;
    [AutoReference]
    public Text LevelLabel;
    [AutoReference]
    public uGUILoadDriverFigure DriverImage;
    [AutoReference]
    public Image Frame_Star;
    [AutoReference]
    public Image Frame_BG;
    public bool IsOpen;

    public Driver RefDriver;

    public void Refresh(Driver driver)
    {
        RefDriver = driver;
        IsOpen = true;
        uGUITools.SetActive(Container, true);
        if (driver != null)
        {
            DriverEmpty.enabled = false;
            LevelLabel.enabled = true;
            DriverImage.DriverImage.enabled = true;
            uGUITools.SetActive(StarList, true);
            // Level is shown one higher than stored: a Level of 4 reads LV.5.
            this.LevelLabel.text = string.Format("LV.{0}", driver.Level + 1);
            uGUITools.SetStar(StarList, driver.Element.Rank);
            uGUITools.SetDriverFrame_Star(Frame_Star, driver.Element.Rank);
            uGUITools.SetDriverFrame_StarBG(Frame_BG, driver.Element.Rank);
            // The figure is loaded by driver id at 150 by 190.
            DriverImage.LoadFigure(driver.Id, new Vector2(150, 190), null);
        }
        else
        {
            // Empty slots use the rank-1 frame and hide the level, figure and stars.
            uGUITools.SetDriverFrame_Star(Frame_Star, 1);
            uGUITools.SetDriverFrame_StarBG(Frame_BG, 1);
            DriverEmpty.enabled = true;
            LevelLabel.enabled = false;
            DriverImage.DriverImage.enabled = false;
            uGUITools.SetActive(StarList, false);
        }
    }
}
