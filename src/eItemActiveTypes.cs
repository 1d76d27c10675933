/// <summary>
/// Five active item kinds numbered 0 to 4, so COUNT equals five.
/// </summary>
public enum eItemActiveTypes
{
	Weapon,
	Spell,
	Prayer,
	Unique,
	Skill,
	COUNT
}
