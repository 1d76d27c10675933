using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using System;
using Extensions;

/**
 * Class containing globally unchangeable settings.
 **/
public static class Globals
{
	//Mathematical PI constants:
	public const float Pi = Mathf.PI;
	public const float HalfPi = Mathf.PI/2.0f;
	public const float TwoPi = Mathf.PI*2.0f;
	
	//Other important values:
	public static readonly float Half = 0.5f;
	public static readonly float Quarter = 0.25f;
	public static readonly float Eighth = 0.125f;
	public static readonly float Tenth = 0.1f;

	public static readonly Vector3 ZeroVector = new Vector3(0,0,0);
	public static readonly Vector3 OneVector = new Vector3(1,1,1);
	
	//Defined colors:
	public static readonly Color PaleYellow = new Color32( 238, 231, 161, 255);
	public static readonly Color Aqua = new Color32( 63, 218, 218, 255);
	public static readonly Color Transparent = new Color( 0,0,0,0 );
	public static readonly char Quote = '"';
	private static readonly string[] d_Months_En = new string[]{"Jan","Feb","Mar","Apr","May","Jun","Jul","Aug","Sep","Oct","Nov","Dec"};
	private static readonly string[] d_Months_De = new string[]{"Jan","Feb","Mär","Apr","Mai","Jun","Jul","Aug","Sep","Okt","Nov","Dez"};
	
	public static readonly char pCHAR_DOLLAR = '$';
	public static readonly char pCHAR_TILDE = '~';
	public static readonly char pCHAR_PARAGRAPH = '§';
	public static readonly char pCHAR_MUE = 'µ';
	public static bool pPause = false;
	
	//--------------------------------- FUNCTIONS ---------------------------------
	
	/**
	 * Load a scene.
	 **/
	public static void LoadScene( eScenes pScene )
	{
		// The current scene is recorded and the old update handlers, prefab instance and popups
		// are cleared before the new level loads, so nothing from the old scene lingers.
		ScreenBase.CurrentScene = pScene;
		UpdateEvents.ClearUpdateHandlers();
		PrefabManager.pPrefabManagerGlobalInstance = null;
		Popup.ClearOpenPopups();
		// The level name is the enum member name without its first character, so each eScenes
		// member needs a one-character prefix before the scene name.
		Application.LoadLevel( pScene.ToString().Substring(1) );
	}
	
	/**
	 * Disable any touch input.
	 **/
	public static void DisableAllButtons()
	{
		// Only buttons present now are disabled; buttons created later stay enabled.
		UnityEngine.Object[] pArray = UnityEngine.Object.FindObjectsOfType( typeof(tk2dButton) );
		for( int i=0; i<pArray.Length; i++ )
		{
			((tk2dButton)pArray[i]).enabled = false;
		}
	}
	
	public static void AttachToCamera( Transform pInputObject )
	{
		// tk2dCamera.inst must exist in the scene, or this fails.
		GeneralExtensions.SetParent( pInputObject, tk2dCamera.inst.transform );
	}
	
	
	/**
	 * Check if the given variable defines an existing object.
	 **/
	public static bool IsNotNull( object pObject )
	{
		if( pObject == null )
		{
			return false;
		}
		return true;
	}
	
	public static String VectorToString( Vector3 pVec )
	{
		return "(" + pVec.x.ToString() + "; " + pVec.y.ToString() + "; " + pVec.z.ToString() + ") ";
	}
	
	public static String VectorToString( Vector2 pVec )
	{
		return "(" + pVec.x.ToString() + "; " + pVec.y.ToString() + ") ";
	}
	
	public static String FormatSigned( int pValue )
	{
		if( pValue < 0 )
		{
			return pValue.ToString();
		}
		else if( pValue > 0 )
		{
			return "+" + pValue.ToString();
		}
		else
		{
			// Zero is shown as "+-0", so every result carries a sign.
			return "+-0";
		}
	}
	
	public static T ParseEnum<T>(String pEnumString)
	{
		try {
			return (T)Enum.Parse(typeof(T), pEnumString, true);
		}
		catch (Exception) {
			// If parsing fails, the first declared member comes back instead of an exception. The
			// T must be an enum with at least one member.
			return (T)Enum.GetValues (typeof(T)).GetValue (0);
		}
	}
	
	public static string GetOneString( )
	{
		return 1.ToString();
	}
	
	
	/**
	 * Get the position of a point which is lying on a given circle's border.
	 **/
	public static Vector2 PolarOffset( Vector2 pCenter, float pRadius, float pAngle )
	{
		// pAngle is in degrees and 0 points along +x.
		return new Vector2( pCenter.x + pRadius * Mathf.Cos(pAngle * Mathf.Deg2Rad), 
		                    pCenter.y + pRadius * Mathf.Sin(pAngle * Mathf.Deg2Rad) );
	}
	
	/**
	 * An AABB collision checking between two rectangles.
	 **/
	public static bool RectsOverlap(float pLeft1, float pRight1, float pTop1, float pBottom1, float pLeft2, float pRight2, float pTop2, float pBottom2)
	{
		// The top edge is the larger value here, so y grows upward. Touching edges count as
		// overlapping.
		if (pLeft1 > pRight2)
		{
			return false;
		}
		if (pRight1 < pLeft2)
		{
			return false;
		}
		if (pTop1 < pBottom2)
		{
			return false;
		}
		if (pBottom1 > pTop2)
		{
			return false;
		}
		return true;
	}
	
	/**
	 * Smootly start (slow) and end (slow) between a range of values
	 * Smootly - Approach function.
	 **/
	public static float EaseInOut( float pSpeed )
	{
		// (cos(pi*t)+1)/2 goes from 1 to 0 as t goes from 0 to 1, so one minus it is an S-curve: 0
		// at t=0, 0.5 at t=0.5, 1 at t=1.
		return ClampUnit( 1.0f-(Mathf.Cos(Pi * pSpeed) + 1)*0.5f );
	}
	
	/**
	 * Linear interpolation between a range of values.
	 **/
	public static float Lerp( float pValue1, float pValue2, float pSpeed )
	{
		// pSpeed is not clamped, so values outside 0 to 1 extrapolate past the ends.
		float pEnhanced = 0+pSpeed;
		return pValue1+(pValue2-pValue1)*pEnhanced;
	}
	
	
	/**
	 * Smootly start (slow) and end (slow) between a range of values
	 **/
	public static float LerpEased( float pValue1, float pValue2, float pSpeed )
	{
		return( pValue1+(pValue2-pValue1)*EaseInOut(pSpeed) );
	}
	
	/**
	 * Sine curve: start (fast) and end (slow) between a range of values
	 **/
	public static float LerpSine( float pValue1, float pValue2, float pSpeed )
	{
		// sin(t*pi/2) reaches 0.71 at t=0.5, so the start is fast. The result is clamped, so t
		// outside 0 to 1 does not overshoot.
		return( pValue1+(pValue2-pValue1)*ClampUnit(Mathf.Sin(pSpeed*HalfPi)) );
	}
	
	/**
	 * Cosine curve: start (slow) and end (fast) between a range of values
	 **/
	public static float LerpCosine( float pValue1, float pValue2, float pSpeed )
	{
		// cos(pi + t*pi/2) rises from -1 to 0, so the factor runs from 0 to 1, slow at first.
		// t=0.5 gives about 0.29.
		return( pValue1+(pValue2-pValue1)*ClampUnit(1.0f+Mathf.Cos(Pi+pSpeed*HalfPi)) );
	}
	
	/**
	 * Linear Lerp of Vector2.
	 **/
	public static Vector2 Lerp( Vector2 pValue1, Vector2 pValue2, float pSpeed )
	{
		return new Vector2( Lerp(pValue1.x, pValue2.x, pSpeed),
		                    Lerp(pValue1.y, pValue2.y, pSpeed) );
	}
	
	/**
	 * Sine curve: start (fast) and end (slow) between a range of values
	 **/
	public static Vector2 LerpSine( Vector2 pValue1, Vector2 pValue2, float pSpeed )
	{
		return new Vector2( LerpSine(pValue1.x, pValue2.x, pSpeed),
		                    LerpSine(pValue1.y, pValue2.y, pSpeed) );
	}
	
	/**
	 * Cosine curve: start (slow) and end (fast) between a range of values.
	 **/
	public static Vector2 LerpCosine( Vector2 pValue1, Vector2 pValue2, float pSpeed )
	{
		return new Vector2( LerpCosine(pValue1.x, pValue2.x, pSpeed),
		                    LerpCosine(pValue1.y, pValue2.y, pSpeed) );
	}
	
	/**
	 * Round a float value to the nearest whole number.
	 **/
	public static float RoundToNearest( float pValue )
	{
		// Halves round away from zero: 2.5 gives 3 and -2.5 gives -3. The cast to int truncates
		// toward zero after the half is added or subtracted.
		return (int)((pValue >= 0)
					 ? ( pValue + 0.5f )
					 : ( pValue - 0.5f ));
	}
	
	/**
	 * Float to int conversion.
	 **/
	public static int RoundToInt( float pValue )
	{
		return (int) RoundToNearest( pValue );
	}
	
	/**
	 * Compare of int to min and max value.
	 **/
	public static int ClampInt( int pValue, int pMin, int pMax )
	{
		if( pValue < pMin )
		{
			return pMin;
		}
		else if( pValue > pMax )
		{
			return pMax;
		}
		return pValue;
	}
	
	/**
	 * Set minimum value of int to 0.
	 **/
	public static int ClampNonNegative( int pValue )
	{
		if( pValue < 0 )
		{
			return 0;
		}
		return pValue;
	}
	
	public static void ClampNonNegative( ref int pValue )
	{
		if( pValue < 0 )
		{
			pValue = 0;
		}
	}
	
	/**
	 * Compare of float to min and max value.
	 **/
	public static float ClampFloat( float pValue, float pMin, float pMax )
	{
		if( pValue < pMin )
		{
			return pMin;
		}
		else if( pValue > pMax )
		{
			return pMax;
		}
		return pValue;
	}
	
	/**
	 * Set minimum value of float to 0.
	 **/
	public static float ClampNonNegativeFloat( float pValue )
	{
		if( pValue < 0.0f )
		{
			return 0.0f;
		}
		return pValue;
	}
	
	/**
	 * Set minimum and maximum value of float to 0 and 1 ((0,1) -> 0%-100%).
	 **/
	public static float ClampUnit( float pValue )
	{
		if( pValue < 0.0f )
		{
			return 0.0f;
		}
		if( pValue > 1.0f )
		{
			return 1.0f;
		}
		return pValue;
	}
	
	/**
	 * Convert int (0-100) to float (0.0-1.0).
	 **/
	public static float PercentToFloat( int pValue )
	{
		return 0.01f * pValue;
	}
	
	/**
	 * Convert int (0-100) to float (0.0-1.0).
	 * The input can be in the range of (0-100), but clamped.
	 **/
	public static float PercentToClampedFloat( int pValue )
	{
		return Mathf.Clamp01( 0.01f * pValue );
	}
	
	/**
	 * Convert float (0.0-1.0) to int (0-100).
	 **/
	public static float FloatToPercent( float pValue )
	{
		// The result is a whole number stored as a float, rounded half away from zero: 0.125 gives
		// 13.
		return RoundToInt( pValue * 100.0f );
	}
	
	/**
	 * Get fraction of an int compared to another int in range 0-1 (12/100 -> 0.12).
	 **/
	public static float RatioClamped( int pValueFracted, int pValueRef )
	{
		// A zero reference gives infinity or NaN from float division. Infinity clamps to 1, and
		// NaN passes through ClampUnit unchanged because both comparisons fail.
		return ClampUnit( (float)pValueFracted / (float)pValueRef );
	}
	
	/**
	 * Check if an int is even.
	 **/
	public static bool IsEven( int pValue )
	{
		return pValue % 2 == 0;
	}
	
	/**
	 * Check if an int is odd.
	 **/
	public static bool IsOdd( int pValue )
	{
		// A negative odd number has remainder -1, which is why this tests "not zero" rather than
		// "equals 1".
		return !(pValue % 2 == 0);
	}
	
	/**
	 * Get a list of three integers containing year, month and day in this sequence.
	 **/
	public static List<int> GetTodayParts()
	{
		List<int> pList = new List<int>();
		DateTime pTime = DateTime.Now;
		pList.Add(pTime.Year);
		pList.Add(pTime.Month);
		pList.Add(pTime.Day);
		return pList;
	}
		
	/**
	 * Get a string with a date info formatted for the current language.
	 **/
	public static string FormatDate( List<int> pInfoList )
	{
		// The list must hold year, month and day in that order, as GetTodayParts builds it, with
		// at least three entries.
		int pYear = pInfoList[0];
		int pMonth = pInfoList[1];
		int pDay = pInfoList[2];
		string pMonthString = "???";
		if( pMonth >= 1 && pMonth <= 12 )
		{
			if( GameSettings.CurrentLanguage == GameSettings.eLanguages.German )
			{
				pMonthString = d_Months_De[pMonth-1];
			}
			else
			{
				pMonthString = d_Months_En[pMonth-1];
			}
		}
		// Every month except May gets an abbreviation dot, in both languages, because "May" and
		// "Mai" are already whole words. An out-of-range month gives "???.".
		if( pMonth != 5 ) 
		{
			pMonthString += ".";
		}
		if( GameSettings.CurrentLanguage == GameSettings.eLanguages.German )
		{
			// German puts the day first, as in "3. Mär. 2024"; other languages give "Mar. 3.
			// 2024".
			return "" + pDay + ". " + pMonthString + " " + pYear;
		}
		else
		{
			return "" + pMonthString + " " + pDay + ". " + pYear;
		}
	}
	
	/**
	 * Gets a locale specific string from a given number.
	 **/
	public static string GetLocaleNumber( int pNumber )
	{
		string pFormat = pNumber.ToString("N0",System.Globalization.CultureInfo.InvariantCulture);
		if( GameSettings.CurrentLanguage == GameSettings.eLanguages.German )
		{
			// The invariant group separator is a comma, so German gets 1234567 as "1.234.567". N0
			// rounds to whole numbers and adds no decimal point, so no other separator changes.
			pFormat = pFormat.Replace(",", ".");
		}
		return pFormat;
	}
	
	/**
	 * Name says all.
	 **/
	public static void SetTruncatedText( tk2dTextMesh pText, string pString, int pMaxWidth )
	{
		pText.SetText( TruncateWithEllipsis( pText, pString, pMaxWidth ) );
	}
	
	/**
	 * Name says all.
	 **/
	public static int MeasureTextWidth( tk2dTextMesh pText, string pString )
	{
		return RoundToInt( pText.GetMeshDimensionsForString( pString ).x );
	}
	
	/**
	 * Name says all. Uses the standard text of the object.
	 **/
	public static int MeasureTextWidth( tk2dTextMesh pText )
	{
		return MeasureTextWidth( pText, pText.text );
	}
	
	/**
	 * Name says all.
	 **/
	public static string TruncateWithEllipsis( tk2dTextMesh pText, string pString, int pMaxWidth )
	{
		// A closing quote is kept after the ellipsis, so a quoted string stays quoted when
		// shortened.
		bool pShouldEndCharBeQuotes = pString.EndsWith( "\"" );
		int pWidthInPexelingString = MeasureTextWidth( pText, pString );
		if( pWidthInPexelingString <= pMaxWidth )
		{
			return pString;
		}
		else
		{
			// One character is dropped per pass and the whole string is measured again with its
			// suffix, so cost grows with length times excess width. If even the bare suffix is
			// wider than pMaxWidth, Substring throws once the string is empty.
			while( pWidthInPexelingString > pMaxWidth )
			{
				pString = pString.Substring( 0, pString.Length-1 );
				pWidthInPexelingString = MeasureTextWidth( pText, pString + "..." + (pShouldEndCharBeQuotes? "\"" : string.Empty) );
			}
			return pString + "..." + (pShouldEndCharBeQuotes? "\"" : string.Empty);
		}
	}
	
	/**
	 * Pads the text with '|' characters until it reaches the given width.
	 **/
	public static void AppendCursorToWidth( tk2dTextMesh pText, int pMinWidth )
	{
		string pEndText = pText.text;
		// Bars are appended until the measured width reaches pMinWidth. This only ends if each "|"
		// adds width.
		while( MeasureTextWidth( pText, pEndText ) < pMinWidth )
		{
			pEndText += "|";
		}
		pText.SetText( pEndText );
	}
}
