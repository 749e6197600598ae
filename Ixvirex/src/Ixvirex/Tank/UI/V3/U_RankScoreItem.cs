/*
 * Fills one score row. Refresh writes the score as an integer and the date as month/day, so 5
 * March shows "03/05".
 */
namespace Ixvirex.Tank.UI.V3
{
    public class U_RankScoreItem : UGUIContainer
    {
        public UnityEngine.UI.Text Date;
        public UnityEngine.UI.Text Score;

        public void Refresh(System.DateTime time, int score)
        {
            this.Score.text = score.ToString();
            this.Date.text = time.ToString("MM/dd");
        }
    }
}
