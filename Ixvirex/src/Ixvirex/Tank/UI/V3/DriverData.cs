/*
 * Holds one driver's card data, which RecruitCardUGUI.SetParam reads to fill a card.
 */
namespace Ixvirex.Tank.UI.V3
{
  public class DriverData
  {
    public bool IsNew;
    public string Id = string.Empty;
    public string Title = string.Empty;
    public string Name = string.Empty;
    public int Rating = 1;
  }

}
