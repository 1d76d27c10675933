using UnityEngine;
using Extensions;

/// <summary>
/// title menu
/// </summary>
public class TitleMenu : ScreenBase
{
	#region const
	/// <summary>
	/// duratrion logo animation sequence
	/// </summary>
	private const		float LOGO_ANIM_TIME			= 4f;

	/// <summary>
	/// timeout for blinky save text
	/// </summary>
	private const		float SAVE_TEXT_TIMEOUT		= 2f;
	
	/// <summary>
	/// start y-pos of logo
	/// </summary>
	private const		float LOGO_START_YPOS		= 400f;

	/// <summary>
	/// end y-pos of logo
	/// </summary>
	private const		float LOGO_END_YPOS			= 208f;
	#endregion

	#region public interface
	/// <summary>
	/// text mesh for game version, set in editor
	/// </summary>
	public tk2dTextMesh			v_TextMesh_Version;
	
	/// <summary>
	/// button load current game, set in editor
	/// </summary>
	public tk2dButton			v_Button_Continue;
	
	/// <summary>
	/// popup for abandon game, set in editor
	/// </summary>
	public Popup				v_Popup_AbandonGame;
	
	/// <summary>
	/// popup if save failed, set in editor
	/// </summary>
	public Popup				v_Popup_SaveFailed;

	/// <summary>
	/// popup for campaign select
	/// </summary>
	public Popup				v_Popup_CampaignSelect;

	/// <summary>
	/// new game button on popup, set in editor
	/// </summary>
	public tk2dButton			v_Button_Popup_NewGameStart;
	
	/// <summary>
	/// logo transform, used to scroll into position, set in editor
	/// </summary>
	public Transform			v_Logo;
	
	/// <summary>
	/// sprite of lower logo part, used in conjunction with chains for correct offset, set in editor
	/// </summary>
	public tk2dSprite			v_Logo_Bottom;
	
	/// <summary>
	/// left chain of logo, set in editor
	/// </summary>
	public Animation2D			v_Logo_ChainLeft;
	
	/// <summary>
	/// right chain of logo, , set in editor
	/// </summary>
	public Animation2D			v_Logo_ChainRight;
	
	/// <summary>
	/// campaign buttons, used to start campaign or display circumstances to unlock, set in editor
	/// </summary>
	public Container[]			v_Campaigns;

	/// <summary>
	/// buttons of the title menu with default alignment, set in editor
	/// </summary>
	public tk2dButton[]			v_Buttons;
	#endregion

	#region GooglePlay
	/// <summary>
	/// button to show the google play action popup, set in editor
	/// </summary>
	public tk2dButton			v_Button_GooglePlay;

	/// <summary>
	/// login/logout button on the google play action popup, set in editor
	/// </summary>
	public tk2dButton			v_Button_GooglePlay_Login;

	/// <summary>
	/// show achievements on the google play action popup, set in editor
	/// </summary>
	public tk2dButton			v_Button_GooglePlay_Achievements;

	/// <summary>
	/// google play action popup, set in editor
	/// </summary>
	public Popup				v_Popup_GooglePlay;
	#endregion

	#region private
	/// <summary>
	/// timer for new game confirmation
	/// </summary>
	private Timer				p_TimerNewGameStart			= null;
	
	/// <summary>
	/// timer for save text blinky
	/// </summary>
	private Timer				p_TimerSaveText				= null;

	/// <summary>
	/// reference to continue button sprite
	/// </summary>
	private tk2dSprite			p_SpriteContinue			= null;

	/// <summary>
	/// control logo animation and chains
	/// </summary>
	private Timer				p_TimerLogo					= null;

	/// <summary>
	/// indicator if back should go back to splashscreen
	/// </summary>
	private bool				p_BackToSplashscreen		= false;
	
	/// <summary>
	/// timer for googleplay errors
	/// </summary>
	private Timer				p_TimerGooglePlayError		= null;
	#endregion

	#region unity
	/// <summary>
	/// unity awake
	/// always called before a Start() function, only once
	/// </summary>
	private void Awake()
	{}
	#endregion

	#region virtual
	/// <summary>
	/// build the screen
	/// overwrite this function only
	/// </summary>
	protected override void BuildScreen()
	{		
		// reset vars
		p_BackToSplashscreen			= false;
		SaveManager.LoadSettings();
		SaveManager.LoadProgress();
			
		// start music
		AudioControlInstance.PlayMusic(AudioControl.eMusicTracks.Screen_TitleMenu);
		
		// set version text
		string			textVersion = GameSession.BuildNumber.ToString();
		// Builds the label from the build number's digits: the first digit becomes the major part
		// and the rest follows the dot. For example, 123 becomes "Version 1.23" and 5 becomes
		// "Version 5.".
		textVersion					= "Version " + textVersion.Substring(0, 1) + "." + textVersion.Substring(1);
		v_TextMesh_Version.SetText(textVersion);
		
		// create timers
		p_TimerNewGameStart			= new Timer(Timer.eTimerModes.Once, LOGO_ANIM_TIME, true);
		// Toggles every 0.5 s to drive the continue button blink. It is created stopped, and
		// ManageUIItems restarts it only when save files exist.
		p_TimerSaveText				= new Timer(Timer.eTimerModes.Toggle, 0.5f, false);
		p_TimerLogo					= new Timer(Timer.eTimerModes.Once, SAVE_TEXT_TIMEOUT, false);
		// The logo begins scrolling as soon as the screen is built, with no delay.
		p_TimerLogo.Restart();
		// Time window in which the sign-in button shows the wait text after a Google Play command
		// was sent.
		p_TimerGooglePlayError		= new Timer(Timer.eTimerModes.Once, 10f, true);
		
		// retrieve continue sprite reference
		p_SpriteContinue			= v_Button_Continue.GetComponent<tk2dSprite>();

		// set assigments
		if(IsMobileSet()==false || Application.isMobilePlatform == true)
		{
			// The order of these assignments matters. Each button takes the position another
			// button holds at that moment, so reordering the lines changes the resulting layout.
			// Button 6 ends up hidden.
			GeneralExtensions.SetLocalPosition(v_Buttons[0],		GeneralExtensions.GetLocalPosition(v_Buttons[1]));
			GeneralExtensions.SetLocalPosition(v_Buttons[1],		GeneralExtensions.GetLocalPosition(v_Buttons[2]));
			GeneralExtensions.SetLocalPosition(v_Buttons[2],		GeneralExtensions.GetLocalPosition(v_Buttons[4]));
			GeneralExtensions.SetLocalPosition(v_Buttons[4],		GeneralExtensions.GetLocalPosition(v_Buttons[6]));
			GeneralExtensions.SetLocalPosition(v_Buttons[6],		GeneralExtensions.GetLocalPosition(v_Buttons[3]));
			GeneralExtensions.SetLocalPosition(v_Buttons[3],		GeneralExtensions.GetLocalPosition(v_Buttons[5]));
			GeneralExtensions.SetLocalPosition(v_Buttons[5],		GeneralExtensions.GetLocalPosition(v_Buttons[6]));
			GeneralExtensions.Deactivate(v_Buttons[6]);
		}

		// set all UI items	
		ManageUIItems();

		// hide google play button
		GeneralExtensions.Deactivate(v_Button_GooglePlay);

		// initial google play check login
		if(AndroidGooglePlayServicesController.Initialized == true)
		{
			AndroidGooglePlayServicesController.Instance.ConnectGooglePlayServices();
		}
	}

	/// <summary>
	/// update calls in the screen
	/// overwrite this function only, no need to call base.update()
	/// </summary>
	protected override void UpdateScreen()
	{		
		// logo animation scroll into front
		if(p_TimerLogo.IsRunning())
		{
			// Scrolls the logo from 400 down to 208 as the timer progresses. At progress 0.5 the
			// logo sits at y 304.
			GeneralExtensions.SetLocalY(v_Logo, Globals.Lerp(LOGO_START_YPOS, LOGO_END_YPOS, p_TimerLogo.GetProgress()));
		}
		// Snaps the logo to its exact end position, since the last lerped frame may stop short of
		// it. Stopping the timer keeps the chains from being restarted on later frames.
		if(p_TimerLogo.IsComplete())
		{
			GeneralExtensions.SetLocalY(v_Logo, LOGO_END_YPOS);
			v_Logo_ChainLeft.Play();
			v_Logo_ChainRight.Play();
			p_TimerLogo.Stop();
		}
		
		// update save text
		if(p_TimerSaveText.IsRunning())
		{
			// The toggle timer's direction flips every 0.5 s, so the continue button alternates
			// between white and green.
			if(p_TimerSaveText.IsForward() == true)
			{
				p_SpriteContinue.color	= Color.white;
			}
			else
			{
				p_SpriteContinue.color	= Color.green;
			}
		}
		
		// update timer for abandon game popup
		if(GeneralExtensions.IsVisible(v_Popup_AbandonGame))
		{
			// Shows a countdown on the abandon button while the confirmation timer runs. For
			// example, progress 0.25 gives round(0.75 * 4) = 3.
			if(p_TimerNewGameStart.IsRunning())
			{
				v_Button_Popup_NewGameStart.enabled			= false;
				GeneralExtensions.SetText(v_Button_Popup_NewGameStart, Globals.RoundToInt((1f - p_TimerNewGameStart.GetProgress()) * 4f).ToString());
			}
			else
			{
				// The enabled check limits the re-enable and text reset to the first frame after
				// the countdown ends.
				if(v_Button_Popup_NewGameStart.enabled == false)
				{
					GeneralExtensions.SetButtonEnabled(v_Button_Popup_NewGameStart, true, true);
					GeneralExtensions.SetText(v_Button_Popup_NewGameStart, LocalizeKey(TextKey.GUI_TM_B_Abandon));
				}
			}
		}
		
		// update the logo chain scroll
		switch(v_Logo_ChainLeft.GetCurrentFrameIndex())
		{
			// Shifts the lower logo part to follow the left chain's current frame: frame 1 gives
			// -2, frame 3 gives 0, and any other frame gives -1.
			case 1:
			{
				GeneralExtensions.SetLocalX(v_Logo_Bottom, -2f);
				break;
			}
			case 3:
			{
				GeneralExtensions.SetLocalX(v_Logo_Bottom, 0f);
				break;
			}
			default:
			{
				GeneralExtensions.SetLocalX(v_Logo_Bottom, -1f);
				break;
			}
		}
		
		
		// check if language changed
		if(p_BackToSplashscreen == true)
		{
			// The flag is set by the pause button. Nothing happens until the pause popup is
			// closed, and then only if a different language was picked there.
			if(v_Popup_Pause.IsVisible() == false)
			{
				if(v_Popup_Pause.GetCurrentLanguage() != GameSettings.CurrentLanguage)
				{
					GameSettings.CurrentLanguage	= v_Popup_Pause.GetCurrentLanguage();
					
					// save settings and reset game data before scene change
					SaveManager.WriteSettings();
					// Settings are written and game data is reset before the splash screen
					// reloads, so everything is loaded again in the new language. The intro is
					// skipped on that reload.
					GameDataLoader.Reset();
					
					Splashscreen.skipIntro		= true;
					ChangeScene(eScenes.eSceneSplashscreen, false, Fading.eFadingColors.Black, 0f);
				}
			}
		}
		
		// set collider states for google play
		GeneralExtensions.Activate(v_Button_GooglePlay);
		// Runs every frame, so the Google Play buttons always reflect the current connection
		// state.
		if(AndroidGooglePlayServicesController.Initialized == true)
		{
			if(AndroidGooglePlayServicesController.Instance.IsGooglePlayServicesConnected() == true)
			{
				GeneralExtensions.SetText(v_Button_GooglePlay_Login, LocalizeKey(TextKey.GUI_TM_B_GooglePlay_SignOut));
				GeneralExtensions.SetButtonEnabled(v_Button_GooglePlay_Login, true, true);
				GeneralExtensions.SetButtonEnabled(v_Button_GooglePlay_Achievements, true, true);
				
				// no more required, connection still alive
				p_TimerGooglePlayError.Stop();
			}
			else if(p_TimerGooglePlayError.IsRunning() == true)
			{
				// A command is pending. Both buttons stay disabled until the connection succeeds
				// or the wait window runs out.
				GeneralExtensions.SetText(v_Button_GooglePlay_Login, LocalizeKey(TextKey.GUI_TM_B_GooglePlay_Wait));
				GeneralExtensions.SetButtonEnabled(v_Button_GooglePlay_Login, false, true);
				GeneralExtensions.SetButtonEnabled(v_Button_GooglePlay_Achievements, false, true);
			}
			else
			{
				// Not connected and not waiting, so only sign-in is offered.
				GeneralExtensions.SetText(v_Button_GooglePlay_Login, LocalizeKey(TextKey.GUI_TM_B_GooglePlay_SignIn));
				GeneralExtensions.SetButtonEnabled(v_Button_GooglePlay_Login, true, true);
				GeneralExtensions.SetButtonEnabled(v_Button_GooglePlay_Achievements, false, true);
			}
		}
	}
	#endregion

	#region private
	/// <summary>
	/// manage UI item by enabling, disabling, hiding and activeness
	/// </summary>
	private void ManageUIItems()
	{
		// set state of continue button
		if(SaveManager.HasStatsFiles() == true)
		{
			// A save exists, so the continue button is enabled and starts blinking.
			GeneralExtensions.SetButtonEnabled(v_Button_Continue, true, true);
			p_TimerSaveText.Restart();
		}
		else
		{
			GeneralExtensions.SetButtonEnabled(v_Button_Continue, false, true);
			p_TimerSaveText.Pause();
		}
	}
	#endregion
	
	#region campaign
	/// <summary>
	/// set up the campaigns
	/// </summary>
	private void SetupCampaignButtons()
	{
		// load progress
		SaveManager.LoadProgress();
		
		// set texts for campaign texts
		for(int m = 0;m < 3;++m)
		{
			// Requires at least 3 entries in v_Campaigns, each with objects 0 to 3. The profile is
			// looked up by place name with the 1-based campaign number appended.
			v_Campaigns[m].v_Objects[1].GetComponent<tk2dTextMesh>().SetText(NpcRegistry.FindProfileByPlace(NpcRegistry.CampaignPlace + (m+1).ToString()).GetQuest(1).Name);
			
			// set text to campaign topoint
			tk2dButton			button			= v_Campaigns[m].v_Objects[2].GetComponent<tk2dButton>();
			// Relies on the campaign text keys following GUI_TM_B_Campaign1 consecutively in the
			// enum, so m selects the key for campaign m+1.
			GeneralExtensions.SetText(button, LocalizeKey(TextKey.GUI_GL_T_Campaign) + " " + (m+1).ToString() + "\n(" + LocalizeKey((TextKey)((int)TextKey.GUI_TM_B_Campaign1 + m)) + ") ");
			
			// check if there was a victory in previous campaign to unlock this one
			if(AchievementManager.IsCampaignUnlocked((CampaignSave.eCampaigns)m))
			{
				GeneralExtensions.SetButtonEnabled(button, true, true);
				v_Campaigns[m].v_Objects[0].GetComponent<tk2dTextMesh>().SetText(string.Empty);
				GeneralExtensions.Deactivate(v_Campaigns[m].v_Objects[3]);
			}
			else
			{
				GeneralExtensions.SetButtonEnabled(button, false, true);
				string		lock_text				= LocalizeKey(TextKey.TitleMenu_Campaign_Locked);
				// The "*" placeholder is replaced with the 0-based index m.
				lock_text							= lock_text.Replace("*", m.ToString());
				v_Campaigns[m].v_Objects[0].GetComponent<tk2dTextMesh>().SetText(lock_text);
				GeneralExtensions.Activate(v_Campaigns[m].v_Objects[3]);
			}
		}
		
		// raise popup
		v_Popup_CampaignSelect.Open();
	}
	/// <summary>
	/// select a campaign (by confirmation)
	/// </summary>
	/// <param name="campaign">campaign to start</param>
	private void SelectCampaign(CampaignSave.eCampaigns campaign)
	{
		// Unlock state is checked again when the campaign is chosen, not only when the buttons are
		// set up.
		if(AchievementManager.IsCampaignUnlocked(campaign) == false)
		{
			return;
		}
		
		// start new campaign
		GameSession.StartNewCampaign(campaign);
		
		// start Tavern
		ChangeScene(eScenes.eSceneTavern, false, Fading.eFadingColors.Black, 0f);
	}
	#endregion
	
	#region handle gui
	/// <summary>
	/// handle continue on save
	/// </summary>
	private void HandleContinueGame()
	{
		// load game and go to the saved scene
		if(SaveManager.LoadAll() == true)
		{
			// Goes to the scene stored in the save, passing true where all other scene changes on
			// this screen pass false.
			ChangeScene(SaveManager.GetCurrentScene(), true, Fading.eFadingColors.Black, 0f);
		}
		else
		{
			HandleSaveFail();
		}
	}
	/// <summary>
	/// handle save failed die and can try continue
	/// </summary>
	private void HandleSaveFail()
	{
		// set text
		v_Popup_SaveFailed.Open();
		// The popup is opened before its text mesh is set.
		v_Popup_SaveFailed.Content.GetTextMesh(0).SetText(LocalizeKey(TextKey.GUI_TM_T_Delete));
	}
	#endregion

	#region special
	/// <summary>
	/// check for exit button available
	/// </summary>
	/// <returns>state</returns>
	private bool IsMobileSet()
	{
		// no console exit button available
		if(Application.isConsolePlatform == true)
		{
			// Consoles count as having no exit button.
			return false;
		}
		
		// no ios exit button available
		if(Application.isMobilePlatform == true && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// iOS counts as having no exit button.
			return false;
		}
		
		// all others have an exit button
		return true;
	}
	#endregion

	#region overwrite
	/// <summary>
	/// get the focused button, will be overwritten by different screens
	/// </summary>
	/// <returns>focused button</returns>
	public override tk2dButton GetDefaultButton()
	{
		// Focuses the first button when it can be triggered; otherwise focus goes to the second.
		return		v_Buttons[0].IsTriggerable() == true ? v_Buttons[0] : v_Buttons[1];
	}
	#endregion
	
	#region event
	/// <summary>
	/// play button pressed
	/// </summary>
	public void EventButtonNewGame()
	{
		if(SaveManager.HasStatsFiles() == true)
		{
			// The countdown restarts on every open, and the abandon button stays disabled until it
			// ends.
			p_TimerNewGameStart.Restart();
			v_Popup_AbandonGame.Open();
			GeneralExtensions.SetButtonEnabled(v_Button_Popup_NewGameStart, false, true);
		}
		else
		{
			SetupCampaignButtons();
		}
	}
	/// <summary>
	/// continue button pressed
	/// </summary>
	public void EventButtonContinue()
	{
		HandleContinueGame();
	}
	/// <summary>
	/// enter the graveyard
	/// </summary>
	public void EventButtonGraveyard()
	{
		ChangeScene(eScenes.eSceneGraveyard, false, Fading.eFadingColors.Black, 0f);
	}
	/// <summary>
	/// enter the achievements
	/// </summary>
	public void EventButtonAchievements()
	{
		ChangeScene(eScenes.eSceneProgress, false, Fading.eFadingColors.Black, 0f);
	}
	/// <summary>
	/// pause button
	/// </summary>
	public override void EventButtonPause()
	{
		p_BackToSplashscreen		= true;
		v_Popup_Pause.OpenFromOptions();
	}
	/// <summary>
	/// credit button pressed
	/// </summary>
	public void EventButtonCredits()
	{
		// switch scene to credits
		ChangeScene(eScenes.eSceneCredits, false, Fading.eFadingColors.Black, 0f);
	}
	/// <summary>
	/// exit button pressed
	/// </summary>
	public void EventButtonExit()
	{
		// check device capability
		if(IsMobileSet() == false)
		{
			return;
		}
		
		// save settings and exit game
		SaveManager.WriteSettings();
		Application.Quit();
	}
	/// <summary>
	/// new game warning with yes abandon button, activate menu
	/// </summary>
	public void EventPopupNewGameWarningButtonYesAbandon()
	{
		// The result decides the follow-up. True closes the popup with false and opens campaign
		// select; false closes it with true and shows the save-failed popup.
		bool		corruptSave					= GameSession.ProcessDungeonTurn();
		ManageUIItems();
		v_Popup_AbandonGame.Close(!corruptSave);
		
		// NewGame?
		if(corruptSave == true)
		{
			SetupCampaignButtons();
		}
		else // failed savegame corrupt, allow user to throw out progress
		{
			HandleSaveFail();
		}
	}
	/// <summary>
	/// delete the save and close the popup
	/// </summary>
	public void EventPopupDeleteSaveDelete()
	{
		// After deletion, ManageUIItems disables the continue button and stops its blink.
		SaveManager.DeleteStatsFiles();
		ManageUIItems();
		v_Popup_SaveFailed.Close(false);
	}
	/// <summary>
	/// campaign 1 selected
	/// </summary>
	public void EventCampaign1()
	{
		SelectCampaign(CampaignSave.eCampaigns.Campaign1);
	}
	/// <summary>
	/// campaign 2 selected
	/// </summary>
	public void EventCampaign2()
	{
		SelectCampaign(CampaignSave.eCampaigns.Campaign2);
	}
	/// <summary>
	/// campaign 3 selected
	/// </summary>
	public void EventCampaign3()
	{
		SelectCampaign(CampaignSave.eCampaigns.Campaign3);
	}
	
	
	/// <summary>
	/// system back button
	/// </summary>
	public override void EventSystemButtonBack()
	{
		// Exits the game only when TryCloseAll returns true.
		if(Popup.TryCloseAll() == true)
		{
			// exit game
			EventButtonExit();
		}
	}
	/// <summary>
	/// googple play action selection
	/// </summary>
	public void EventButtonGooglePlay()
	{
		v_Popup_GooglePlay.Open();
	}
	/// <summary>
	/// google play login/logout
	/// </summary>
	public void EventButtonGooglePlayLogin()
	{
		if(AndroidGooglePlayServicesController.Initialized == true)
		{
			// indicator if a command was sent
			bool		send_command		= false;
			// The controller reports through send_command whether a sign-in or sign-out request
			// was actually issued.
			AndroidGooglePlayServicesController.Instance.ToggleGooglePlayServicesConnection(ref send_command);
			
			if(send_command == true)
			{
				// Opens the wait window, so the button shows the wait text until the connection
				// state changes or 10 s pass.
				p_TimerGooglePlayError.Restart();
			}
			else
			{
				// No command was sent, so the wait state is cleared at once.
				p_TimerGooglePlayError.Stop();
			}
		}
	}
	/// <summary>
	/// google play show achievements
	/// </summary>
	public void EventButtonGooglePlayAchievements()
	{
		if(AndroidGooglePlayServicesController.Initialized == true)
		{
			AndroidGooglePlayServicesController.Instance.DisplayAchievements();
		}
	}
	#endregion
}
// public class TitleMenu
