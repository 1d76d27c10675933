/*
 * Log entry that adds one localized line to the overview and writes no data of its own to the
 * stream.
 */
using System.Collections.Generic;

public class OldTurnLogEntry : LogEntry {

	public OldTurnLogEntry() : base() {} // OldTurnLogEntry



	public override void WriteTo(EncryptedFileWriter theMessage) {
	} // WriteTo



	public override void GetLines(ref List<string> theListOverview) {
		theListOverview.Add(Extensions.GeneralExtensions.FormatValue(this, TextKey.Logscreen_OldTurn));
	} // GetLines



	public override int GetLineCount() {
		return 3;
	} // GetLineCount

} // OldTurnLogEntry
