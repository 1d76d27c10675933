/// <summary>
/// Two damage kinds, where Physical is 0 and Magical is 1.
/// </summary>
public enum eDamageTypes
{
	Physical,
	Magical
}
