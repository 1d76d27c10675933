/// <summary>
/// Three item kinds, Active, Passive and Potion, numbered 0 to 2.
/// </summary>
public enum eItemTypes
{
	Active,
	Passive,
	Potion
}
