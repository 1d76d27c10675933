/*
 * Log entry that records a battle id. WriteTo stores the entry type first and then the id, and the
 * reading constructor starts just after that type.
 */
using System.Collections.Generic;

public class NewBattleLogEntry : LogEntry {

	public int		battleId;



	public NewBattleLogEntry(int theBattleId) : base() {
		entryType			= LogScreen.eEntryTypes.eEntryNewBattle;

		battleId = theBattleId;
	} // NewBattleLogEntry



	public NewBattleLogEntry(EncryptedBinaryReader theMessage) : base() {
		entryType			= LogScreen.eEntryTypes.eEntryNewBattle;

		// Only the id is read here, because the entry type was already consumed from the stream
		// before this constructor runs.
		battleId = theMessage.ReadInt();
	} // NewBattleLogEntry



	public override void WriteTo(EncryptedFileWriter theMessage) {
		theMessage.Write(entryType);
		theMessage.Write(battleId);
	} // WriteTo



	public override void GetLines(ref List<string> theListOverview) {
	} // GetLines



	public override int GetLineCount() {
		return 4;
	} // GetLineCount

} // NewBattleLogEntry
