/*
 * Moves a gamepad focus cursor between tk2dButtons on the current screen and fires clicks from the
 * gamepad button. RefreshFocus is the entry point: it builds the list of navigable buttons, either
 * from the assigned DragDropController or from triggerable buttons under ScreenBase.Current, and
 * keeps or repairs the focus. It then applies stick input through pUpdateCurrentCursor and
 * seekTarget, handles the press in setGamepadTrigger, and moves the spawned cursor frame onto the
 * result. Focus, the last clicked button and per-axis held flags persist between calls, so
 * step-once and click-once behaviour depends on RefreshFocus running repeatedly.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Extensions;


public class ControllerCursorNavigator
{
	// ==========================================================
	private enum eMoveAxes {
		eMoveAxisX,
		eMoveAxisY
	}
	private enum eMoveAxesComparer {
		Greater,
		Smaller
	}
	
	/// <summary>
	/// Spawns the cursor prefab once per navigator; every later call goes through pCloneCursor, so
	/// the prefab must carry a DynamicFrame.
	/// </summary>
	public ControllerCursorNavigator() {
		pCloneCursor = PrefabManager.SpawnAndAttach(PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_ControllerCursor).GetComponent<DynamicFrame>();
	}
	
	/// <summary>
	/// Shared by all instances; while false, RefreshFocus hides the cursor and SetFocusedButton
	/// ignores requests.
	/// </summary>
	public static bool NavigationEnabled = false;
	
	private DynamicFrame pCloneCursor;		
	
	private tk2dButton mCurrentTk2dButton=null;
	
	/// <summary>
	/// Whether each axis was past the dead zone on the previous call, so holding a direction steps
	/// only once.
	/// </summary>
	private bool mbXisMoved;
	private bool mbYisMoved;
	
	/// <summary>
	/// Button last clicked by the gamepad while the Button axis stays held; reset to null on
	/// release.
	/// </summary>
	private tk2dButton mPrevGamePadClicking=null;
	
	private DragDropController mLayout;
	
	/// <summary>
	/// Dead zone for the direction axes and the Button axis; magnitudes at or below 0.15 count as
	/// idle.
	/// </summary>
	private readonly float cfGamePadMinimumAxisSensitivity = 0.15f;
	
	public tk2dButton GetFocusedButton() {
		return mCurrentTk2dButton;
	}
	
	/// <summary>
	/// Returns the held-click button only while focus still rests on it; bForceReturn returns it
	/// even after focus has moved.
	/// </summary>
	public tk2dButton GetPressedButton(bool bForceReturn=false) {
		if (mPrevGamePadClicking == mCurrentTk2dButton || bForceReturn) {
			return mPrevGamePadClicking;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Falls back to the origin when nothing is focused, which callers cannot tell apart from a
	/// button at (0,0).
	/// </summary>
	public Vector2 GetFocusedPosition() {
		if (mCurrentTk2dButton != null) {
			return GeneralExtensions.GetWorldPosition(mCurrentTk2dButton);
		} else {
			return new Vector2(0,0);
		}
	}
	
	/// <summary>
	/// Requests are dropped while navigation is off or for null, leaving the old focus in place.
	/// </summary>
	public void SetFocusedButton(tk2dButton vButton) {
		if (NavigationEnabled && vButton != null) {
			mCurrentTk2dButton = vButton;
			pCloneCursor.SetButton(mCurrentTk2dButton);
		}
	}
	
	/// <summary>
	/// While a layout is set, only its draggables' buttons are navigable and its dragged item is
	/// skipped when moving.
	/// </summary>
	public void SetButtonGroup(DragDropController aMenuButtonLayout) {
		mLayout=aMenuButtonLayout;
	}
	
	public void ClearButtonGroup() {
		mLayout = null;
	}
	
	public void RefreshFocus() {
		//are dpad or joystick currently inactive?
		if (!NavigationEnabled || ScreenBase.Current == null) {
			GeneralExtensions.Deactivate(pCloneCursor);
			return;
		}
		
		tk2dButton[] _Tk2dButtons = ScreenBase.Current.transform.GetComponentsInChildren<tk2dButton>();
		List<tk2dButton> _listValidTk2dButtons = new List<tk2dButton>();
		
		///Set available buttons
		if (mLayout!=null) {
			foreach (ClickRegion cRow in mLayout.GetDraggables()) {
				if (cRow.Button!=null)
					_listValidTk2dButtons.Add(cRow.Button);
			}
		} else {
			foreach (tk2dButton vButton in _Tk2dButtons){
				if (vButton.IsTriggerable() && vButton.HasTriggerTarget()) {
					_listValidTk2dButtons.Add(vButton);
				}
			}
		}

		// Focus from an earlier call is dropped if that button is no longer navigable, then
		// rebuilt: screen default first, then the first listed button.
		if (mCurrentTk2dButton!=null && !_listValidTk2dButtons.Contains(mCurrentTk2dButton)) {
			//button was lost or deactivated
			mCurrentTk2dButton = null;
		}
		
		//no button selected, select the screen's default button
		if (mCurrentTk2dButton == null) {
			tk2dButton _buttonTest = (ScreenBase.Current.GetDefaultButton());
		
			// The default only counts if it is in the valid list, so a null or filtered-out
			// default leaves focus empty here.
			if (_listValidTk2dButtons.Contains(_buttonTest)) {
				mCurrentTk2dButton = _buttonTest;
			}
		}
		
		//still nothing selected, select first available button
		if (mCurrentTk2dButton == null && !GeneralExtensions.IsEmpty<tk2dButton>(_listValidTk2dButtons)) {
			mCurrentTk2dButton = GeneralExtensions.GetFirst<tk2dButton>(_listValidTk2dButtons);
		}
		
		//Set next target as current
		pUpdateCurrentCursor(_listValidTk2dButtons);
		
		// Runs after navigation, so a press on the same call as a move acts on the newly focused
		// button.
		setGamepadTrigger();

		// Applied after the click because setGamepadTrigger can clear the focus.
		pCloneCursor.SetButton(mCurrentTk2dButton);
		
	}

	/// <summary>
	/// A move along an axis is sought only when that axis was idle on the previous call; e.g.
	/// Vertical held at 0.9 for three calls moves up once, and moves again only after it returns
	/// within ±0.15.
	/// </summary>
	private void pUpdateCurrentCursor(List<tk2dButton> _button_list) {
		float _DpadX = Input.GetAxis ("Horizontal");
		float _DpadY = Input.GetAxis ("Vertical");
		
		bool _XisMoving = false;
		bool _YisMoving = false;
		
		//dpad positive directions
		if (_DpadY > cfGamePadMinimumAxisSensitivity) {
			if (!mbYisMoved)
				seekTarget (_button_list, eMoveAxes.eMoveAxisY, eMoveAxesComparer.Greater);
			_YisMoving = true;
		} if (_DpadY < -cfGamePadMinimumAxisSensitivity) {
			if (!mbYisMoved)
				seekTarget (_button_list, eMoveAxes.eMoveAxisY, eMoveAxesComparer.Smaller);
			_YisMoving = true;
		}

		if (_DpadX > cfGamePadMinimumAxisSensitivity) {
			if (!mbXisMoved)
				seekTarget (_button_list, eMoveAxes.eMoveAxisX, eMoveAxesComparer.Greater);
			_XisMoving = true;
		}
		if (_DpadX < -cfGamePadMinimumAxisSensitivity) {
			if (!mbXisMoved)
				seekTarget (_button_list, eMoveAxes.eMoveAxisX, eMoveAxesComparer.Smaller);
			_XisMoving = true;
		}
		
		mbXisMoved = _XisMoving;
		mbYisMoved = _YisMoving;
	}
	/// <summary>
	/// Two stages: first the current button's explicit neighbour list for that direction, taking
	/// the first entry that is navigable, not dragged and not current; otherwise the nearest
	/// navigable button strictly beyond the current one on the axis.
	/// </summary>
	private void seekTarget(List<tk2dButton> _button_list,eMoveAxes _axes, eMoveAxesComparer _type) {
		if (mCurrentTk2dButton == null)
			return;
		
		tk2dButton[] _buttons = null;
		
		if (_axes == eMoveAxes.eMoveAxisX) {
			if (_type == eMoveAxesComparer.Greater) {
				//return right direction
				_buttons = mCurrentTk2dButton.pContrInpRight;
			} else {
				//return left direction
				_buttons = mCurrentTk2dButton.pContrInpLeft;
			}
		} else {
			if (_type == eMoveAxesComparer.Greater) {
				//return up direction
				_buttons = mCurrentTk2dButton.pContrInpUp;
			} else {
				//return down direction
				_buttons = mCurrentTk2dButton.pContrInpDown;
			}
		}
		
		if (_buttons!=null) {
			tk2dButton vDraggedButton = null;
			if (mLayout != null) {
				vDraggedButton = mLayout.GetDraggedItem().Button;
			}
				
			foreach (tk2dButton vButton in _buttons) {
				if (vButton!=null && vButton!=vDraggedButton && _button_list.Contains (vButton) && vButton!=mCurrentTk2dButton) {
					mCurrentTk2dButton=vButton;
					return;
				}
			}
		}
		
		tk2dButton mvClosestButton = null;
		// Scores distance along the axis plus 0.8 times the offset across it, halved for buttons
		// sharing the current button's parent. Moving right from (0,0): (2,1) scores 2.8 and beats
		// (3,0) at 3, unless (3,0) is a sibling and scores 1.5.
		float mnValu=99999;
		float mnPos = _axes == eMoveAxes.eMoveAxisX ? GeneralExtensions.GetWorldPosition(mCurrentTk2dButton).x: GeneralExtensions.GetWorldPosition(mCurrentTk2dButton).y;
		float mnCmp = _axes == eMoveAxes.eMoveAxisX ? GeneralExtensions.GetWorldPosition(mCurrentTk2dButton).y: GeneralExtensions.GetWorldPosition(mCurrentTk2dButton).x;
		
		foreach(tk2dButton vButton in _button_list) {
			if (vButton == mCurrentTk2dButton) {
				continue;
			}
			
			if (mLayout != null && mLayout.GetDraggedItem().Button == vButton) {
				continue;
			}
			
			float X = _axes == eMoveAxes.eMoveAxisX ? GeneralExtensions.GetWorldPosition(vButton).x: GeneralExtensions.GetWorldPosition(vButton).y;
			float Y = _axes == eMoveAxes.eMoveAxisX ? GeneralExtensions.GetWorldPosition(vButton).y: GeneralExtensions.GetWorldPosition(vButton).x;
			
			// Strict comparison: buttons level with the current one on this axis are never
			// candidates.
			bool bAllowed = (_type == eMoveAxesComparer.Greater) ? X > mnPos : X < mnPos;
			
			if (bAllowed) {
				float m2 = Mathf.Abs (X-mnPos) + Mathf.Abs(Y-mnCmp) * 0.8f;
				
				if (vButton.transform.parent == mCurrentTk2dButton.transform.parent)
					m2 *=.5f;
				
				if (m2 < mnValu) {
					mnValu = m2;
					mvClosestButton = vButton;
				}
			}
			
			
		}
		
		// With no candidate the focus stays where it was.
		if (mvClosestButton != null) {
			mCurrentTk2dButton = mvClosestButton;
		}
	}
	
	/// <summary>
	/// Clicks on the press edge of the Button axis; while held, it clicks again on every call only
	/// if focus is still on the clicked button and that button sets pContrInpTriggerOnHoldDown.
	/// Releasing clears mPrevGamePadClicking so the next press clicks.
	/// </summary>
	private void setGamepadTrigger() {
		//Button just clicked?
		bool bGameButtonIsPressed = (Input.GetAxis("Button")>cfGamePadMinimumAxisSensitivity);
		
		if (bGameButtonIsPressed) {
			bool bTriggersOnButton = false;
			
			if (mPrevGamePadClicking == null) {
				if (mCurrentTk2dButton != null)
					bTriggersOnButton=true;
			} else if (mPrevGamePadClicking == mCurrentTk2dButton && 
			           mCurrentTk2dButton.pContrInpTriggerOnHoldDown) {
				bTriggersOnButton = true;
			}
			
			// Focus is cleared if the click left the button untriggerable, and the next
			// RefreshFocus picks a new one.
			if (bTriggersOnButton) {
				mPrevGamePadClicking = mCurrentTk2dButton;
				mCurrentTk2dButton.TriggerClick();
				
				// So check , if he is still triggerable after trigger.. else remove him
				if (!mCurrentTk2dButton.IsTriggerable()|| !mCurrentTk2dButton.HasTriggerTarget())
					mCurrentTk2dButton = null;
			}
		} else {
			mPrevGamePadClicking = null;
		}
	}
}
