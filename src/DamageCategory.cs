public enum DamageCategory
{
	/// <summary>
	/// None is 0, the value an unset field holds.
	/// </summary>
	None,
	Sword,
	Shield,
	Bow,
	Staff,
	Axe,
	Mace,
	Dagger,
	Wand
}
