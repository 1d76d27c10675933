/*
 * Base for log entries. Each subclass writes itself to an encrypted stream, adds its display lines
 * to a list and reports its line count.
 */
using System.Collections.Generic;

public abstract class LogEntry {
	public LogScreen.eEntryTypes	entryType;
	protected Character.Faction		character;
	protected int					order;



	public abstract void WriteTo(EncryptedFileWriter theMessage);
	public abstract void GetLines(ref List<string> theListOverview);
	public abstract int GetLineCount();



	protected LogEntry() {} // LogEntry



	protected static readonly string	TreeIndent = "    |";
} // LogEntry
