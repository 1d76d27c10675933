/// <summary>
/// Six hero values numbered 0 to 5, with no COUNT member.
/// </summary>
public enum eHeroValues
{
	PWR,
	ACC,
	MAG,
	SPR,
	DefPhy,
	DefMag
}
