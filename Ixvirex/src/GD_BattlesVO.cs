using UnityEngine;

/// <summary>
/// One kill or chat line of the battle message list: killer, killed (optional) and icon.
/// </summary>
public class GD_BattlesVO
{
    public GD_BattleMessageVO killer;
    public GD_BattleMessageVO killed;
    public string icon = string.Empty;

    public class GD_BattleMessageVO
    {
        public string Text;
        public Color TextColor;

        public GD_BattleMessageVO(string text, Color color)
        {
            Text = text;
            TextColor = color;
        }
    }
}
