/*
 * Runs the shop screen, where the party trades items for gold. Open moves the heroes and all
 * backpack and equipped items into the shop's containers, and spawns stock Item objects from the
 * caller's Item2 list. The selection state (l_ActiveHero, l_ActiveItem, l_TabBackpackActive) is
 * shared by every handler, and each change ends in ShopDisplayItem, which redraws gold, counts,
 * containers and the buy/sell button. Buying and selling move one Item between l_ShopStock and
 * l_ScreenBase.Items, apply the same change to the save data and the Item2 list, then save. Open
 * must run before any Event method, since they all read l_ScreenBase and l_ShopStock; CloseScreen
 * undoes Open's hero changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class Shop : MonoBehaviour 
{
	#region constants

	/// <summary>
	/// Local positions inside v_Container_Equipment, used by ShowAllItems: Hero0 for
	/// activeItems[0], Hero1 for activeItems[1], Hero2 for passiveItems[0], Item1 for
	/// passiveItems[1] and Item2 for passiveItems[2].
	/// </summary>
	private const float vPosHero0X = -35f;
	private const float vPosHero0Y = -18f;
	private const float vPosHero1X = 35f;
	private const float vPosHero1Y = -18f;
	private const float vPosHero2X = 0f;
	private const float vPosHero2Y = -18f;

	private const float vPosItem1X = 0f;
	private const float vPosItem1Y = 17f;
	private const float vPosItem2X = -35f;
	private const float vPosItem2Y = 17f;

	#endregion


	#region variables

	public Transform							v_Container_Characters; 
	public ItemArrayBox 						v_Container_Backpack;
	public GameObject							v_Container_Equipment;
	public ItemArrayBox							v_Container_ShopStock;

	public tk2dButton							v_Button_TabBackpack;
	public tk2dButton							v_Button_TabEquipment;
	public tk2dSprite							v_TabMarker;
	public tk2dTextMesh							v_BackpackCount;

	public ItemDisplay							v_DisplayItemActive;
	public ItemDisplay							v_DisplayItemPassive;
	public tk2dSprite							v_SelectionMarkerItemEquipment;
	public tk2dTextMesh							v_Textmesh_GoldCurrent;
	public tk2dTextMesh							v_Textmesh_GoldItem;

	public tk2dButton 							v_ButtonBuySell;
	public tk2dButton							v_ButtonClose;
	public tk2dTextMesh							v_TextmeshButtonBuySell;

	public Animation2D							v_ShopOwner;
	public tk2dSprite							v_SelectionMarkerHero;
	public tk2dTextMesh							v_ShopTitle;
	public tk2dTextMesh							v_ShopStockCount;
	public SpeechBubble							v_Speechbubble;

	public PopupHelp							v_Popup_Help;


	/// <summary>
	/// Hero whose equipment the equipment tab shows; it is passed to the item displays.
	/// </summary>
	private CharacterHero							l_ActiveHero = null;
	/// <summary>
	/// Current selection; null means nothing is selected, which hides the buy/sell button.
	/// </summary>
	private Item									l_ActiveItem = null;
	private List<Item>								l_ShopStock = null;
	/// <summary>
	/// Holds the same list object the caller passed to Open, so the Add in SellItem and Remove in
	/// BuyItem change the caller's list, and the next Open spawns from it.
	/// </summary>
	private List<Item2>								l_InitialShopStock = null;
	private bool									l_TabBackpackActive = false;
	/// <summary>
	/// Open overwrites this and l_SavedDirection for every hero, so they hold the last hero's
	/// values; CloseScreen applies them to all heroes.
	/// </summary>
	private Transform								l_Parent = null;
	private eDirections								l_SavedDirection;
	private ScreenBase								l_ScreenBase = null;
	/// <summary>
	/// Button that had input focus before Open; CloseScreen gives focus back to it.
	/// </summary>
	private tk2dButton								l_ScreenButtonBuySells = null;

	/// <summary>
	/// Sized for three heroes and indexed like l_ScreenBase.Heroes; CloseScreen uses it to put each
	/// hero back.
	/// </summary>
	private Vector3[]								l_HeroesInitialPositions = new Vector3[3];

	private static readonly Color					COLOR_TEXTACTIVE = Color.white;
	private static readonly Color					COLOR_TEXTINACTIVE = Color.red;

	/// <summary>
	/// Local x of hero i inside v_Container_Characters during the shop, e.g. hero 1 stands at x =
	/// 80.
	/// </summary>
	private static readonly float[]					ARRAY_HEROPOSSSHOP = new float[] {40f, 80f, 120f};

	/// <summary>
	/// Non-null only between Open and CloseScreen.
	/// </summary>
	public static Transform							pActiveShop = null;

	#endregion


	#region methods

	public void Open(ref List<Item2> shopStock, string shopTitle, string shopEntrance)
	{
		l_ScreenBase = ScreenBase.Current;
		// Saved here because Open later moves focus to v_ButtonClose.
		l_ScreenButtonBuySells = l_ScreenBase.InputController.GetFocusedButton();

		// this screen has no animations. It pops in
		GeneralExtensions.SetLocalPosition(this, 160f, 120f);
		GeneralExtensions.Activate(this);

		for (int i = 0; i < l_ScreenBase.Heroes.Length; i++) 
		{
			CharacterHero currChar = l_ScreenBase.Heroes[i];
			l_Parent = currChar.transform.parent;
			// Position and facing are read before SetParent and SetLocalPosition change them.
			l_HeroesInitialPositions[i] = GeneralExtensions.GetLocalPosition(currChar);
			l_SavedDirection = currChar.animationBehavior.GetFacing();

			GeneralExtensions.SetParent(currChar, v_Container_Characters);
			GeneralExtensions.SetLocalPosition(currChar, ARRAY_HEROPOSSSHOP[i], 0f, 0f);
			currChar.animationBehavior.SetFacing(eDirections.Right);
			currChar.SetSelectorEnabled(true);
			currChar.SetSelectedCallback(EventSelectHero);
		}

		v_ShopOwner.Refresh(true, shopEntrance, false);
		v_ShopOwner.Play();
		v_ShopTitle.SetText(shopTitle);
		v_Speechbubble.Setup(null);
		v_Speechbubble.StartHiding();

		// ShowAllItems runs before the stock is spawned, and the stock before the containers are
		// initialized, so each container is given items that already sit under it.
		l_InitialShopStock = shopStock;
		ShowAllItems();
		l_ShopStock = CreateShopStockItems(ref l_InitialShopStock);
		v_Container_Backpack.Initialize(ref l_ScreenBase.Items, 
		                                2, 
		                                4);

		v_Container_ShopStock.Initialize(ref l_ShopStock, 
		                                 2, 
		                                 3);

		// The shop always opens on the backpack tab.
		l_TabBackpackActive = true;
		// SelectHero redraws through ShopDisplayItem. SelectItem then picks the first backpack
		// item, or null for an empty backpack, and redraws again.
		SelectHero(GeneralExtensions.GetFirst<CharacterHero>(l_ScreenBase.Heroes));

		if (!GeneralExtensions.IsEmpty<Item>(l_ScreenBase.Items))
		{
			SelectItem(GeneralExtensions.GetFirst<Item>(l_ScreenBase.Items));
		}
		else
		{
			SelectItem(null);
		}

		// RefreshUiElements runs after pActiveShop is set.
		pActiveShop = this.transform;
		ScreenBase.RefreshUiElements();
		l_ScreenBase.InputController.SetFocusedButton(v_ButtonClose);
	}
	

	// called when shop closes
	private void CloseScreen()
	{
		for (int i = 0; i < l_ScreenBase.Heroes.Length; i++) 
		{
			CharacterHero currChar = l_ScreenBase.Heroes[i];
			GeneralExtensions.SetParent(currChar, l_Parent);
			GeneralExtensions.SetLocalPosition(currChar, l_HeroesInitialPositions[i]);
			currChar.animationBehavior.Stop();
			currChar.animationBehavior.SetFacing(l_SavedDirection);
			currChar.SetSelectorEnabled(false);
		}
		
		// Destroys every Item still in stock, including items sold during this visit, since
		// SellItem added them. Bought items were removed from l_ShopStock and survive.
		for (int i = 0; i < l_ShopStock.Count; i++) 
		{
			Destroy(l_ShopStock[i].gameObject);
		}

		l_ShopStock.Clear();
		l_ShopStock = null;
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);

		GeneralExtensions.SetLocalPosition(this, 1000f, 1000f);
		GeneralExtensions.Deactivate(this);

		pActiveShop = null;
		// Gives focus back to the button saved by Open.
		l_ScreenBase.InputController.SetFocusedButton(l_ScreenButtonBuySells);
	}

	// called from Open
	// move backpack and equipped items into the shop containers
	private void ShowAllItems()
	{
		for (int i = 0; i < l_ScreenBase.Items.Count; i++) 
		{
			// Only reparents backpack items; ItemArrayBox.Initialize in Open receives the list
			// itself.
			GeneralExtensions.SetParent(l_ScreenBase.Items[i], v_Container_Backpack);
		}

		for (int i = 0; i < l_ScreenBase.Heroes.Length; i++) 
		{
			CharacterHero currChar = l_ScreenBase.Heroes[i];

			for (int j = 0; j < currChar.activeItems.Length; j++) 
			{
				if (currChar.activeItems[j] != null)
				{
					GeneralExtensions.SetParent(currChar.activeItems[j], v_Container_Equipment);
				}
			}

			for (int j = 0; j < currChar.passiveItems.Length; j++) 
			{
				if (currChar.passiveItems[j] != null)
				{
					GeneralExtensions.SetParent(currChar.passiveItems[j], v_Container_Equipment);
				}
			}
			

			// Slots are indexed directly, so activeItems needs at least two entries and
			// passiveItems at least three. Only activeItems[0] is highlighted.
			if (currChar.activeItems[0] != null)
			{
				GeneralExtensions.SetLocalPosition(currChar.activeItems[0], vPosHero0X, vPosHero0Y);
				currChar.activeItems[0].SetHighlighted(true);
			}

			if (currChar.activeItems[1] != null)
			{
				GeneralExtensions.SetLocalPosition(currChar.activeItems[1], vPosHero1X, vPosHero1Y);
				currChar.activeItems[1].SetHighlighted(false);
			}

			if (currChar.passiveItems[0] != null)
			{
				GeneralExtensions.SetLocalPosition(currChar.passiveItems[0], vPosHero2X, vPosHero2Y);
			}

			if (currChar.passiveItems[1] != null)
			{
				GeneralExtensions.SetLocalPosition(currChar.passiveItems[1], vPosItem1X, vPosItem1Y);
			}

			if (currChar.passiveItems[2] != null)
			{
				GeneralExtensions.SetLocalPosition(currChar.passiveItems[2], vPosItem2X, vPosItem2Y);
			}
		}
	}

	// called from Open
	// generate items depending on input item data. SubscribeToItemEvents
	private List<Item> CreateShopStockItems(ref List<Item2> initialStock)
	{
		List<Item> shopStock = new List<Item> ();
	
		for (int i = 0; i < initialStock.Count; i++) 
		{
			// Active entries are built by Item.CreateActive from their activeItem field. Passive
			// entries are spawned from the passive prefab and initialized with the whole Item2.
			// The switch skips other types.
			switch (initialStock[i].itemType)
			{
			case eItemTypes.Active:
				shopStock.Add(Item.CreateActive(initialStock[i].activeItem));
				// The item's child button routes clicks to ButtonHandlerDelegate, which selects
				// this item.
				shopStock[i].GetComponentInChildren<tk2dButton>().ButtonDownEvent += ButtonHandlerDelegate;

				GeneralExtensions.SetParent(shopStock[i], v_Container_ShopStock);
				break;

			case eItemTypes.Passive:
				shopStock.Add(PrefabManager.SpawnAndAttach(l_ScreenBase.v_PrefabManager.v_Prefab_ItemPassive).GetComponent<ItemPassive>());
				shopStock[i].Initialize(initialStock[i]);
				shopStock[i].GetComponentInChildren<tk2dButton>().ButtonDownEvent += ButtonHandlerDelegate;

				GeneralExtensions.SetParent(shopStock[i], v_Container_ShopStock);
				break;
			}
		}

		return shopStock;
	}

	// update this things basically
	private void ShopDisplayItem()
	{
		// A selected item outside the shop stock must belong to the open tab: in the backpack on
		// the backpack tab, or equipped by l_ActiveHero on the equipment tab. Otherwise the
		// selection is cleared and SelectItem(null) reenters this method to redraw. Example: a
		// backpack item is selected when the equipment tab is pressed; false != true, so it is
		// deselected.
		if (l_ActiveItem != null && !IsInShopStock(l_ActiveItem))
		{
			if (l_TabBackpackActive != l_ScreenBase.Items.Contains(l_ActiveItem) || 
			    (!l_TabBackpackActive && !l_ActiveHero.HasItemEquipped(l_ActiveItem)))
			{
				SelectItem(null);
				return;
			}
		}

		v_Textmesh_GoldCurrent.SetText(Globals.GetLocaleNumber(GameSession.CurrentSave.GetGold()));
		v_ShopStockCount.SetText(GeneralExtensions.FormatValue(this, TextKey.Shop_StockedItems) + ": " + l_ShopStock.Count.ToString());

		v_BackpackCount.text = GeneralExtensions.FormatValue(this, TextKey.Shop_Backpack);
		// Produces the label, a line break, then used/max, e.g. "5/12"; the text turns red when
		// GameSession reports no free backpack space.
		v_BackpackCount.text += ":\n" + GameSession.CurrentSave.Items.Count.ToString() + "/" + GameSession.GetMaxBackpackSize().ToString();

		if (GameSession.HasBackpackSpace())
		{
			v_BackpackCount.color = COLOR_TEXTACTIVE;
		}
		else
		{
			v_BackpackCount.color = COLOR_TEXTINACTIVE;
		}
		
		v_BackpackCount.Commit();

		v_Container_Backpack.SelectItem(l_ActiveItem);
		v_Container_Backpack.Refresh();

		v_Container_ShopStock.SelectItem(l_ActiveItem);
		v_Container_ShopStock.Refresh();

		// Hides the item visuals on all heroes; on the equipment tab only the active hero's items
		// are shown again.
		for (int i = 0; i < l_ScreenBase.Heroes.Length; i++) 
		{
			l_ScreenBase.Heroes[i].SetBreakStunnedItemVisible(false);
			l_ScreenBase.Heroes[i].SetPassiveItemsVisible(false);
		}

		if (l_TabBackpackActive)
		{
			GeneralExtensions.Activate(v_Container_Backpack);
			GeneralExtensions.Deactivate(v_Container_Equipment);
			GeneralExtensions.SetLocalPosition(v_TabMarker, (Vector2)GeneralExtensions.GetLocalPosition(v_Button_TabBackpack));
		}
		else
		{
			GeneralExtensions.Deactivate(v_Container_Backpack);
			GeneralExtensions.Activate(v_Container_Equipment);
			GeneralExtensions.SetLocalPosition(v_TabMarker, (Vector2)GeneralExtensions.GetLocalPosition(v_Button_TabEquipment));
			
			l_ActiveHero.SetActiveItemsVisible(true);
			l_ActiveHero.SetPassiveItemsVisible(true);
		}

		// Both item panels and the equipment marker are hidden first. DisplayItemInfo then calls
		// ShowItem on the one matching the item type.
		GeneralExtensions.Deactivate(v_DisplayItemActive);
		GeneralExtensions.Deactivate(v_DisplayItemPassive);
		GeneralExtensions.Deactivate(v_SelectionMarkerItemEquipment);


		DisplayItemInfo();

		if (l_ActiveItem != null)
		{

			v_Textmesh_GoldItem.SetText(Globals.GetLocaleNumber(l_ActiveItem.GetPrice()));
			GeneralExtensions.Activate(v_ButtonBuySell);

			// Buying is enabled only if gold covers the price. Example: gold 100, price 120
			// disables the button and turns the price red.
			if (IsInShopStock(l_ActiveItem))
			{
				if (GameSession.CurrentSave.GetGold() >= l_ActiveItem.GetPrice())
				{
					GeneralExtensions.SetButtonEnabled(v_ButtonBuySell, true, true);
					v_Textmesh_GoldItem.SetColor(Color.white);
				}
				else
				{
					GeneralExtensions.SetButtonEnabled(v_ButtonBuySell, false, true);
					v_Textmesh_GoldItem.SetColor(Color.red);
				}
				
				GeneralExtensions.SetText(v_ButtonBuySell, GeneralExtensions.FormatValue(this, TextKey.Shop_Buy));
			}
			else
			{
				GeneralExtensions.SetText(v_ButtonBuySell, GeneralExtensions.FormatValue(this, TextKey.Shop_Sell));
				v_Textmesh_GoldItem.SetColor(Color.white);

				// Potions cannot be sold: the button is disabled and the price shows "-".
				if (l_ActiveItem.GetItemType() == eItemTypes.Potion)
				{
					GeneralExtensions.SetButtonEnabled(v_ButtonBuySell, false, true);
					v_Textmesh_GoldItem.SetText("-");
				}
				else
				{
					GeneralExtensions.SetButtonEnabled(v_ButtonBuySell, true, true);
					
					// show the selection marker on the equipped item
					if (!l_ScreenBase.Items.Contains(l_ActiveItem))
					{
						GeneralExtensions.Activate(v_SelectionMarkerItemEquipment);
						GeneralExtensions.SetLocalPosition(v_SelectionMarkerItemEquipment, (Vector2)GeneralExtensions.GetLocalPosition(l_ActiveItem));
					}
				}
			}
		}
		else
		{
			v_Textmesh_GoldItem.SetText(string.Empty);
			GeneralExtensions.Deactivate(v_ButtonBuySell);
		}
	}

	// called when player wants to sell an item
	private void SellItem()
	{
		if (l_ActiveItem == null)
		{
			return;
		}

		// The player is paid the item's full GetPrice.
		int price = l_ActiveItem.GetPrice();

		// increase money amount
		GameSession.CurrentSave.AddGold(price, true);

		// add item data to initial stock, so when you reopen the shop this item will be there.
		l_InitialShopStock.Add(l_ActiveItem.GetData());

		// add item gameobject to shop stock list
		l_ShopStock.Add(l_ActiveItem);

		// remove the item from the backpack
		l_ScreenBase.RemoveItem(l_ActiveItem, ref l_ScreenBase.Items, false);

		// save progress
		SaveManager.SaveScores();

		// update UI to this trade
		SelectItem(null);

		v_Container_ShopStock.ScrollToBottom();
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.Sell);
		v_Speechbubble.ShowText(GeneralExtensions.FormatValue(this, TextKey.Shop_SpeechSell), 2f, 0f);
	}

	// called when player buys an item
	private void BuyItem()
	{
		if (l_ActiveItem == null)
		{
			return;
		}

		int price = l_ActiveItem.GetPrice();

		// Repeats the check that disables the button in ShopDisplayItem, so a purchase never
		// drives gold below zero.
		if (GameSession.CurrentSave.GetGold() < price)
		{
			return;
		}


		GameSession.CurrentSave.SpendGold(price);

		// Both the save data and the live Items list get the item, so the backpack shows it at
		// once and keeps it after saving.
		GameSession.CurrentSave.Items.Add(l_ActiveItem.GetData());

		l_ScreenBase.Items.Add(l_ActiveItem);

		// count items bought from the shop
		if (l_ActiveItem.GetData().possessionState == Item.eItemPossessionStates.OwnedByShop)
		{
			GameSession.CurrentSave.ItemsBought++;
			l_ActiveItem.GetData().possessionState = Item.eItemPossessionStates.JustBoughtFromShop;
		}

		// Removing the data keeps this item from being spawned on the next Open.
		l_InitialShopStock.Remove(l_ActiveItem.GetData());

		l_ShopStock.Remove(l_ActiveItem);

		SaveManager.SaveScores();

		SelectItem(null);

		v_Container_Backpack.ScrollToBottom();
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.Buy);
		v_Speechbubble.ShowText(GeneralExtensions.FormatValue(this, TextKey.Shop_SpeechBuy), 2f, 0f);
	}
	

	private void SelectItem(Item selectedItem)
	{
		// Every selection change goes through here, so the screen is always redrawn for the new
		// item.
		l_ActiveItem = selectedItem;

		ShopDisplayItem();
	}

	private void SelectHero(CharacterHero selectedHero)
	{
		for (int i = 0; i < l_ScreenBase.Heroes.Length; i++) 
		{
			// Resets all heroes, then only the selected one plays the walking loop. The hero
			// marker takes the selected hero's local x, e.g. 80 for the middle hero.
			l_ScreenBase.Heroes[i].animationBehavior.Stop();
			l_ScreenBase.Heroes[i].animationBehavior.SetFacing(eDirections.Right);
		}

		l_ActiveHero = selectedHero;
		l_ActiveHero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 0, 0.2f);
		GeneralExtensions.SetLocalX(v_SelectionMarkerHero, GeneralExtensions.GetLocalPosition(selectedHero).x);

		ShopDisplayItem();
	}

	
	// called from ShopDisplayItem
	private void DisplayItemInfo()
	{
		if (l_ActiveItem == null)
		{
			return;
		}

		switch (l_ActiveItem.GetItemType())
		{
		// Potions share the active-item panel; other types show no panel.
		case eItemTypes.Active:
		case eItemTypes.Potion:
			v_DisplayItemActive.ShowItem(l_ActiveItem, l_ActiveHero, ItemDisplay.eDisplayModes.eComplete);
			break;

		case eItemTypes.Passive:
			v_DisplayItemPassive.ShowItem(l_ActiveItem, l_ActiveHero, ItemDisplay.eDisplayModes.eComplete);
			break;
		}
	}

	/// <summary>
	/// Membership in l_ShopStock decides everywhere whether an item is bought or sold.
	/// </summary>
	private bool IsInShopStock(Item requiredItem)
	{
		return l_ShopStock.Contains(requiredItem);
	}



	public void EventButtonShopBack()
	{
		// Heroes and focus are restored before ScreenBase is told the shop closed.
		CloseScreen();
		l_ScreenBase.EventShopClosed();
	}

	public void EventButtonBuySell()
	{
		if (l_ActiveItem == null)
		{
			return;
		}

		if (IsInShopStock(l_ActiveItem))
		{
			BuyItem();
		}
		else
		{
			SellItem();
		}
	}

	/// <summary>
	/// Expects the clicked button to be a direct child of the Item; GetComponent on its parent
	/// finds that Item.
	/// </summary>
	public void ButtonHandlerDelegate(tk2dButton buttonDown)
	{
		EventSelectItem(buttonDown.transform.parent.GetComponent<Item>());
	}

	public void EventSelectItem(Item selectedItem)
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.Click);
		SelectItem(selectedItem);
	}

	public void EventSelectHero(CharacterHero selectedHero)
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.Click);
		SelectHero(selectedHero);
	}

	public void EventButtonTabBackpack()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
		l_TabBackpackActive = true;
		ShopDisplayItem();
	}

	public void EventButtonTabEquipment()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
		l_TabBackpackActive = false;
		ShopDisplayItem();
	}

	public void EventButtonInventory()
	{
		// Saves before leaving, since changing scene ends the shop visit.
		SaveManager.SaveScores();

		// Set return screen in case of pressing back button in inventory, so the game knows to return
		// to this menu.
		ScreenBase.LastLoadedScene = ScreenBase.CurrentScene;

		ScreenBase.Current.ChangeScene(eScenes.eSceneInventory, false, Fading.eFadingColors.Black, 0f);
	}

	public void EventButtonHelp()
	{
		// Opens the help popup; the shop state is left unchanged.
		v_Popup_Help.Open();
	}

	#endregion
}
