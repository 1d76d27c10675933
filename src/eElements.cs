public enum eElements
{
	/// <summary>
	/// Neutral is 0, so unset element fields read as Neutral.
	/// </summary>
	Neutral,
	Phoenix,
	Griffon,
	Wyrm,
	Leviathan
}
