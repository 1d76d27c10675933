/// <summary>
/// Four outcomes of comparing elements, where Neutral is the zero default.
/// </summary>
public enum eElementRelations
{
	Neutral,
	Strong,
	Weak,
	Absorb
}
