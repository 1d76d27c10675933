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
	AllAllies,
	Front,
	FrontTwo,
	FrontHeavy,
	Back,
	AnyEnemy,
	AllEnemies,
	AnyHero,
	BouncingTargetAura,
	Ally_Self,
	// Other names the files give the same ranges.
	Segment = FrontTwo,
	Column = AnyEnemy,
	Row = Back,
	All = AllEnemies,
	TargetAura = AllEnemies,
	Ally_Single = AnyHero,
	RandomAlly = AnyHero,
	Ally_Group = AllHeroes,
	AoE = AllHeroes,
	// The ranges that help their targets rather than damage them (GameSession.IsRegularEncounter).
	Boss = AnyHero,
	Elite = AllHeroes,
	Ambush = Self,
	/// <summary>
	/// An enemy attack on one hero; EnemyTargetSelector treats it as the default category.
	/// </summary>
	SingleTarget = None
}
