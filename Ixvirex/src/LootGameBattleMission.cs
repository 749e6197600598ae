/// <summary>
/// One mission of a loot battle in the result's performance list: its i18n text key (a {0} in
/// it takes Num when Num is above 0) and whether the player completed it.
/// </summary>
public class LootGameBattleMission
{
	public string Msg;
	public int Num;
	public bool Completed;
}
