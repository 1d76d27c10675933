/*
 * Shows one of several tab transforms at a time, chosen by a parallel button array with the same
 * indices. Initialize stores each button's index in pCustomValue, subscribes it, and selects tab
 * 0. The button overload plays a sound, then defers to the index overload, which switches tabs,
 * moves the marker and refreshes the UI.
 */
using UnityEngine;
using Extensions;

public class TabView : MonoBehaviour {

	// Der ausgewaehlte Button wird ein Stueck hochgeschoben, aufgrunden der Marker geschoben
	public Vector2			v_MarkerOffset	= new Vector2();
	
	// ID des zugeordneten Tabs
	public Transform[]		v_Tabs;
	public tk2dButton[]		v_Buttons;
	
	// Marker, der nachgezogen wird
	public Transform		v_Marker;
	
	private bool			mRefreshed				= false;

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
		
		// v_Buttons must have at least as many entries as v_Tabs.
		for(int i = 0; i < v_Tabs.Length; i++)
		{
			v_Tabs[i].SetLocalPosition(0f, 0f);
			v_Buttons[i].ButtonPressedEvent += EventButtonTab;
			v_Buttons[i].pCustomValue = i;
		}
			
		// The initial selection uses the index overload, so no sound plays at startup.
		EventButtonTab(0);
	}
	
	private void EventButtonTab(int _id)
	{
		v_Tabs.Deactivate();
		v_Tabs[_id].Activate();
		
		if(v_Marker != null)
		{
			v_Marker.SetLocalPosition((Vector2)v_Buttons[_id].GetLocalPosition());
			// The offset is applied after the marker is placed on the button, shifting it from
			// that button's position.
			GeneralExtensions.Translate(v_Marker, v_MarkerOffset);
		}
		
		ScreenBase.RefreshUiElements();
	}
	
	public void EventButtonTab(tk2dButton _button)
	{
		EventButtonTab(_button.pCustomValue);
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
	}
}
