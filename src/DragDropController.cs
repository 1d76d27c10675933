/*
 * Runs a press, drag and drop gesture over ClickRegions driven by the mouse or a controller
 * cursor. BeginDrag records the pressed item and its start rectangle, and Update, called each
 * frame, moves it once it has travelled 8 units. While dragging, the item is tested for overlap
 * against its own start rectangle and each other draggable; the nearest overlap fires the enter
 * callback when it changes. On release an unhovered item returns to its start, a hovered target
 * goes to the drop callback, and the state resets.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class DragDropController {
	public delegate void EventDrop(GameObject item);
	public delegate void EventEnterDropArea(Vector2 position);
	public delegate void EventLeaveDropArea();
	/// <summary>
	/// Pressed waits for the move threshold; Dragging moves without overlap; Hovering has a drop
	/// candidate.
	/// </summary>
	private enum DragState { None = 0, Pressed = 1, Dragging = 2, Hovering = 3 }
	private ClickRegion pressedItem;
	private DragState state;
	private Vector2 pressedMouse, targetPosition;
	private float widget_left, widget_right, widget_top, widget_bottom;
	private List<ClickRegion> itemsToDrop;
	private ClickRegion closestItem;
	
	private EventEnterDropArea eventEnterDropArea;
	private EventLeaveDropArea eventLeaveDropArea;
	private EventDrop eventDrop;
	
	private float[] mouseData;
	private static readonly float MoveThreshold = 8f;
	
	public DragDropController(List<ClickRegion> toDrop, float[] mouseData, 
		EventEnterDropArea eventEnterDropArea, EventLeaveDropArea eventLeaveDropArea, EventDrop eventDrop)
	{
		itemsToDrop = toDrop;
		pressedItem = null;
		closestItem = null;
		state = DragState.None;
		
		this.eventEnterDropArea = eventEnterDropArea;
		this.eventLeaveDropArea = eventLeaveDropArea;
		this.eventDrop = eventDrop;
		this.mouseData = mouseData;
	}
	
	public List<ClickRegion> GetDraggables() { return itemsToDrop; }

	public ClickRegion GetDraggedItem() { return pressedItem; }

	public bool IsDragActive()
	{
		return state == DragState.Dragging || state == DragState.Hovering;
	}
	
	public void SetDraggables(List<ClickRegion> itemsToDrop)
	{
		this.itemsToDrop = itemsToDrop;
	}
	
	public void BeginDrag(ClickRegion item, Vector2 mousePosition)
	{
		// A second press during a gesture is ignored.
		if (state != DragState.None) return;
		pressedItem = item;
		state = DragState.Pressed;
		pressedMouse = mousePosition;
		// The start position is used to snap back after a drag with no overlap, and as the enter
		// point when hovering over the item's own start area.
		targetPosition = (Vector2)pressedItem.Target.GetLocalPosition();
		widget_left = pressedItem.GetLeft();
		widget_right = pressedItem.GetRight();
		widget_top = pressedItem.GetTop();
		widget_bottom = pressedItem.GetBottom();
		
		if (ScreenBase.IsNavigationEnabled())
			ScreenBase.Current.InputController.SetButtonGroup(this);
	} 
	
	public void Update()
	{
		// Nothing happens, including release handling, while the list is null or empty.
		if (itemsToDrop == null || itemsToDrop.IsEmpty<ClickRegion>())
			return;
		
		bool upEvent = false; Vector2 position = new Vector2();
		if (ScreenBase.IsNavigationEnabled())
		{
			ControllerCursorNavigator navigator = ScreenBase.Current.InputController;
			// In navigation mode a release means no button is held.
			upEvent = navigator.GetPressedButton(true) == null;
			position = navigator.GetFocusedPosition();
		}
		else
		{
			upEvent = Input.GetMouseButtonUp(0);
			position = ScreenBase.GetMouseWorldPosition();
		}
		
		if (state == DragState.Pressed) {
			// Pressed at (100,100) with the cursor at (105,108): y moved 8, which meets the
			// threshold, so dragging starts.
			if( Mathf.Abs(position.x - pressedMouse.x) >= MoveThreshold || 
				Mathf.Abs(position.y - pressedMouse.y) >= MoveThreshold )
			{
				pressedItem.Target.Activate();
				state = DragState.Dragging;
			}
		}
		
		if (state == DragState.Dragging || state == DragState.Hovering) {
			pressedItem.PositionOnScreen(position, ScreenBase.IsNavigationEnabled() ? null : mouseData);
			float left = pressedItem.GetLeft(); float right = pressedItem.GetRight();
			float top = pressedItem.GetTop(); float bottom = pressedItem.GetBottom();
			
			ClickRegion closest = null; float minDist = 999999f;
			if (Globals.RectsOverlap(left, right, top, bottom, widget_left, widget_right, widget_top, widget_bottom))
			{
				// The start area is scored by distance from the start position and other items by
				// center distance; the lowest wins, and 999999 lets any overlap qualify.
				float startDist = Vector2.Distance((Vector2)pressedItem.Target.GetLocalPosition(), targetPosition);
				if (startDist < minDist) { minDist = startDist; closest = pressedItem; }
			}
			for (int i=0; i<itemsToDrop.Count; i++)
			{
				ClickRegion item = itemsToDrop[i];
				// Comparing Targets skips the dragged item's own entry in the list.
				if (item.Target != pressedItem.Target && 
					Globals.RectsOverlap(left, right, top, bottom, item.GetLeft(), item.GetRight(), item.GetTop(), item.GetBottom())) 
				{
					float dist = Vector2.Distance(pressedItem.GetCenter(), item.GetCenter());
					if (dist < minDist) { minDist = dist; closest = item; }
				}
			}
			
			if (closest != null)
			{
				bool changed = (closest != closestItem); 
				state = DragState.Hovering;
				closestItem = closest;
				if (changed) 
				{ 
					if (closestItem == pressedItem)
						eventEnterDropArea(targetPosition);
					else 
						eventEnterDropArea((Vector2)closestItem.Target.GetLocalPosition()); 
				}
			}
			else 
			{ 
				state = DragState.Dragging;
				closestItem = null;
				// This fires on every frame without overlap, not only when leaving an area.
				eventLeaveDropArea();
			}
		}
		
		if (upEvent)
		{
			switch (state)
			{
			case DragState.Dragging:
				pressedItem.Target.SetLocalPosition(targetPosition);
				break;
			case DragState.Hovering:
				closestItem.Target.SetLocalPosition(new Vector2(closestItem.Target.GetLocalPosition().x, closestItem.Target.GetLocalPosition().y));
				eventDrop(closestItem.Target);
				break;
			}
			
			if (ScreenBase.IsNavigationEnabled())
			{
				ScreenBase.Current.InputController.ClearButtonGroup();
				if (pressedItem != null)
					ScreenBase.Current.InputController.SetFocusedButton(pressedItem.Button);
			}
			// Every release resets, so a press that never passed the threshold simply ends.
			state = DragState.None;
			pressedItem = null;
			closestItem = null;
		}		
	}
}
