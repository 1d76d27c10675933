/// <summary>
/// None is zero, sixteen effects follow it, and COUNT equals seventeen.
/// </summary>
public enum eStatusEffects
{
	None,
	Barreled,
	Bleeding,
	Blessed,
	Burning,
	Concealed,
	Confused,
	Cursed,
	Dull,
	Frenzied,
	Hard,
	Infested,
	Poisoned,
	Sick,
	Soft,
	Stunned,
	Witty,
	COUNT
}
