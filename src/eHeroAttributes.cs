/// <summary>
/// Five hero attributes numbered 0 to 4, so COUNT equals five.
/// </summary>
public enum eHeroAttributes
{
	LIF,
	STR,
	DEX,
	INT,
	FAI,
	COUNT
}
