/*
 * Drives a splash scene through a state machine: fade in, hold, optional language and resolution
 * prompts, then a short delay before the title menu loads. Awake sets up logging and saving, and
 * it decides from whether saved settings loaded that the prompts are needed. Start hides the
 * prompt containers, writes the version text and starts the fade timer. Update advances the one
 * shared timer every frame and acts on the current state. The public Event methods set choice
 * flags and move the state on, and ScreenFinished is the common exit that schedules the scene
 * change.
 */
using UnityEngine;
using Extensions;

public class Splashscreen : MonoBehaviour
{
	public PrefabManager	v_PrefabManager;
	public tk2dSprite		v_Fading;
	public Container		v_OptionsLanguage;
	public Container		v_OptionsResolutionENG;
	public Container		v_OptionsResolutionGER;
	public GameObject		v_Frame;

	public tk2dTextMesh		v_TextMesh_Version;

	/// <summary>
	/// Static, so the resolution is applied only once per run even when this scene is loaded again.
	/// </summary>
	private static bool b_SceneInitialized = false;
	/// <summary>
	/// Static, so it can be set before the scene loads. When set, the next fade completion holds
	/// for only 0.1 seconds, and Update then clears it.
	/// </summary>
	public static bool skipIntro = false;

	private enum SplashState
	{
		FadeIn,
		Hold,
		LanguageSelect,
		ResolutionSelect,
		LoadMenu
	}

	private Timer m_Timer;
	private SplashState m_State;
	private bool m_OptionsNecessary;
	/// <summary>
	/// The event methods keep these two flags exclusive. While both are false no language is
	/// chosen, and the OK button (button 0) stays disabled.
	/// </summary>
	private bool m_OptionsLanguage_ButtonGER_IsActive;
	private bool m_OptionsLanguage_ButtonENG_IsActive;
	private Container m_OptionsResolutionActive;
	/// <summary>
	/// Becomes true once fullscreen or pixel-perfect is picked, and that enables the resolution OK
	/// button.
	/// </summary>
	private bool m_OptionsResolution_ButtonScreenOrBorder_IsActive;
	
	private readonly float m_Time_Fade = 0.3f;
	private readonly float m_Time_IdleSec = 4.0f;		// in seconds
	private readonly float m_Time_IdleSec_Mobile = 9.0f;	// in seconds

	// Use this for initialization
	void Awake()
	{
		FileLogger.Initialize();
		
		// Don't want to retrieve this instance in every script.
		PrefabManager.pPrefabManagerGlobalInstance = v_PrefabManager;

		SaveManager.Initialize();

		// Check if we need the options
		m_OptionsNecessary = !SaveManager.LoadSettings();

		if (!b_SceneInitialized)
		{
			SceneInitializer.ApplyResolution();
			// Do not initialize again
			b_SceneInitialized = true;
		}
	}

	// Use this for initialization
	void Start()
	{
		FileLogger.Initialize();
		
		// Hide
		GeneralExtensions.Deactivate(v_Frame);
		GeneralExtensions.Deactivate(v_OptionsLanguage);
		GeneralExtensions.Deactivate(v_OptionsResolutionENG);
		GeneralExtensions.Deactivate(v_OptionsResolutionGER);

		// Set Version Text
		string str = GameSession.BuildNumber.ToString();
		// For example, BuildNumber 123 gives "Version 1.23": the first digit, a dot, then the
		// remaining digits.
		str = "Version " + str.Substring(0,1) + "." + str.Substring(1);
		v_TextMesh_Version.SetText(str);
		
		// States
		m_State = SplashState.FadeIn;

		// FADING
		GeneralExtensions.SetAlpha(v_Fading, 1.0f);

		// Init first Timer
		m_Timer = new Timer(Timer.eTimerModes.Once, m_Time_Fade, true); // Must be very first
		m_Timer.Restart();

		ScreenBase.RefreshUiElements();

		if(Application.isMobilePlatform == false)
		{
			Cursor.SetCursor(v_PrefabManager.v_Cursor, Vector2.zero, CursorMode.Auto);
		}

		FileLogger.Initialize();
	}
	
	// Update is called once per frame
	void Update()
	{
		m_Timer.Update();

		switch (m_State)
		{
			////////////////////////////////////////////////
			case SplashState.FadeIn:
				// Alpha falls from 1 to 0 as progress runs from 0 to 1 over 0.3 seconds; at
				// halfway it is 0.5.
				GeneralExtensions.SetAlpha(v_Fading, 1.0f - m_Timer.GetProgress());

				if (m_Timer.IsComplete() )
				{
					m_State = SplashState.Hold;

					// FADING
					GeneralExtensions.SetAlpha(v_Fading, 0.0f);
					if (Splashscreen.skipIntro)
					{
						m_Timer.Play (0.1f, 0);// in seconds
					}
					else
					{
						float time = m_Time_IdleSec;
						// On macOS players the hold lasts 9 seconds instead of 4.
						if ((Application.platform == RuntimePlatform.OSXPlayer) || (Application.platform == RuntimePlatform.OSXDashboardPlayer))
						{
							time = m_Time_IdleSec_Mobile;
						}
						m_Timer.Play (time, 0);// in seconds
					}

					// Cleared so that a later visit shows the full hold unless the flag is set
					// again.
					Splashscreen.skipIntro = false;
				}
				break;

			////////////////////////////////////////////////
			case SplashState.Hold:
				if (m_Timer.IsComplete() )
				{
					if (m_OptionsNecessary)
					{
						m_State = SplashState.LanguageSelect;
						GeneralExtensions.Activate(v_OptionsLanguage);
						GeneralExtensions.SetLocalPosition(v_OptionsLanguage, 160F, 120F);
						m_OptionsLanguage_ButtonENG_IsActive = false;
						m_OptionsLanguage_ButtonGER_IsActive = false;

						// Disabled until a language checkbox sets a flag; the LanguageSelect case
						// enables it afterward.
						GeneralExtensions.SetButtonEnabled(v_OptionsLanguage.GetButton(0), false, true);

						ScreenBase.RefreshUiElements();
					}
					else
					{
						ScreenFinished();
					}
				}
				break;

			//////////////////////////////////////////////
			case SplashState.LanguageSelect:
				// The enabled state changes only when it differs from whether a language is
				// picked, so the button is not reset every frame.
				if ((m_OptionsLanguage_ButtonENG_IsActive || m_OptionsLanguage_ButtonGER_IsActive) != GeneralExtensions.IsEnabled(v_OptionsLanguage.GetButton(0 )) )
				{
					GeneralExtensions.SetButtonEnabled(v_OptionsLanguage.GetButton(0 ), m_OptionsLanguage_ButtonENG_IsActive || m_OptionsLanguage_ButtonGER_IsActive, true);
				}

				ScreenBase.SetCheckboxSprite(v_OptionsLanguage.GetSprite(1 ), m_OptionsLanguage_ButtonENG_IsActive);
				ScreenBase.SetCheckboxSprite(v_OptionsLanguage.GetSprite(2 ), m_OptionsLanguage_ButtonGER_IsActive);
				break;

			//////////////////////////////////////////////
			case SplashState.ResolutionSelect:
				if (m_OptionsResolution_ButtonScreenOrBorder_IsActive != GeneralExtensions.IsEnabled(m_OptionsResolutionActive.GetButton(0 )) )
				{
					GeneralExtensions.SetButtonEnabled(m_OptionsResolutionActive.GetButton(0 ), m_OptionsResolution_ButtonScreenOrBorder_IsActive, true);
				}
				// The two checkboxes stay unchecked until a choice is made, then mirror the
				// camera's fullscreen flag.
				ScreenBase.SetCheckboxSprite(m_OptionsResolutionActive.GetSprite(1 ), m_OptionsResolution_ButtonScreenOrBorder_IsActive && tk2dCamera.pOptionsResolutionFullscreen);
				ScreenBase.SetCheckboxSprite(m_OptionsResolutionActive.GetSprite(2 ), m_OptionsResolution_ButtonScreenOrBorder_IsActive && !tk2dCamera.pOptionsResolutionFullscreen);
				break;

			//////////////////////////////////////////////
			case SplashState.LoadMenu:
				// Waits out the 0.1 seconds started by ScreenFinished before loading.
				if (m_Timer.IsComplete() )
				{
					Globals.LoadScene (eScenes.eSceneTitleMenu);
				}
				break;
		}
	}

	/// <summary>
	/// Hides the frame, enters LoadMenu and restarts the timer at 0.1 seconds, so the menu loads on
	/// a later frame.
	/// </summary>
	void ScreenFinished()
	{
		GeneralExtensions.Deactivate(v_Frame);
		m_State = SplashState.LoadMenu;
		m_Timer.Play (0.1f, 0);// in seconds
	}

	public void EventCheckboxEnglish()
	{
		m_OptionsLanguage_ButtonENG_IsActive = true;
		m_OptionsLanguage_ButtonGER_IsActive = false;
	}

	public void EventCheckboxGerman()
	{
		m_OptionsLanguage_ButtonENG_IsActive = false;
		m_OptionsLanguage_ButtonGER_IsActive = true;
	}

	/// <summary>
	/// Any state but German, including no choice, selects English, and the settings are saved at
	/// once. Standalone desktop players finish here. Mobile and editor builds go on to the
	/// resolution prompt, unless the maximum resolution already equals pixel-perfect.
	/// </summary>
	public void EventButtonLanguageOk()
	{
		GeneralExtensions.Deactivate(v_OptionsLanguage);

		if (m_OptionsLanguage_ButtonGER_IsActive)
		{
			m_OptionsResolutionActive = v_OptionsResolutionGER;
			GameSettings.CurrentLanguage = GameSettings.eLanguages.German;
		}
		else
		{
			m_OptionsResolutionActive = v_OptionsResolutionENG;
			GameSettings.CurrentLanguage = GameSettings.eLanguages.English;
		}

		// Saving settings
		SaveManager.WriteSettings();

		if (!(Application.isMobilePlatform || Application.isEditor))
		{
			ScreenFinished();
		}
		else
		{
			if (tk2dCamera.pResolutionMaximumIsEqualPixelPerfect)
			{
				ScreenFinished();
				return;
			}
			GeneralExtensions.Activate(v_Frame);
			m_State = SplashState.ResolutionSelect;
			m_Timer.Play (0.1f, 0);// in seconds
			
			GeneralExtensions.Activate(m_OptionsResolutionActive);
			GeneralExtensions.SetLocalPosition(m_OptionsResolutionActive, 160F, 120F);

			GeneralExtensions.SetButtonEnabled(m_OptionsResolutionActive.GetButton(0 ), false, true);
			m_OptionsResolution_ButtonScreenOrBorder_IsActive = false;

			// Update buttons visibility internally!
			ScreenBase.RefreshUiElements();
		}
	}

	/// <summary>
	/// Updates the camera matrix at once, so the change shows before it is confirmed.
	/// </summary>
	public void EventCheckboxFullscreen()
	{
		tk2dCamera.pOptionsResolutionFullscreen = true;
		tk2dCamera.inst.UpdateCameraMatrix();
		m_OptionsResolution_ButtonScreenOrBorder_IsActive = true;
	}
	
	public void EventCheckboxPixelPerfect()
	{
		tk2dCamera.pOptionsResolutionFullscreen = false;
		tk2dCamera.inst.UpdateCameraMatrix();
		m_OptionsResolution_ButtonScreenOrBorder_IsActive = true;
	}

	/// <summary>
	/// Saves again so the resolution choice is stored along with the language.
	/// </summary>
	public void EventButtonResolutionOk()
	{
		SaveManager.WriteSettings();
		GeneralExtensions.Deactivate(m_OptionsResolutionActive);
		ScreenFinished();
	}
}
