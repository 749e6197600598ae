/*
 * One selectable scheme in the payment list. It shows the "pic_" sprite for its icon key and
 * raises SelectedIndexChanged with its index when its panel is clicked.
 */
using UnityEngine;
using Ixvirex;

/// <summary>
/// 儲值選項
/// </summary>
public class PayItem : MonoBehaviour
{
    [SerializeField]
    private dfPanel m_SelfPanel;
    [SerializeField]
    private dfSprite m_Icon;

    public event PropertyChangedEventHandler<int> SelectedIndexChanged;

    public int Index { get; private set; }

    private void Awake()
    {
        m_SelfPanel.Click += OnItemSelected;
    }

    private void OnDestroy()
    {
        m_SelfPanel.Click -= OnItemSelected;
    }

    /// <summary>
    /// index must be within PaymentIconItems; SetParam must run before a click so Index is
    /// meaningful.
    /// </summary>
    public void SetParam(int index)
    {
        Index = index;
        m_Icon.SpriteName = string.Format("pic_{0}", IapDatabase.PaymentIconItems[Index]);
        m_Icon.MakePixelPerfect(false);
    }

    private void OnItemSelected(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if(SelectedIndexChanged != null)
        {
            SelectedIndexChanged(control, Index);
        }
    }
}
