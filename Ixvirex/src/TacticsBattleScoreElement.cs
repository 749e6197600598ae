/*
 * Serializable data record pairing a title with an integer score.
 */
using System;

[Serializable]
public class TacticsBattleScoreElement : Element
{
    public string Title;
    public int Score;

    public TacticsBattleScoreElement()
    {
    }
}
