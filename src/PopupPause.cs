/*
 * Pause and options popup that uses tabs: tab 0 is shown by Open, tab 1 by OpenFromOptions. On
 * each open, the language rows are enabled according to the current scene and every checkbox is
 * redrawn from GameSettings and tk2dCamera. Each checkbox event changes one setting, redraws all
 * checkboxes through SetupCheckboxes and plays the toggle sound. Settings are saved through
 * SaveManager when leaving the options tab or when a different language is chosen.
 */
using UnityEngine;

public class PopupPause : Popup
{
	public GameObject[]	v_Tabs;

	public tk2dSprite	v_CheckboxMusic;
	public tk2dSprite	v_CheckboxSFX;

	/// <summary>
	/// Within these containers, sprite 0 is the tick, button 1 is the clickable part, and text
	/// meshes 2 and 3 are alternative labels chosen by scene.
	/// </summary>
	public Container  	v_CheckboxEnglish;
	public Container	v_CheckboxGerman;

	public Container  	v_CheckboxResolution1;
	public Container  	v_CheckboxResolution2;

	public tk2dSprite	v_CheckboxDEBUGKillEnemies;
	public tk2dSprite	v_CheckboxDEBUGSkipDungeons;

	/// <summary>
	/// True only after OpenFromOptions; it decides whether the options Back button closes the popup
	/// or returns to tab 0.
	/// </summary>
	bool fromPauseMenu;

	/// <summary>
	/// Holds the chosen language, reset from GameSettings.CurrentLanguage on each open; the
	/// language ticks follow this value, not the stored setting.
	/// </summary>
	GameSettings.eLanguages	currentLanguage;

	protected override void OnInitialize()
	{
		// The debug checkboxes are hidden here and again at the end of each SetupCheckboxes call.
		Extensions.GeneralExtensions.Deactivate(v_CheckboxDEBUGKillEnemies);
		Extensions.GeneralExtensions.Deactivate(v_CheckboxDEBUGSkipDungeons);
	}

	void SetupLanguageHideShow()
	{
		currentLanguage = GameSettings.CurrentLanguage;

		// Language can only be changed on the title menu, where the buttons are enabled and label
		// 2 is shown; elsewhere the buttons are disabled and label 3 is shown. SetWantedLanguage
		// also checks the scene.
		if (CheckCurrentSceneMenu())
		{
			Extensions.GeneralExtensions.SetButtonEnabled( v_CheckboxEnglish.GetButton(1), 	true, true);
			Extensions.GeneralExtensions.Activate( v_CheckboxEnglish.GetTextMesh(2) 		);
			Extensions.GeneralExtensions.Deactivate( v_CheckboxEnglish.GetTextMesh(3) 			);
			
			Extensions.GeneralExtensions.SetButtonEnabled( v_CheckboxGerman.GetButton(1), 	true, true);
			Extensions.GeneralExtensions.Activate( v_CheckboxGerman.GetTextMesh(2) 		);
			Extensions.GeneralExtensions.Deactivate( v_CheckboxGerman.GetTextMesh(3) 			);
		}
		else
		{
			Extensions.GeneralExtensions.SetButtonEnabled( v_CheckboxEnglish.GetButton(1), 	false, true);
			Extensions.GeneralExtensions.Deactivate( v_CheckboxEnglish.GetTextMesh(2) 			);
			Extensions.GeneralExtensions.Activate( v_CheckboxEnglish.GetTextMesh(3) 		);
			
			Extensions.GeneralExtensions.SetButtonEnabled( v_CheckboxGerman.GetButton(1), 	false, true);
			Extensions.GeneralExtensions.Deactivate( v_CheckboxGerman.GetTextMesh(2) 			);
			Extensions.GeneralExtensions.Activate( v_CheckboxGerman.GetTextMesh(3) 		);
		}
	}
	
	public void OpenFromOptions()
	{
		// Opening while already visible does nothing, so the current tab and fromPauseMenu are
		// kept.
		if (IsVisible())
			return;

		fromPauseMenu = true;

		ShowTab(1);
		
		base.Open();

		// Must run before SetupCheckboxes, because it sets the currentLanguage that the language
		// ticks read.
		SetupLanguageHideShow();

		SetupCheckboxes();
	}

	public override void Open()
	{
		if (IsVisible())
			return;

		fromPauseMenu = false;

		ShowTab(0);

		base.Open();
		
		SetupLanguageHideShow();

		SetupCheckboxes();
	}

	void HideAllTabs()
	{
		for (int i=0; i<v_Tabs.Length; i++)
			Extensions.GeneralExtensions.Deactivate(v_Tabs[i]);
	}

	/// <summary>
	/// windowIndex must be a valid index into v_Tabs.
	/// </summary>
	void ShowTab(int windowIndex)
	{
		HideAllTabs();
		Extensions.GeneralExtensions.Activate( v_Tabs[windowIndex] );

		ScreenBase.RefreshUiElements();
	}

	void SetupCheckboxes()
	{
		// The checkbox v_CheckboxMusic displays GameSettings.EnableHints, and EventCheckboxMusic
		// toggles that same flag.
		ScreenBase.SetCheckboxSprite(v_CheckboxMusic, 	GameSettings.EnableHints);
		ScreenBase.SetCheckboxSprite(v_CheckboxSFX, 		GameSettings.EnableSound);
		ScreenBase.SetCheckboxSprite(v_CheckboxEnglish.GetSprite(0), 	currentLanguage == GameSettings.eLanguages.English);
		ScreenBase.SetCheckboxSprite(v_CheckboxGerman.GetSprite(0), 	currentLanguage == GameSettings.eLanguages.German);

		// The two resolution ticks are always opposite, taken from the fullscreen flag; the mobile
		// branch below may override them.
		ScreenBase.SetCheckboxSprite(v_CheckboxResolution1.GetSprite(0), 	tk2dCamera.pOptionsResolutionFullscreen);
		ScreenBase.SetCheckboxSprite(v_CheckboxResolution2.GetSprite(0), 	!tk2dCamera.pOptionsResolutionFullscreen);

		// Check resolution
		if (Application.isMobilePlatform)
		{
			// Fixed resolution
			if (tk2dCamera.pResolutionMaximumIsEqualPixelPerfect)
			{
				ScreenBase.SetCheckboxSprite(v_CheckboxResolution1.GetSprite(0), 	true);
			    v_CheckboxResolution1.GetTextMesh(1).SetText( Extensions.GeneralExtensions.FormatValue(this, TextKey.Options_ResolutionIsEqual) );
				Extensions.GeneralExtensions.SetButtonEnabled( v_CheckboxResolution1.GetComponent<tk2dButton>(), false, true);

				v_CheckboxResolution2.GetTextMesh(1).SetText( string.Empty );
				Extensions.GeneralExtensions.Deactivate(v_CheckboxResolution2);
			}
			else
			{
			    v_CheckboxResolution1.GetTextMesh(1).SetText( Extensions.GeneralExtensions.FormatValue(this, TextKey.Options_Checkbox_MobileFullscreen) );
				Extensions.GeneralExtensions.SetButtonEnabled( v_CheckboxResolution1.GetComponent<tk2dButton>(), true, true);

			    v_CheckboxResolution2.GetTextMesh(1).SetText( Extensions.GeneralExtensions.FormatValue(this, TextKey.Options_Checkbox_MobilePixelPerfect) );
				Extensions.GeneralExtensions.Activate(v_CheckboxResolution2);
			}
		}
		else
		{
			// On standalone builds only the labels change; the enabled state of the buttons and
			// the visibility of option 2 are left as they are.
			v_CheckboxResolution1.GetTextMesh(1).SetText( Extensions.GeneralExtensions.FormatValue(this, TextKey.Options_Checkbox_StandaloneFullscreen) );
			v_CheckboxResolution2.GetTextMesh(1).SetText( Extensions.GeneralExtensions.FormatValue(this, TextKey.Options_Checkbox_StandaloneWindowed) );
		}

		ScreenBase.AudioControlInstance.UpdateMusicState();
		
		Extensions.GeneralExtensions.Deactivate(v_CheckboxDEBUGKillEnemies);
		Extensions.GeneralExtensions.Deactivate(v_CheckboxDEBUGSkipDungeons);
	}

	void SetCheckboxPlaySound()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
	}

	bool CheckCurrentSceneMenu()
	{
		return ( ScreenBase.CurrentScene == eScenes.eSceneTitleMenu );
	}

	// returns the language currently showing in menus
	public GameSettings.eLanguages GetCurrentLanguage()
	{
		return currentLanguage;
	}

	void SetWantedLanguage(GameSettings.eLanguages index)
	{
		// Example: on the title menu with English stored, choosing German ticks German, saves the
		// settings and closes the popup, because the choice differs from
		// GameSettings.CurrentLanguage; choosing English again only redraws the ticks.
		if (!CheckCurrentSceneMenu())
			return;
		
		currentLanguage = index;
		SetCheckboxPlaySound();
		
		SetupCheckboxes();
		
		if (currentLanguage != GameSettings.CurrentLanguage)
		{
			SaveManager.WriteSettings();
			Close(false);
		}
	}

	public void EventButtonOptions()
	{
		ShowTab(1);
	}

	public void EventButtonOptionsBack()
	{
		// Settings are written whenever the options tab is left, whether it then closes the popup
		// or returns to tab 0.
		SaveManager.WriteSettings();

		if (fromPauseMenu)
			Close(false);
		else
			ShowTab(0);
	}

	public void EventCheckboxMusic()
	{
		GameSettings.EnableHints = !GameSettings.EnableHints;
		SetupCheckboxes();

		SetCheckboxPlaySound();
	}

	public void EventCheckboxSFX()
	{
		GameSettings.EnableSound = !GameSettings.EnableSound;
		SetupCheckboxes();

		SetCheckboxPlaySound();
	}

	public void EventButtonResolution1()
	{
		SceneInitializer.SetFullscreen(true);

		// SetupCheckboxes runs after SetFullscreen so the ticks re-read the updated tk2dCamera
		// fullscreen flag.
		SetupCheckboxes();
		
		SetCheckboxPlaySound();
	}

	public void EventButtonResolution2()
	{
		SceneInitializer.SetFullscreen(false);

		SetupCheckboxes();
		
		SetCheckboxPlaySound();
	}

	public void EventCheckboxEnglish()
	{
		SetWantedLanguage(GameSettings.eLanguages.English);
	}

	public void EventCheckboxGerman()
	{
		SetWantedLanguage(GameSettings.eLanguages.German);
	}
}
