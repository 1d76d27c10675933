/*
 * Maps an integer value from 0 to v_ScrollValueMax onto a handle between two end buttons and onto
 * the local offset of a scroll area. Clicking an end button calls SetValue without the instant
 * flag, which starts a timer; each Update then moves the shown value from its start toward the
 * target by the timer's progress. Pressing the handle starts a drag, and each Update derives an
 * instant value from the mouse until the left button is released. Initialize must run before
 * Update uses the timer and bar bounds.
 */
using UnityEngine;
using Extensions;

public class Scrollbar : MonoBehaviour {
	
	// Ein Klick auf den Pfeil nach oben oder nach unten soll den Wert um x-Elemente aendern.
	public int v_ScrollPerClick = 20;
	
	// Der Maximalwert fuer den ausgerechneten Wert
	public int v_ScrollValueMax = 200;
	
	// Die Geschwindigkeit des Scrollens mit der Maus
	public float v_ScrollSpeed = 300;
	
	// Links (bzw. oben) am Anfang
	public tk2dButton v_Button_Begin;
	
	// Rechts (bzw. unten) am Ende
	public tk2dButton v_Button_End;
	
	public tk2dSprite v_Handle;
	public tk2dSprite v_HandleHighlight;
	
	public GameObject v_ScrollArea; // Scrollbarer Bereich
	
	/// <summary>
	/// Guards Initialize so the button events are subscribed only once, even if it is called again.
	/// </summary>
	private bool			mRefreshed			= false;
	
	
	// Der aktuell berechnete Wert
	private int mValuePrevious = 0;
	
	// Der Zielwert
	private int mValue	= 0;
	
	// Der Startwert der Interpolation
	private int mValueDeprecated	= 0;
	
	// Das Ende der Bar
	private Vector2 mBarEnd;
	
	// Der Anfang der Bar
	private Vector2 mBarBegin;
	
	// Die Bar ist vertikal gerichtet
	private bool mBarVertical	= false;
	
	// Die Bar wird ausgewaehlt und are ready to use
	private bool mDragging		= false;
	
	// Der Abstand des Mausklicks vom Mittelpunkt des Handles
	private float mDraggOffset	= 0;
	
	// Der Zeitgeber, wie lange das Scrollen dauern soll
	private Timer mTimerSpeed;
	
	void Start()
	{
		Initialize();
	}

	public void Initialize()
	{
		if(mRefreshed)
		{
			return;
		}
		
		mRefreshed = true;
		
		v_Button_Begin.ButtonDownEvent	+= OnBeginButtonPressed;
		v_Button_End.ButtonDownEvent	+= OnEndButtonPressed;		
		v_Handle.GetComponent<tk2dButton>().ButtonDownEvent += OnHandlePressed;
		
		v_HandleHighlight.transform.localPosition = (Vector2)(new Vector2(0.5f, -0.5f));
		
		mValue =  mValuePrevious = mValueDeprecated = 0;
		
		// The bar counts as vertical when the two buttons differ in local y, for example begin at
		// y 0 and end at y -100.
		mBarVertical = !v_Button_Begin.GetLocalPosition().y.Equals(v_Button_End.GetLocalPosition().y);
		mTimerSpeed	= new Timer(Timer.eTimerModes.Once, 1.0f, false);
		
		if(mBarVertical)
		{
			// Both ends are inset by one handle size from their buttons; the drag clamp below
			// treats mBarEnd.y as the lower bound.
			mBarBegin 	= new Vector2(0.0f, v_Button_Begin.GetLocalPosition().y - v_Handle.GetHeight());
			mBarEnd 	= new Vector2(0.0f, v_Button_End.GetLocalPosition().y + v_Handle.GetHeight());
		}
		else
		{
			mBarBegin 	= new Vector2(v_Button_Begin.GetLocalPosition().x + v_Handle.GetWidth(), 0.0f);
			mBarEnd 	= new Vector2(v_Button_End.GetLocalPosition().x - v_Handle.GetWidth(), 0.0f);
		}
		
		v_Handle.SetLocalPosition(mBarBegin);
		
		if(v_ScrollArea)
			v_ScrollArea.SetLocalPosition(new Vector2(0.0f, 0.0f));
		
		mDragging 	= false;
	}
	
	
	// Update-Funktion
	void Update()
	{
		bool e_ValueChanged = false;
		
		if(mDragging)
		{
			float _move			= 0;
			float _percentage	= 0;
			
			if(mBarVertical)
			{
				// The mouse position is measured relative to the scrollbar's own world position,
				// minus the grab offset stored in OnHandlePressed, so the handle does not jump
				// under the cursor.
				_move = (ScreenBase.GetMouseWorldPosition().y + v_Handle.GetHeight() - mDraggOffset) - transform.GetWorldPosition().y;
				_percentage = _move / (mBarEnd.y - mBarBegin.y);
				
				v_Handle.SetLocalY(Globals.ClampFloat(mBarBegin.y + _move, mBarEnd.y, mBarBegin.y));
			}
			else
			{
				_move = (ScreenBase.GetMouseWorldPosition().x - v_Handle.GetWidth() - mDraggOffset) - transform.GetWorldPosition().x;
				_percentage = _move / (mBarEnd.x - mBarBegin.x);
				
				v_Handle.SetLocalX(Globals.ClampFloat(mBarBegin.x + _move, mBarBegin.x, mBarEnd.x));
			}

			// With a maximum of 200, a percentage of 0.25 gives 50; SetValue clamps to 0..max, so
			// dragging past either end gives 0 or the maximum.
			SetValue(Globals.RoundToInt(_percentage * v_ScrollValueMax), true);
			e_ValueChanged = true;
			
			// The frame of release still applies the dragged value before dragging stops.
			if(Input.GetMouseButtonUp(0))
			{
				mDragging = false;
			}
		}
		else
		{
			if(mTimerSpeed.IsRunning())
			{
				// Interpolates linearly: from 20 toward 40 at progress 0.5 gives 30.
				mValuePrevious = mValueDeprecated + Globals.RoundToInt(mTimerSpeed.GetProgress() * (mValue - mValueDeprecated));
				e_ValueChanged = true;
				
				UpdatePosition();
			}
			
			// On completion the shown value snaps to the exact target, removing rounding left by
			// the interpolation.
			if(mTimerSpeed.IsComplete())
			{
				mTimerSpeed.Stop();
				
				mValuePrevious = mValue;
				e_ValueChanged = true;
				
				UpdatePosition();
			}
		}
		
		v_HandleHighlight.SetVisible(mDragging);

		if(e_ValueChanged)
		{
			ScrollContent();
		}
	}
	
	void UpdatePosition()
	{
		if(IsEnabled())
		{
			// The handle sits at the fraction of the way from begin to end given by the shown
			// value against the maximum.
			v_Handle.SetLocalPosition(mBarBegin + ((mBarEnd - mBarBegin) * Globals.RatioClamped(mValuePrevious, v_ScrollValueMax)));
		}
		else
		{
			v_Handle.SetLocalPosition(mBarBegin);
		}
	}
	
	void ScrollContent()
	{
		if(v_ScrollArea != null)
		{
			Vector2 _pos = new Vector2();
			
			if(IsEnabled())
			{
				if(mBarVertical)
				{
					_pos = new Vector2(0.0f, (float)mValuePrevious);	
				}
				else
				{
					// The shown value is used directly as the offset: 50 moves vertical content to
					// y 50 and horizontal content to x -50.
					_pos = new Vector2(-(float)mValuePrevious, 0.0f);	
				}	
			}
			
			v_ScrollArea.SetLocalPosition(_pos);
		}		
	}
	
	public void SetValue(int _value, bool _instant = false)
	{
		// The new animation starts from the currently shown value, so a click during an animation
		// continues from where the handle is.
		mValueDeprecated 	= mValuePrevious;
		_value 				= Globals.ClampInt(_value, 0, v_ScrollValueMax);
		
		if(_instant)
		{
			mTimerSpeed.Stop();
			mValuePrevious = _value;
		}
		else
		{
			// Duration is the distance between the old and new targets divided by the speed: 20 /
			// 300 is about 0.067 seconds.
			mTimerSpeed.Play(Mathf.Abs(_value - mValue) / v_ScrollSpeed, 0f);

			mValuePrevious = mValueDeprecated;
		}
		
		mValue = _value;

		// Only the instant path refreshes at once; the animated path is left to Update.
		if(_instant)
		{
			UpdatePosition();	
			ScrollContent();	
		}
	}
	
	public bool IsEnabled()
	{
		return v_ScrollValueMax > 0;
	}
	
	public int GetValue()
	{
		// Returns the shown value, which lags the target while an animation runs.
		return mValuePrevious;
	}
	
	public void OnBeginButtonPressed(tk2dButton _button)
	{
		// Steps from the target rather than the shown value, so two quick clicks of 20 from a
		// target of 40 reach 80.
		if(IsEnabled())
			SetValue(mValue - v_ScrollPerClick);
	}
	
	public void OnEndButtonPressed(tk2dButton _button)
	{
		if(IsEnabled())
			SetValue(mValue + v_ScrollPerClick);
	}
	
	public void OnHandlePressed(tk2dButton _button)
	{
		if(!IsEnabled())
			return;
		
		if(ScreenBase.IsNavigationEnabled())
			return;
		
		// Stops any running animation so it cannot overwrite the dragged value.
		mTimerSpeed.Stop();
		mDragging = true;
		
		Vector2 _mouse = ScreenBase.GetMouseWorldPosition() - (Vector2)_button.GetWorldPosition();
		
		
		if(mBarVertical)
		{
			mDraggOffset = _mouse.y;
		}
		else
		{
			mDraggOffset = _mouse.x;
		}
	}
}
