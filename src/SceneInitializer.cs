/*
 * Builds a framed 320x240 play area under the camera: four frame sprites, a ring of background
 * tiles, and four huge black squares that double as buttons beyond the area's edges. Start builds
 * these pieces once. Update watches the window size, and in desktop windowed mode copies it into
 * the design settings, applies it and saves it. ApplyResolution clamps the design size between the
 * base size and the last reported resolution. ShowLoadScreen and HideLoadScreen create and destroy
 * a black overlay, and HideLoadScreen expects ShowLoadScreen to have run first.
 */
using Extensions;
using UnityEngine;

public class SceneInitializer : MonoBehaviour
{
	// Screen constants
	public const float BaseWidth		= 320f;
	public const float BaseHeight		= 240f;
	/// <summary>
	/// Adds a 7-unit frame on each side, giving 334 x 254.
	/// </summary>
	public const float pSCREEN_WIDTH_WITH_FRAME		= 320f + 2.0f * 7;
	public const float pSCREEN_HEIGHT_WITH_FRAME	= 240f + 2.0f * 7;

	enum eFrameParts
	{
		Top,
		Bottom,
		Left,
		Right,
		COUNT
	}

	public tk2dSpriteCollectionData	v_CollectionForBackground		= null;
	public GameObject				v_Prefab_BackgroundBlackness	= null;

	GameObject		_goBackgroundScreen		= null;
	GameObject		_goLoadscreenRoot		= null;

	/// <summary>
	/// Smaller Z is nearer for a camera facing +Z, so the load screen draws over the frame, the
	/// frame over the background tiles, and the tiles over the black squares.
	/// </summary>
	readonly float	Z_LOADSCREEN_DEPTH	= 0.3f;
	readonly float	Z_FRAME_DEPTH		= 1.0f;
	readonly float	Z_BACKGROUND_DEPTH	= 1.5f;
	readonly float	Z_BLACKNESS_DEPTH	= 2.0f;

	// Sizehinting
	int[]	_previousScreenSizes		= new int[2]{ -1, -1};

	void	Start()
	{
		// Stops a second Start from building the scene a second time.
		if( _goBackgroundScreen != null)
			return;
		
		_goBackgroundScreen = new GameObject("BackgroundScreen");
		Globals.AttachToCamera(_goBackgroundScreen.transform);
		_goBackgroundScreen.SetLocalPosition(0.0f, 0.0f, 0.0f);
		
		SetupFrame();
		SetupMainscreenBackground();
		SetupSidebarBlackness();
	}

	void	Update()
	{
		// The sizes start at -1, so this block also runs on the first frame.
		if( Screen.width != _previousScreenSizes[0] || Screen.height != _previousScreenSizes[1] )
		{
			// Auto-adjust scene size to the window size
			if( Application.isMobilePlatform == false &&
				tk2dCamera.pOptionsResolutionFullscreen == false )
			{
				// A 300x200 window gives a design size of 334x254, because the framed size is the
				// minimum.
				GameSettings.DesignWidth	= Mathf.Max(Screen.width , (int)pSCREEN_WIDTH_WITH_FRAME);
				GameSettings.DesignHeight	= Mathf.Max(Screen.height , (int)pSCREEN_HEIGHT_WITH_FRAME);

				ApplyResolution();
				SaveManager.WriteSettings();
			}

			// The camera matrix is refreshed on every size change, including fullscreen and
			// mobile.
			tk2dCamera.inst.UpdateCameraMatrix();

			_previousScreenSizes[0] = Screen.width;
			_previousScreenSizes[1] = Screen.height;
		}
	}

	public static void	ApplyResolution()
	{
		if( Application.isMobilePlatform == false )
		{
			Resolution[] resolutions = Screen.resolutions;
			if( resolutions == null || resolutions.IsEmpty() )
				return;
			
			if( tk2dCamera.pOptionsResolutionFullscreen )
			{
				// Unity lists resolutions in ascending order, so the last one is the highest.
				Screen.SetResolution( resolutions.Last().width , resolutions.Last().height , true );
			}
			else
			{
				// A design width of 2000 with a top resolution of 1920 becomes 1920, and a width
				// of 100 becomes 320.
				int		widthToUse = (int)Globals.ClampInt(GameSettings.DesignWidth , (int)BaseWidth , resolutions.Last().width);
				int		heightToUse = (int)Globals.ClampInt(GameSettings.DesignHeight , (int)BaseHeight , resolutions.Last().height);

				Screen.SetResolution(widthToUse , heightToUse , false);
				
				// Writes the clamped values back so the settings match the window size actually
				// set.
				GameSettings.DesignWidth	= widthToUse;
				GameSettings.DesignHeight	= heightToUse;
			}
		}
		else
		{
			// Phones don't work with the above method, so we'll just fullscreen the thing
			Screen.fullScreen = true;
		}
		tk2dCamera.inst.UpdateCameraMatrix();
	}

	public static void	SetFullscreen( bool enable )
	{
		// Acts only on a change, so nothing is re-applied or saved when the value stays the same.
		if( tk2dCamera.pOptionsResolutionFullscreen != enable )
		{
			tk2dCamera.pOptionsResolutionFullscreen = enable;
			
			ApplyResolution();
			SaveManager.WriteSettings();
		}
	}

	void	SetupFrame()
	{
		for( int k = 0; k < (int)eFrameParts.COUNT; k++ )
		{
			// The name comes from the enum, so the collection needs sprites named FrameTop,
			// FrameBottom, FrameLeft and FrameRight.
			string	frameSprite = "Frame" + ((eFrameParts)k).ToString();

			// Create a frame part
			GameObject	topFrame = new GameObject(frameSprite);
			tk2dSprite.AddComponent( topFrame , v_CollectionForBackground , v_CollectionForBackground.GetSpriteIdByName(frameSprite) );
			topFrame.transform.SetParent(_goBackgroundScreen);

			// Position according to part
			switch( (eFrameParts)k )
			{
			case eFrameParts.Top:
				// Positions are relative to a 0..320 by 0..240 area, so each part sits just
				// outside its edge.
				topFrame.transform.localPosition = new Vector3( 160f , 244f , Z_FRAME_DEPTH );
				break;
			case eFrameParts.Bottom:
				topFrame.transform.localPosition = new Vector3( 160f , -3f , Z_FRAME_DEPTH );
				break;
			case eFrameParts.Left:
				topFrame.transform.localPosition = new Vector3( -4f , 120f , Z_FRAME_DEPTH );
				break;
			case eFrameParts.Right:
				topFrame.transform.localPosition = new Vector3( 323f , 120f , Z_FRAME_DEPTH );
				break;
			}
		}
	}

	void	SetupMainscreenBackground()
	{
		float	backgroundWidth = 160f;
		float	backgroundHeight = 120f;
		
		// This works out to 2*320/160 = 4 columns and 2*240/120 = 4 rows.
		int		tilesNeededX = Globals.RoundToInt( 2.0f * BaseWidth / backgroundWidth );
		int		tilesNeededY = Globals.RoundToInt( 2.0f * BaseHeight / backgroundHeight );

		int		backgroundSprite = v_CollectionForBackground.GetSpriteIdByName("Game_Background");

		// We move the pivot so it makes more sense later on
		float	pivotOffsetX = -1.0f * 0.5f * BaseWidth + 0.5f * backgroundWidth;
		// The offsets are -80 and -60, so tile centres fall at x -80, 80, 240, 400 and y -60, 60,
		// 180, 300.
		float	pivotOffsetY = -1.0f * 0.5f * BaseHeight + 0.5f * backgroundHeight;

		for( int k = 0; k < tilesNeededX; k++ )
		{
			for( int j = 0; j < tilesNeededY; j++ )
			{
				// Skips the four tiles centred at x 80 or 240 and y 60 or 180, which lie inside
				// the base area, leaving a ring of 12 tiles.
				if( k >= 1 && k <= 2 && j >= 1 && j <= 2 )
					continue;

				// Create a background tile
				GameObject	backgroundTile = new GameObject("Background" + k.ToString() + "," + j.ToString() );
				tk2dSprite.AddComponent( backgroundTile , v_CollectionForBackground , backgroundSprite );
				backgroundTile.transform.SetParent(_goBackgroundScreen);

				// Position according to parts
				backgroundTile.transform.localPosition = new Vector3(
					pivotOffsetX + k * backgroundWidth,
					pivotOffsetY + j * backgroundHeight,
					Z_BACKGROUND_DEPTH );
			}
		}
	}

	void	SetupSidebarBlackness()
	{
		int		SolidPixel = v_CollectionForBackground.GetSpriteIdByName("SolidPixel");

		float	overlaySize = 50000 * 1.0f;

		for( int k = 0; k < (int)eFrameParts.COUNT; k++ )
		{
			// Create a blackness square
			GameObject	grayness = new GameObject("Blackness");
			grayness.transform.SetParent(_goBackgroundScreen);
			grayness.transform.localScale = new Vector3( overlaySize , overlaySize , 1.0f );
			
			switch( (eFrameParts)k )
			{
			case eFrameParts.Top:
				// Each square is pushed one overlay size beyond its edge of the base area.
				grayness.transform.localPosition = new Vector3( 0.0f, overlaySize + BaseHeight, Z_BLACKNESS_DEPTH );
				break;
			case eFrameParts.Bottom:
				grayness.transform.localPosition = new Vector3( 0.0f, -1.0f * overlaySize, Z_BLACKNESS_DEPTH );
				break;
			case eFrameParts.Left:
				grayness.transform.localPosition = new Vector3( -1.0f * overlaySize, 0.0f, Z_BLACKNESS_DEPTH );
				break;
			case eFrameParts.Right:
				grayness.transform.localPosition = new Vector3( overlaySize + BaseWidth, 0.0f, Z_BLACKNESS_DEPTH );
				break;
			}

			tk2dSprite	blackness = tk2dSprite.AddComponent( grayness , v_CollectionForBackground , SolidPixel );
			blackness.color				= Color.black;

			// Each square gets a button with no sprite swap, scaling or delay that fires on press.
			tk2dButton	blackButton = (tk2dButton)grayness.AddComponent(typeof(tk2dButton));
			blackButton.triggerOnMouseDownInsteadOfUp	= true;

			blackButton.buttonDownSprite		= string.Empty;
			blackButton.buttonUpSprite			= string.Empty;
			blackButton.buttonPressedSprite		= string.Empty;
			blackButton.targetScale				= 1.0f;
			blackButton.scaleTime				= 0.0f;
			blackButton.pressedWaitTime			= 0.0f;

			// Resizes the collider to match the scaled sprite.
			blackButton.ForceUpdateCollider();
		}
	}
	
	public void	ShowLoadScreen()
	{
		if( _goLoadscreenRoot != null )
			return;
		
		_goLoadscreenRoot = new GameObject("Loadscreen");
		Globals.AttachToCamera(_goLoadscreenRoot.transform);

		// Centres the overlay on the base area, in front of the frame.
		_goLoadscreenRoot.SetLocalPosition( 0.5f * BaseWidth, 0.5f * BaseHeight, Z_LOADSCREEN_DEPTH );
		
		tk2dSprite	graphic = tk2dSprite.AddComponent( _goLoadscreenRoot , v_CollectionForBackground , v_CollectionForBackground.GetSpriteIdByName("SolidPixel") );
		graphic.color				= Color.black;
		
		_goLoadscreenRoot.transform.localScale  = new Vector3( 0.5f * BaseWidth , 0.5f * BaseHeight , 1.0f );
	}

	public void	HideLoadScreen()
	{
		// There is no null check here, so this must follow ShowLoadScreen. Clearing the field lets
		// ShowLoadScreen build the overlay again.
		_goLoadscreenRoot.Deactivate();
		GameObject.Destroy(_goLoadscreenRoot);
		_goLoadscreenRoot = null;
	}
}
