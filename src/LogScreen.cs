/*
 * Keeps a shared list of battle log entries and renders a scrolled window of up to 15 lines into a
 * text mesh, newest entry first. NewBattle creates the list, so it must run before the other
 * calls. AddAction and CharacterStunned append entries and reset the scroll to 0. Update redraws
 * whenever the scrollbar value differs from the one last drawn. Saving writes only the count of
 * entries since the latest new-battle marker, and loading refills that many placeholder turn
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class LogScreen : MonoBehaviour {
	static readonly string DashStr = "-";
	static readonly string EquStr = "=";

	static readonly int LINES = 15;

	public tk2dTextMesh v_Textbox;
	public Scrollbar v_Scrollbar;

	/// <summary>
	/// Static, so every instance shares it and it lasts until NewBattle resets it.
	/// </summary>
	static List<LogEntry> s_Entries;
	
	/// <summary>
	/// The scroll value used by the last draw; -1 marks the display stale after an entry is added.
	/// </summary>
	int m_PrevScroll = -1;

	public enum eEntryTypes {
		eEntryAction,
		eEntryStunned,
		eEntryNewBattle
	}

	public void NewBattle(bool iReset, bool iAddLine) {
		if (s_Entries == null || iReset) {
			s_Entries = new List<LogEntry>();
		}
		if (iAddLine) {
			s_Entries.Add (new NewBattleLogEntry((int)GameSession.CurrentSave.CurrentDifficulty+1));
		}
		v_Scrollbar.Initialize();
		LogTextMesh();
	}

	public void TurnBeginsSave(EncryptedFileWriter file) {
		int num = 0;
		// Counts back from the newest entry to the latest new-battle marker, e.g. [NewBattle, A,
		// B, Stun] writes 3.
		for (int i=s_Entries.Count-1; i>=0; i--) {
			if (s_Entries[i].entryType == eEntryTypes.eEntryNewBattle) {
				break;
			}
			num++;
		}
		file.Write (num);
	}
	
	public void TurnBeginsLoad(EncryptedBinaryReader iFile) {
		// Older formats stored the log as a string list, which is read and discarded.
		if (iFile.formatVersion < 11) {
			SkipOldLog (iFile);
		} else {
			NewBattle (true, false);
			for (int i=iFile.ReadInt(); i>0; i--) {
				s_Entries.Add (new OldTurnLogEntry ());
			}
			LogTextMesh ();
		}
	}

	private void SkipOldLog(EncryptedBinaryReader iFile) {
		NewBattle(true, false);
		iFile.ReadStringList ();
		LogTextMesh ();
	}
	
	void Update() {
		if (m_PrevScroll != v_Scrollbar.GetValue()) {
			LogTextMesh();
		}
	}

	void LogTextMesh() {
		int numLines = 0;
		
		if (!s_Entries.IsEmpty()){
			foreach (LogEntry e in s_Entries) {
				numLines += e.GetLineCount();
			}
			numLines -= 1;
		}
		// For example, 20 summed lines become 19, giving a maximum scroll of 4.
		v_Scrollbar.v_ScrollValueMax = Mathf.Max (numLines - (int)LINES, 0);

		int entriesSumToSkip = v_Scrollbar.GetValue();
		
		m_PrevScroll = entriesSumToSkip;

		if (s_Entries.Count > 1 || (s_Entries.Count == 1 && s_Entries[0].entryType != eEntryTypes.eEntryNewBattle)) {

			int entriesSumSkipped = 0;
			int i = 0;
			int linesToShiftDown = 0;
			
			/* Iterate through Entries */
			for (i=s_Entries.Count-1; i >= 0; i--) {
				//Check if this entry needs to be written
				if (entriesSumSkipped + s_Entries[i].GetLineCount() > entriesSumToSkip) {
					//Start writing
					linesToShiftDown = entriesSumToSkip - entriesSumSkipped;
					break;
				}
				entriesSumSkipped += s_Entries[i].GetLineCount();
			}
			
			List<string> text = new List<string> ();
			for (int r=i; r >= 0; r--) {
				if (s_Entries[r].entryType == eEntryTypes.eEntryNewBattle) {
					// Overland skips new-battle markers completely, including their lines and
					// trailing blank.
					if (GameSession.GetCurrentDungeonInfo().Dungeon == DungeonRegistry.eDungeons.Overland) {
						continue;
					}
					
					NewBattleLogEntry b = (NewBattleLogEntry)s_Entries[r];
					
					string str = "==== " + this.FormatValue(TextKey.Logscreen_NewRoom) + " " + b.battleId + " ";
					text.Add (SetLineLength (str, true));
					
					//separator
					text.Add ("");
					text.Add ("");
					text.Add ("");

					
				} else {
					// The turn number counts this entry and the older ones back to the previous
					// marker.
					int tmp = 1;
					for (int r2=r-1; r2>=0; r2--) {
						if (s_Entries[r2].entryType == eEntryTypes.eEntryNewBattle) {
							break;
						}
						tmp++;
					}
					
					string str = this.FormatValue(TextKey.Logscreen_NewTurn) + " " + tmp + " ";
					text.Add (SetLineLength (str, false));
				}
				s_Entries[r].GetLines (ref text);

				text.Add ("");

				// Stops once there are enough lines for the shift plus a full window.
				if (text.Count >= LINES + linesToShiftDown) {
					text.RemoveAt(text.Count-1);
					break;
				}
			}

			v_Textbox.text = "";
			
			//Sum for lines to draw
			int linesSum = 0;
			for (int j = linesToShiftDown; j < text.Count; j++) {
				v_Textbox.text += text[j] + "\n";
				linesSum ++;
				if (linesSum >= LINES) {
					break;
				}
			}

			v_Textbox.Commit ();
			
		} else {
			v_Textbox.SetText (this.FormatValue(TextKey.Logscreen_Empty));
		}
	}
	
	static readonly int LOG_TEXTWIDTH = 280;
	static readonly int WIDTHOFDASH = 4;
	
	/* Pad a header line with dashes up to the log width */
	string SetLineLength(string iLine, bool iDash) {
		// Pads with "|" until the width is a multiple of the dash width, so the dashes fill
		// exactly to 280; a width of 200 gets 20 dashes.
		while (Globals.MeasureTextWidth(v_Textbox, iLine) % WIDTHOFDASH != 0) {
			iLine += "|";
		}
		
		int num = Mathf.FloorToInt((float)(LOG_TEXTWIDTH - Globals.MeasureTextWidth(v_Textbox, iLine)) / (float)WIDTHOFDASH);
		
		for (int i=0; i < num; i++) {
			iLine += iDash ? EquStr : DashStr;
		}
		
		return iLine;
	}

	public void AddAction(EffectBatch iEffects) {
		s_Entries.Add (new ActionLogEntry (iEffects));
		m_PrevScroll = -1;
		v_Scrollbar.SetValue (0, true);
	}

	public void CharacterStunned(Character iCharacter) {
		s_Entries.Add (new StunLogEntry (iCharacter));
		m_PrevScroll = -1;
		v_Scrollbar.SetValue (0, true);
	}
}
