public enum eElements
{
	/// <summary>
	/// Neutral is 0, so unset element fields read as Neutral.
	/// </summary>
	Neutral,
	Phoenix,
	Griffon,
	Wyrm,
	Leviathan,
	/// <summary>
	/// An attack outside the element cycle: no relation, a multiplier of 1.
	/// </summary>
	Special
}
