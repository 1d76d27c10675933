/// <summary>
/// Three passive kinds, so COUNT is three, and None sits after it.
/// </summary>
public enum eItemPassiveTypes
{
	Body,
	Head,
	Trinket,
	COUNT,
	None
}
