/*
 * Writes a title and a score string into the two labels of one result row.
 */
using UnityEngine;

public class ResultItem : MonoBehaviour {

    public dfLabel TitieLabel;

    public dfLabel ScoreLabel;

	public void WriteLabel (string title, string score)
	{
	    TitieLabel.Text = title;

        ScoreLabel.Text = score;

	}
	

}
