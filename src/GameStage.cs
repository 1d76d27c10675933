public enum GameStage
{
	/// <summary>
	/// Values run 0 to 3, so later stages compare greater.
	/// </summary>
	Easy,
	Normal,
	Hard,
	Expert,
	// The phase of play that GameSession.GetCurrentStage reports.
	Dungeon,
	Battle,
	Encounter,
	NoProgress
}
