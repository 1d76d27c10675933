using System;
using UnityEngine;
using System.Collections.Generic;
using Extensions;

/// <summary>
/// ItemArrayBox implements a grid with a scrollable list of InventoryItems. 
/// The inventory is scrollable via v_ArrowUp and v_ArrowDown buttons. 
/// Additionally a v_SelectionMarker is shown over the selected inventory item.
/// 
/// </summary>
public class ItemArrayBox : MonoBehaviour
{
	const float ContainerWidth = 0;
	const float ContainerHeight = 0;
	const float ContainerOffsetZ = -10; // ItemIcon stack should start lying on the ArrayBox

	const float GridCellSize = 35; // 28+7
	
	/// <summary>
	///  Actually it is scrollable only via buttons. Mouse scroll control is not provided
	/// </summary>
    public GameObject v_ArrowUp;		///>	Button to scroll up
    public GameObject v_ArrowDown;		///>	Button to scroll down
	
	/// <summary>
	///  Marks the selected item in the array.
	/// </summary>	
    public tk2dSprite v_SelectionMarker;
	
    #region ArrayContents
	/// <summary>
	///  Scrolling offset by rows.
	/// </summary>
	int ScrollOffsetRowsFirst;
	int ScrollOffsetRowsMax;
    List<Item> Array_Items;
    Item SelectedItem;

    int MaxRows;
    int MaxCols;
    #endregion

	/// <summary>
	/// Fills in items to show
	/// </summary>
	/// <param name="initial_contents">Initial contents.</param>
	/// <param name="rows_shown">Rows shown.</param>
	/// <param name="cols_shown">Cols shown.</param>
    public void Initialize(ref List<Item> initial_contents, int rows_shown=2, int cols_shown=4)
    {
        MaxRows = rows_shown;
        MaxCols = cols_shown;
        Array_Items = initial_contents;
		
		v_SelectionMarker.Deactivate();
    }
	
	public void Refresh()
    {
		// Last row index is (Count-1)/MaxCols; subtracting 1 keeps two rows in view. Example: 9
		// items, 4 cols gives rows 0..2, so max offset 1. With 0 items this is -1, and the clamp
		// below then yields -1 or 0 depending on ClampInt.
		ScrollOffsetRowsMax = (Array_Items.Count - 1) / MaxCols - 1;
		// Clamp after every change so arrow clicks and shrinking contents can never scroll past
		// either end.
		ScrollOffsetRowsFirst = Globals.ClampInt(ScrollOffsetRowsFirst, 0, ScrollOffsetRowsMax);
		
		UpdateScrollArrows();
		
        for (int i = 0; i < Array_Items.Count; i++)
        {
            Array_Items[i].SetParent(this);
			
			int row = i / MaxCols;
			int col = i - row * MaxCols;
			
			// Row relative to the top visible row; only shifts 0 and 1 are drawn, which ties the
			// view to two rows regardless of MaxRows.
			int rowShift = row - ScrollOffsetRowsFirst;
			
            // show the two rows in view, move the rest off screen
			if (rowShift == 0 || rowShift == 1)
			{
				Array_Items[i].Activate();
				Array_Items[i].SetLocalPosition(InitialItemPosition(rowShift, col));
				Array_Items[i].SetHighlighted(false);
			}
			else
			{
				Array_Items[i].Deactivate();
				// Hidden items are also parked far below so they cannot overlap visible cells.
				Array_Items[i].SetLocalPosition(0f, 0f - 6000.0f); //переставлять за экран
			}
        }
		
		// The marker follows the selected item only while it is still in this box; otherwise it is
		// hidden.
		if (SelectedItem != null && Array_Items.Contains(SelectedItem))
		{
			v_SelectionMarker.Activate();
			v_SelectionMarker.SetLocalPosition(SelectedItem.GetLocalPosition());
		}
		else
		{
			v_SelectionMarker.Deactivate();
		}
    }
	
	public Item GetFirstVisibleItem()
    {
		foreach (Item item in Array_Items)
		{
			if (item.IsVisible())
			{
				return item;
			}
		}
        return null;
    }
	
	Vector2 InitialItemPosition(int i, int j)
    {
		// Vector3 is built so Z offset is set, but the return converts to Vector2 and drops Z.
		return new Vector3(ContainerWidth + j * GridCellSize, ContainerHeight - i * GridCellSize, ContainerOffsetZ);
    }

	#region SelectionMarker logic
	/// <summary>
	/// Returns the index of the item cell at "point", or -1 if the point is outside the box.
	/// </summary>
	/// <param name="point">Point.</param>
	/// <param name="addAfterActiveItem">Allows the index right after the last item.</param>
	public int GetItemIndexAt(Vector2 point, bool addAfterActiveItem)
	{
		float deltaX = point.x - this.GetLocalPosition().x;
		float deltaY = this.GetLocalPosition().y - point.y;
		// Points up to one cell left of or above the origin still count, since rounding maps them
		// onto the first cell.
		if (deltaX < -GridCellSize|| deltaY < -GridCellSize
			|| deltaX > GridCellSize*MaxCols || deltaY > GridCellSize*MaxRows)
		{
			return -1;
		}
		int col = Globals.RoundToInt(deltaX / GridCellSize);
		int row = Globals.RoundToInt(deltaY / GridCellSize);
		col = Globals.ClampInt(col, 0, MaxCols-1);
		row = Globals.ClampInt(row, 0, MaxRows-1);
		// Grid row is converted to a list row by adding the scroll offset.
		row = row + ScrollOffsetRowsFirst;
				
		// With addAfterActiveItem the index may equal Count, an insertion slot after the last
		// item; never negative, so an empty box gives 0.
		int ArrayCount = Globals.ClampNonNegative(addAfterActiveItem ? Array_Items.Count : Array_Items.Count-1);
		int SelectedIndex = Globals.ClampInt(row * MaxCols + col, 0, ArrayCount);
		
        return SelectedIndex;
	}

	/// <summary>
	/// Returns the position of the item with the given index
	/// </summary>
	/// <returns>The item position.</returns>
	/// <param name="SelectedItemIndex">Item index.</param>
	public Vector2 GetItemPosition(int SelectedItemIndex)
    {
		int shiftr = (int)(SelectedItemIndex / MaxCols);
		int shiftc = SelectedItemIndex - shiftr*MaxCols;
		// Row relative to the scrolled view; rows out of view give positions outside the box.
		Vector2 position = InitialItemPosition(shiftr-ScrollOffsetRowsFirst, shiftc);
		position += (Vector2) this.GetLocalPosition();
		return position;
	}
	#endregion
	
	#region Scroll buttons callbacks
	/// <summary>
	/// Lists the indices of visible items, plus the next free index
	/// if the item is not in this ItemArrayBox and there is room left
	/// </summary>
	/// <param name="item">Item.</param>
	public List<int> GetVisibleIndices(Item item)
	{
		// Refresh first so IsVisible reflects the current scroll offset.
		Refresh();
		List<int> IndexesOfVisibleItems = new List<int>();
		for (int index = 0; index < Array_Items.Count; index++)
		{
			if (Array_Items[index].IsVisible())
			{
				IndexesOfVisibleItems.Add(index);
			}
		}
		if (!Array_Items.Contains(item)
			&& IndexesOfVisibleItems.Count < MaxCols * MaxRows)
		{
			if (IndexesOfVisibleItems.IsEmpty())
			{
				IndexesOfVisibleItems.Add(0);	
			}
			else
			{
				// Next free slot follows the last visible index, which is only a valid append spot
				// when the last row is in view.
				IndexesOfVisibleItems.Add(IndexesOfVisibleItems.Last() + 1);
			}
		}
		return IndexesOfVisibleItems;
	}

	public void SelectItem(Item sItem)
	{
		SelectedItem = sItem;
		Refresh();
	}
	
    public void ScrollToTop()
    {
        ScrollOffsetRowsFirst = 0;
		Refresh();
    }
	
	public void ScrollToBottom()
    {
		// The first Refresh recomputes the maximum from the current item count before it is used.
		Refresh(); // updates the maximum scroll offset
		ScrollOffsetRowsFirst = ScrollOffsetRowsMax;
		Refresh();
    }
	
	private void UpdateScrollArrows()
	{
        if (ScrollOffsetRowsFirst > 0)
        {
			v_ArrowUp.GetComponent<tk2dButton>().enabled = true;
            v_ArrowUp.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
			v_ArrowUp.GetComponent<tk2dButton>().enabled = false;
            v_ArrowUp.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.2f);
        }

        if (ScrollOffsetRowsFirst < ScrollOffsetRowsMax)
        {
			v_ArrowDown.GetComponent<tk2dButton>().enabled = true;
            v_ArrowDown.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
			v_ArrowDown.GetComponent<tk2dButton>().enabled = false;
            v_ArrowDown.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.2f);
        }
	}
	
    public void EventScrollArrowUp()
    {
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
		// May go below zero; Refresh clamps it back.
		ScrollOffsetRowsFirst--;
		Refresh();
    }

    public void EventScrollArrowDown()
    {
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
        ScrollOffsetRowsFirst++;
		Refresh();
    }
	#endregion
}
