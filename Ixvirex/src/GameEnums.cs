using System.Collections.Generic;

/// <summary>
/// The server's match modes, as sent in judge_ready and friend_room_open and stored as GAME_MODE
/// for auto_join: team match 0, death match 1, bloody battle 3 (the numbers the mode buttons send).
/// </summary>
public enum GameMode
{
	Destroy = 0,
	Normal = Destroy,
	Melee = 1,
	CampOnly = 2,
	BloodyBattle = 3,
	BaseAndCamp = 4,
	LootGame = 5,
	Loot_Game = LootGame,
	GvG = 6,
	T2V2 = 7,
	T2V2V2 = 8
}

/// <summary>The sixth judge_ready value: a normal match or a newbie level.</summary>
public enum GameType
{
	Normal = 0,
	Level_1 = 1,
	Level_2 = 2,
	Level_3 = 3
}

/// <summary>Chat channels as the server numbers them (ChatManager sends World 0, Legion 1).</summary>
public enum Channel
{
	Error = -1,
	World = 0,
	Legion = 1
}

/// <summary>What an announcement's button leads to; the second value of an announcement.</summary>
public enum AnnounceType
{
	None = 0,
	Normal = 1,
	Income = 2,
	Store = 3,
	Setting = 4,
	Vip = 5,
	OutLint = 6,
	PlayNow = 7,
	Garage = 8,
	Decal = 9,
	Paint = 10,
	SpWepaon = 11,
	Iap = 12,
	Active = 13,
	AutoJoin = 14,
	Link = 15
}

/// <summary>session_status codes (Client.SessionStatusCode is an int).</summary>
public static class SessionStatusCode
{
	public const int Noob = 2;
	public const int GameServerCrashed = 4;
	public const int MatchServerCrashed = 5;
}

/// <summary>connect_info and session_status results, as the login screens read them.</summary>
public enum emErrorCode
{
	SUCCESS = 1,
	FB_IS_EMPTY = 2,
	IN_TOURNAMENT = 2,
	FB_IS_EMPTY_AND_IN_TOURNAMENT = 2,
	UDID_AND_FB_ERROR = 3,
	MAINTENANCE = 9
}

/// <summary>Results of the garage commands (compared with the int result).</summary>
public static class SocketResult
{
	public const int Success = 1;
	public const int Designate = 2;
}

public enum ResultCode
{
	SUC = 1
}

public enum ReturnCode
{
	Success = 1
}

/// <summary>Sub-weapon kinds, numbered as the sub-weapon table's type.</summary>
public enum SpAttackType
{
	Landmine = 1,
	Smoke = 2,
	Grenade = 3,
	Sticky = 4,
	EMI = 5,
	Frozen = 6,
	Fire = 7,
	Contain = 8
}

/// <summary>Power-up item effects; the first two are the ones dropped at random.</summary>
public enum PowerUpEffect
{
	Heal = 0,
	Regeneration = 1,
	CollectItem = 2
}

/// <summary>Main gun kinds, the "type" of a gun's data.</summary>
public enum TankWeaponType
{
	TypeDirect = 0,
	TypeTraverse = 1,
	TypeObserved = 2
}

/// <summary>
/// Upgradable parts beyond the four tank parts (TankComponent 1 to 4), numbered as do_strengthen
/// sends them: the sub-weapon is part 5 under both names (TankComponent.SubWeapon, SessionInfo.ClearStrengthenData).
/// </summary>
public enum emTankComponent
{
	SubWeapon = 5,
	Gun2 = 5
}

public static class Define
{
	public enum LoginResult
	{
		OK = 1
	}
}

/// <summary>Tutorial step codes that screens hand to TeachManager.StepEndGoNext.</summary>
public static class GuideStep
{
	public const int GarageBuySubWeapon = 101;
	public const int GarageBuySubWeaponButton = 102;
	public const int AC_CLICK_LOOTGAME_ENEMY = 201;
	public const int AC_CLICK_LOOTGAME_FRIEND = 202;
}

public enum InboxTypeEnum
{
	ITEM = 1
}

public interface IBuffCsv
{
	Dictionary<string, BuffElement> BuffData { get; }
}

/// <summary>A panel that closes on the back key; OnBackClick returns whether it handled it.</summary>
public interface IBackClickHandler
{
	bool OnBackClick();
}

/// <summary>A tank's designate value: the tank that goes to battle, or one at rest (GarageSpecGroup toggles 1 and 0).</summary>
public enum DesignateState
{
	Rest = 0,
	Battle = 1
}

/// <summary>Inbox attachment types, as InboxTable's Type: 11 is the item whose contents can be shown, 1 a prop.</summary>
public enum AttachType
{
	Prop = 1,
	Item = 11
}

/// <summary>session_status code of a new player (Client.SessionStatusCode).</summary>
public enum ACHIEVEMENT_STATUS
{
	NEWBIE = SessionStatusCode.Noob
}

/// <summary>session_status code of a player who must play the tutorial battle.</summary>
public enum TrainingMode
{
	Tutorial = SessionStatusCode.Noob
}

/// <summary>Chat pages ChatManager.Open opens: the friend's chat is the first page.</summary>
public static class ContainmentTips
{
	public const int Friend = 0;
}

/// <summary>A special weapon's store: VIP weapons are not sold in the garage (StoreItemExtension keeps store 3 only once owned).</summary>
public enum emGunStore
{
	VIP = 3
}

/// <summary>The status of a tactics battle point (TacticsBattlePointData.RefreshByStrongHoldInfo): 1 is active.</summary>
public enum EPointState
{
	Calculating = 2,
	InCatpure = 3,
	Occupying = 4,
	Rest = 5
}

/// <summary>A tactics team by its "group": 1 is East, drawn blue; the other side is West, drawn red.</summary>
public enum ETeam
{
	Blue = 1,
	Red = 2
}

/// <summary>Effect types of a tactics ground, in the order of their texts war002 to war005.</summary>
public static class TrpGroundData
{
	public const int TYPE_MOVE_EFFECT = 1;
	public const int TYPE_DEFENSE_EFFECT = 2;
	public const int TYPE_ATTACK_EFFECT = 3;
	public const int TYPE_ATTACK_RANGE_EFFECT = 4;
}
