/*
 * Lets the player rename a hero using physical keys or an on-screen keyboard, then saves the
 * result as the hero's nickname. ShowForHero must be called first, because it sets the hero and
 * the working name that every later method edits. Each edit, whether from OnUpdate or
 * OnKeyboardCharacter, ends in CheckNameLength. That method cuts the name to a pixel width, moves
 * the cursor to the end of the text and turns the OK button on or off according to CheckNameValid.
 */
using UnityEngine;

public class PopupHeroRename : Popup
{
	public tk2dButton	v_Button_OK;
	public tk2dSprite	v_Cursor;	

	public KeyboardControl v_KeyboardControl;

	CharacterHero currentHero;

	/// <summary>
	/// Each frame, each of these letters is checked with Input.GetKeyDown, and Shift turns it into
	/// its upper-case form.
	/// </summary>
	const string	cAllowedChars = "abcdefghijklmnopqrstuvwxyz";
	string			currentName;
	/// <summary>
	/// A width in text units as measured by Globals.MeasureTextWidth on text mesh 3, not a count of
	/// characters.
	/// </summary>
	readonly int	cMaxTextlength = 56;

	public PopupHeroRename()
	{
	}
	
	public void ShowForHero(CharacterHero hero)
	{
		currentHero = hero;

		Content.GetSprite(0).SetSprite( currentHero.GetPortraitSpriteId() );
		Content.GetTextMesh(1).SetText( currentHero.GetSubtitle() );
		Content.GetTextMesh(2).SetText( currentHero.GetTitle() );

		currentName = currentHero.GetName();

		Content.GetTextMesh(3).SetText(currentName);
		
		// The cursor stays hidden until the first edit; CheckNameLength shows it again.
		Extensions.GeneralExtensions.Deactivate( v_Cursor );

		base.Open(false);

		v_KeyboardControl.Initialize(OnKeyboardCharacter);
	}

	protected override void OnUpdate()
	{
		// Key presses are ignored while the popup is opening or closing.
		if (State != Popup.ePopupStates.Open)
		    return;

		bool bShift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		
		// Keys pressed in the same frame are applied in this fixed order: delete, space, period,
		// umlauts, then letters in alphabetical order.
		if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
			DeleteLetter();

		if (Input.GetKeyDown(KeyCode.Space))
			currentName += " ";

		if (Input.GetKeyDown(KeyCode.Period))
			currentName += ".";

		if (Input.GetKeyDown(KeyCode.Quote))
			currentName += bShift? "Ä" : "ä";

		if (Input.GetKeyDown(KeyCode.BackQuote))
			currentName += bShift? "Ö" : "ö";

		if (Input.GetKeyDown(KeyCode.Semicolon))
			currentName += bShift? "Ü" : "ü";

		if (Input.GetKeyDown(KeyCode.LeftBracket))
			currentName += "ß";

		for (int i=0; i<cAllowedChars.Length; i++)
		{
			string currentChar = cAllowedChars[i].ToString();

			if (Input.GetKeyDown(currentChar))
				currentName += bShift? currentChar.ToUpperInvariant() : currentChar;
		}
			
		// Runs every open frame even with no input, so the cursor and the OK button are refreshed
		// continuously.
		CheckNameLength();
	}

	bool CheckNameValid()
	{
		// A valid name has at least two characters after trimming and at least one letter: " . "
		// fails on length, ".." has no letter, and "a." is valid.
		if (currentName.Trim().Length < 2)
			return false;

		for (int i=0; i<currentName.Length; i++)
		{
			if (char.IsLetter(currentName[i]))
				return true;
		}

		return false;
	}

	void CheckNameLength()
	{
		// Trailing characters are removed one at a time until the measured width is at most 56, or
		// the name is empty.
		while (currentName.Length > 0 && Globals.MeasureTextWidth( Content.GetTextMesh(3), currentName) > cMaxTextlength)
			currentName = currentName.Substring(0, currentName.Length-1);

		Content.GetTextMesh(3).SetText(currentName);

		Extensions.GeneralExtensions.Activate( v_Cursor );
		// The cursor x is -23 plus the text width, so an empty name puts it at -23.
		Extensions.GeneralExtensions.SetLocalX(	v_Cursor, -23 + Globals.MeasureTextWidth( Content.GetTextMesh(3), currentName) );

		Extensions.GeneralExtensions.SetButtonEnabled( v_Button_OK, CheckNameValid(), true );
	}

	void DeleteLetter()
	{
		if (currentName.Length > 0)
			currentName = currentName.Substring(0, currentName.Length-1);
	}

	public void EventButtonOK()
	{
		// The name is re-trimmed and re-validated here, so pressing OK while the name is invalid
		// does nothing.
		CheckNameLength();
		
		if (!CheckNameValid())
			return;
		
		currentHero.GetHeroData().SetNickname( currentName );
			
		Close(false);
	}
	
	public void EventButtonCancel()
	{	
		Close(false);
	}

	public void OnKeyboardCharacter(char key)
	{
		// EraseChar means delete; any other character is appended, even one outside cAllowedChars.
		if (key == KeyboardControl.EraseChar)
			DeleteLetter();
		else
			currentName += key;

		CheckNameLength();
	}
}
