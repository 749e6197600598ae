/*
 * A popup list of payment schemes. It starts hidden, and opening it hides the lobby's close
 * button. Picking an item closes the list, restores that button and passes the index on.
 */
using Ixvirex;
using UnityEngine;

public class PaymentOption : MonoBehaviour
{
    [SerializeField]
    private GameObject m_ItemPrefab;
    [SerializeField]
    private dfPanel m_SelfPanel;
    [SerializeField]
    private dfScrollPanel m_ScrollPanel;

    public event PropertyChangedEventHandler<int> SelectedIndexChanged;

    /// <summary>
    /// Always 0, so the first scheme is the one selected at start.
    /// </summary>
    public int PaymentIndex { get { return 0; } }

    private void Awake()
    {
        ClosePanel();
    }

    public void OpenPanel()
    {
        Lobby2.UserInteractivePanelCloseBtnShow(false);
        m_SelfPanel.Show();
    }

    private void ClosePanel()
    {
        Lobby2.UserInteractivePanelCloseBtnShow(true);
        m_SelfPanel.Hide();
    }

    /// <summary>
    /// Each call adds one PayItem per icon key without clearing earlier items.
    /// </summary>
    public void CreateItems()
    {
        var items = IapDatabase.PaymentIconItems;
        for (int i = 0; i < items.Length; i++)
        {
            var item = m_ScrollPanel.AddPrefab(m_ItemPrefab);
            var pi = item.GetComponent<PayItem>();
            pi.SetParam(i);
            pi.SelectedIndexChanged += OnSelectedIndexChanged;
        }
    }

    private void OnSelectedIndexChanged(dfControl control, int index)
    {
        // Closes first so the lobby close button is back before listeners react.
        ClosePanel();
        SendSelectedIndex(control, index);
    }

    private void SendSelectedIndex(dfControl control, int index)
    {
        if (SelectedIndexChanged != null) { SelectedIndexChanged(control, index); }
    }
}
