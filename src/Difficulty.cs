public enum Difficulty
{
	/// <summary>
	/// Empty is 0, the value of an unset field. COUNT is 8.
	/// </summary>
	Empty,
	Head,
	Chest,
	Hands,
	Legs,
	Feet,
	Ring,
	Amulet,
	COUNT,
	// The rooms of a dungeon run: the seven layout rooms are 0 to 6 (DungeonLayout.GetRoom uses
	// the value as an index) and the eighth room, 7, is the boss.
	Room1 = Empty,
	First = Empty,
	Easy = Empty,
	Room8 = Amulet,
	Boss = Amulet
}
