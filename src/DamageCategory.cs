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
	Wand,
	// Attack and target ranges, read from the item and monster tables.
	Melee,
	Ranged,
	Magic,
	Pierce,
	Random,
	Single,
	RandomOfTwo,
	RandomOfThree,
	FrontPair,
	AllHeroes,
	Self,
	RandomAlly,
	AllAllies,
	Front,
	FrontTwo,
	FrontHeavy,
	Back,
	AnyEnemy,
	AllEnemies,
	AnyHero,
	AoE,
	TargetAura,
	BouncingTargetAura,
	Segment,
	Column,
	Row,
	All,
	Ally_Self,
	Ally_Single,
	Ally_Group,
	// Encounter kinds that are not regular encounters.
	Boss,
	Elite,
	Ambush,
	/// <summary>
	/// An enemy attack on one hero; EnemyTargetSelector treats it as the default category.
	/// </summary>
	SingleTarget = None
}
