/*
 * Value-type record of one hero's class, id, name, level, dungeon, monster cause, status effect
 * and numeric tallies, with no behaviour of its own.
 */
using UnityEngine;

public struct DeadHeroData
{
	public HeroDatabase.eHeroesClasses Class;

	public int HeroId;

	public string Name;

	public int Level;

	public int KnockoutBattle;

	public int Kills;

	public DungeonRegistry.eDungeons Dungeon;

	public MonsterDatabase.MonsterId Cause;

	public eStatusEffects Status;

	public int Damage;

	public int DamageTaken;

	public int Healing;

	public int Deaths;

	public int SkillsUsed;

	public int Gold;

	public int Experience;
}
