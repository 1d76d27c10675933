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
	COUNT
}
