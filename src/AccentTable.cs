/*
 * Maps game enums (elements, hero values and status effects) to single font characters given as
 * hexadecimal code points, then uses those characters to split one text into two aligned meshes.
 * InitializeTables fills the lookup arrays and the combined availableChars list. It must run
 * before any getter or ApplyAccentPadding, because CheckSymbol reads that list. ApplyAccentPadding
 * moves each table symbol found in one text mesh into a second mesh, after pipe characters whose
 * count comes from a width measurement, and blanks the symbol in the first mesh with pipes.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AccentTable {
	private static char C0;
	private static char C1;
	private static char C2;
	private static char C3;

	/// <summary>
	/// Indexed by eElements cast to int, and the getters index it directly, so an enum value beyond
	/// the array length throws.
	/// </summary>
	private static char[] icons = new char[5];
	
	private static char[] values = new char[6];
	
	private static char C6;
	
	private static char[] statuses = new char[17];
		
	/// <summary>
	/// Null until InitializeTables runs; it then holds every table character for CheckSymbol.
	/// </summary>
	private static List<char> availableChars = null;
	
	public static void InitializeTables() {
		icons[(int)eElements.Phoenix] = FindFontSymbol("00C0");
		icons[(int)eElements.Leviathan] = FindFontSymbol("00C1");
		icons[(int)eElements.Wyrm] = FindFontSymbol("00C2");
		icons[(int)eElements.Griffon] = FindFontSymbol("00C3");
		icons[(int)eElements.Neutral] = FindFontSymbol("00C5");

		values[(int)eHeroValues.PWR] = FindFontSymbol("00C6");
		values[(int)eHeroValues.ACC] = FindFontSymbol("00C7");
		values[(int)eHeroValues.MAG] = FindFontSymbol("00C8");
		values[(int)eHeroValues.SPR] = FindFontSymbol("00C9");
		values[(int)eHeroValues.DefPhy] = FindFontSymbol("00CA");
		values[(int)eHeroValues.DefMag] = FindFontSymbol("00CB");

		C6 = FindFontSymbol("00CC");

		statuses[(int)eStatusEffects.Cursed] = FindFontSymbol("00CD");
		statuses[(int)eStatusEffects.Confused] = FindFontSymbol("00CE");
		statuses[(int)eStatusEffects.Infested] = FindFontSymbol("00CF");
		statuses[(int)eStatusEffects.Soft] = FindFontSymbol("00D0");
		statuses[(int)eStatusEffects.Poisoned] = FindFontSymbol("00D1");
		statuses[(int)eStatusEffects.Hard] = FindFontSymbol("00D2");
		statuses[(int)eStatusEffects.Stunned] = FindFontSymbol("00D3");
		statuses[(int)eStatusEffects.Bleeding] = FindFontSymbol("00D4");
		statuses[(int)eStatusEffects.Blessed] = FindFontSymbol("00D5");
		statuses[(int)eStatusEffects.Barreled] = FindFontSymbol("00D7");
		statuses[(int)eStatusEffects.Sick] = FindFontSymbol("00D8");
		statuses[(int)eStatusEffects.Frenzied] = FindFontSymbol("00D9");
		statuses[(int)eStatusEffects.Dull] = FindFontSymbol("00DA");
		statuses[(int)eStatusEffects.Witty] = FindFontSymbol("00DB");
		statuses[(int)eStatusEffects.Concealed] = FindFontSymbol("00DD");
		statuses[(int)eStatusEffects.Burning] = FindFontSymbol("00DE");

		C0 = FindFontSymbol("00E0");
		C1 = FindFontSymbol("00E1");
		C2 = FindFontSymbol("00E2");
		C3 = FindFontSymbol("00E3");

		// A new list is built on each call, so calling InitializeTables twice leaves no duplicate
		// entries.
		availableChars = new List<char>();
		availableChars.AddRange(icons);
		availableChars.AddRange(values);
		availableChars.Add(C6);
		availableChars.AddRange(statuses);
		availableChars.Add(C0);
		availableChars.Add(C1);
		availableChars.Add(C2);
		availableChars.Add(C3);
	}

	/// <summary>
	/// Parses the string as hexadecimal into an int, converts that code point to a string and keeps
	/// its first char; below 0x10000 that string is exactly one char.
	/// </summary>
	private static char FindFontSymbol(string toFind) {
		int parsedHex = System.Int32.Parse(toFind, System.Globalization.NumberStyles.HexNumber);

		return((char.ConvertFromUtf32(parsedHex)[0]));
	}

	public static char GetUpperAAccent(eElements icon) {
		return(icons[(int)icon]);
	}

	public static char GetUpperIToThornAccent(eStatusEffects status) {
		return(statuses[(int)status]);
	}

	public static char GetUpperAeToEAccent(eHeroValues value) {
		return(values[(int)value]);
	}

	public static char GetLetterIGrave() {
		return(C6);
	}

	public static char GetLowerAGrave() {
		return(C0);
	}

	public static char GetLowerAAcute() {
		return(C1);
	}

	public static char GetLowerACircumflex() {
		return(C2);
	}

	public static char GetRange() {
		return(C3);
	}

	public static string CreateEmptyText() {
		string returnVal = string.Empty;
		
		return(returnVal);
	}
	
	public static void ApplyAccentPadding(tk2dTextMesh originTxt, tk2dTextMesh finalTxt) {
		string finalCompatibleStr = string.Empty;
		string inputString = originTxt.text;
		
		int trackingLoc = 0;
		while(trackingLoc < inputString.Length) {
			if(CheckSymbol(inputString[trackingLoc])) {
				if(trackingLoc > 0) {
					string firstString = inputString.Substring(0, trackingLoc);

					// The width is measured with finalTxt over the text since the previous symbol,
					// because inputString is cut after each symbol. If it returns 3 for "ab" in
					// "ab" followed by symbol S, finalCompatibleStr gains "|||" and then S.
					int padding = Globals.MeasureTextWidth(finalTxt, firstString);

					for(int i = 0; i < padding; i++) {
						finalCompatibleStr += "|";
					}
				}
				finalCompatibleStr += inputString[trackingLoc];
				// Every occurrence of this symbol in the origin mesh becomes eight pipes at once,
				// not just this one.
				originTxt.text = originTxt.text.Replace(inputString[trackingLoc].ToString(), "||||||||");

				// The scan restarts on the text after the symbol; a symbol in last position ends
				// the loop.
				if(trackingLoc < inputString.Length - 1) {
					inputString = inputString.Substring(trackingLoc + 1);
					trackingLoc = 0;
				} else {
					inputString = string.Empty;
					break;
				}
			} else {
				trackingLoc++;
			}
		}

		// The edited origin text is committed, and finalTxt receives the assembled string, which
		// is empty when no symbol was found.
		originTxt.Commit();
		finalTxt.SetText(finalCompatibleStr);
	}

	private static bool CheckSymbol(char symbol) {
		return(availableChars.Contains(symbol));
	}
}
