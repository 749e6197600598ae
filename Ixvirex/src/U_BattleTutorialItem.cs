/// <summary>
/// Describes one tutorial step: its UI target, message key, and button, save and arrow options.
/// </summary>
public class U_BattleTutorialItem
{
    public UnityEngine.RectTransform RectTrans;
    public string Msg = string.Empty;
    public bool IsButtonCheck;
    public string SaveInEnd = string.Empty;
    public bool HasArrow;
    public float ArrowRotate;
}
