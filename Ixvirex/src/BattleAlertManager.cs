using UnityEngine;

/// <summary>
/// The DFGUI battle alerts of the player's own tank: the name of a buff just applied, shown for
/// BUFF_ALERT_TIME seconds, and, while the tank stands in a camp, the camp's capture progress.
/// </summary>
public class BattleAlertManager : MonoBehaviour
{
    private const float BUFF_ALERT_TIME = 2f;

    public static BattleAlertManager Instance { get; private set; }

    public dfLabel BuffAlertLabel;
    public dfPanel CapturePanel;
    public dfLabel CaptureLabel;

    private Camp mCaptureCamp;
    private float mBuffAlertTimer;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Update()
    {
        if (mBuffAlertTimer > 0f)
        {
            mBuffAlertTimer -= Time.deltaTime;
            if (mBuffAlertTimer <= 0f)
                BuffAlertLabel.Hide();
        }

        if (mCaptureCamp != null)
            CaptureLabel.Text = Mathf.RoundToInt(mCaptureCamp.Ratio * 100f) + "%";
    }

    public void ShowBuffAlert(BuffData buff)
    {
        BuffAlertLabel.Text = Localization2.Localize(buff.Id);
        BuffAlertLabel.Show();
        mBuffAlertTimer = BUFF_ALERT_TIME;
    }

    /// <summary>
    /// position is where the camp stands; the panel keeps its place on the HUD.
    /// </summary>
    public void StartCaptureCamp(Camp camp, Vector3 position)
    {
        mCaptureCamp = camp;
        CapturePanel.Show();
    }

    public void StopCaptureCamp()
    {
        mCaptureCamp = null;
        CapturePanel.Hide();
    }
}
