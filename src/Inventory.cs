/*
 * Drives the party screen where the player views heroes, spends attribute points, equips,
 * reorders, trashes and drinks items. BuildScreen resolves level-ups, places the heroes, builds
 * two DragDropControllers (hero reordering and controller-driven item drags), then selects the
 * first hero and the first backpack item. UpdateScreen runs each frame: it animates the selected
 * hero, advances whichever item-drag path is active and rebuilds controller navigation. Mouse item
 * drags run through the InventoryDragState machine in UpdateDragAndDrop, which mirrors every
 * change to hero slots and the backpack into GameSession.CurrentSave so scene objects and save
 * stay in step. Drops and hero swaps end in SetHeroSelected, which reruns InitDataUpdate and
 * BackpackCounterUpdate to redraw stats, equipment layout and the selected item.
 */
using System.Collections.Generic;
using UnityEngine;
using Extensions;

/// <summary>
/// A screen for managing the inventory
/// </summary>
public class Inventory : ScreenBase
{
	#region enums

	/// <summary>
	/// Mouse drag lifecycle. The state is None until an item is pressed, Pressed until the pointer
	/// moves DropTolerance away, and Dragging while over no target. There is one DropOn value per
	/// target under the item, and the DropOn value held when the button is released decides what
	/// UpdateDragAndDrop applies.
	/// </summary>
	private enum InventoryDragState
	{
		None = 0,
		Pressed = 1,
		Dragging = 2,
		DropOnWeaponSlot = 3,
		DropOnSecondWeaponSlot = 4,
		DropOnBodySlot = 5,
		DropOnHeadSlot = 6,
		DropOnTrinketSlot = 7,
		DropOnBackpack = 8,
		DropOnTrash = 9,
		DropOnHeroPotion = 10,
	}

	#endregion

	#region constants

	/// <summary>
	/// Used by ResetHeroPositions as the local X of all three heroes, and twice in the equipment
	/// controller's height boundaries.
	/// </summary>
	private const float MarkerHero0Y = 22.0f;

	/// <summary>
	/// Local Y of the hero in slot 2, set by ResetHeroPositions.
	/// </summary>
	private const float MarkerHero1Y = 130.0f;

	/// <summary>
	/// Local Y of the hero in slot 1, set by ResetHeroPositions.
	/// </summary>
	private const float MarkerHero2Y = 165.0f;

	/// <summary>
	/// Used by ResetHeroPositions as the local Y of the hero in slot 0, which gives Y values of
	/// 200, 165 and 130 for slots 0, 1 and 2.
	/// </summary>
	private const float ItemPassive0X = 200.0f;

	/// <summary>
	/// Used by ResetHeroPositions as the local Z of all heroes.
	/// </summary>
	private const float ItemPassive0Y = 30.0f;

	/// <summary>
	/// Active slot 0 position in the equipment panel. BackpackCounterUpdate places items with it
	/// and UpdateDragAndDrop hit-tests drops with it, so moving a slot means changing only these
	/// constants.
	/// </summary>
	private const float ItemActive0X = 27.0f;

	private const float ItemActive0Y = 69.0f;

	private const float ItemActive1X = 97.0f;

	private const float ItemActive1Y = 69.0f;

	/// <summary>
	/// Passive slots 0, 1 and 2 hold body, head and trinket items, matching EquipPassiveItem(0/1/2)
	/// in the release switch.
	/// </summary>
	private const float ItemArmor0X = 62.0f;

	private const float ItemArmor0Y = 69.0f;

	private const float ItemArmor1X = 62.0f;

	private const float ItemArmor1Y = 104.0f;

	private const float ItemArmor2X = 27.0f;

	private const float ItemArmor2Y = 104.0f;

	private const float DragAndDropPopUpY = 80.0f;

	private const float IndicatorY = 151.0f;

	private const float IndicatorX = 295.0f;

	private const float DragAndDropItemBackdropSizeX = 80.0f;

	private const float LevelUpSkillSizeX = 6.0f;

	/// <summary>
	/// Seconds between toggles of the selected hero's idle and walking frames in UpdateScreen.
	/// </summary>
	private const float FlashInterval = 0.2f;

	/// <summary>
	/// Distance in world units, on either axis, the pointer must move from the press point before a
	/// press becomes a drag.
	/// </summary>
	private const float DropTolerance = 8.0f;

	/// <summary>
	/// Skill n is placed at (SkillPositionsX[n], SkillPositionsY[n]), and both arrays hold two
	/// entries, so a hero laid out in skill mode must have at most two skills.
	/// </summary>
	private static readonly float[] SkillPositionsX = new float[] { 76.0f, 76.0f };

	private static readonly float[] SkillPositionsY = new float[] { 104.0f, 64.0f };

	private static readonly Color ColorBackpackAvailable = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

	/// <summary>
	/// Backpack counter color once GameSession reports no free space.
	/// </summary>
	private static readonly Color ColorBackpackFull = new Color( 1.0f, 0.0f, 0.0f, 1.0f );

	/// <summary>
	/// Transparent fill that resets the flash on every drag frame; the heal and hover colors tint
	/// it over a potion target or an entered hero.
	/// </summary>
	private static readonly Color ColorFlashNone = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

	private static readonly Color ColorFlashHeal = new Color( 0.0f, 1.0f, 0.0f, 0.6f );

	private static readonly Color ColorFlashHover = new Color( 1.0f, 1.0f, 0.0f, 0.6f );

	#endregion

	#region node references, integrated in prefab

	/// <summary>
	/// Floating copy of the dragged item that follows the pointer, shown only during a drag.
	/// </summary>
	public GameObject v_DragAndDropItem = null;
	public tk2dSprite v_DragAndDropFlash = null;
	public tk2dSprite v_DragAndDropFlashFill = null;
	public tk2dSprite v_DragAndDropFlashBackpack = null;
	public tk2dSprite v_DragAndDropFlashTrash = null;
	/// <summary>
	/// One marker per hero slot, shown while that hero is alive and has unspent attribute points.
	/// </summary>
	public Flash[] v_LevelUpMarkers = null;

	/// <summary>
	/// Indexed by the integer value of eHeroAttributes to place the level-up sparks.
	/// </summary>
	public Transform[] v_LevelUpOverlays = null;

	/// <summary>
	/// Entries 0 to 4 show the gain for LIF, FAI, DEX, STR and INT in that order.
	/// </summary>
	public tk2dTextMesh[] v_LevelUpPointsPerAttribute = null;

	/// <summary>
	/// Indexed together with an item's shadowSprites, so this must hold at least as many sprites as
	/// any draggable item has.
	/// </summary>
	public tk2dSprite[] v_DragAndDropItemSprites = null;

	public tk2dSprite v_SelectionMarkerHero = null;
	public tk2dSprite v_SelectionMarkerItemEquipment = null;

	public tk2dTextMesh v_HeroLevelUpEXPLabel = null;

	/// <summary>
	/// Needs at least ten entries: name, subtitle, title, level, HP, experience, next-level
	/// experience, immunities header, element bonuses and status resistances (indices 0 to 9).
	/// </summary>
	public tk2dTextMesh[] v_HeroTexts = null;

	/// <summary>
	/// Life, Faith, Dexterity, Strength and Intelligence, in that order.
	/// </summary>
	public tk2dTextMesh[] v_HeroAttributes = null;

	/// <summary>
	/// Four resistances followed by physical and magical damage.
	/// </summary>
	public tk2dTextMesh[] v_HeroSkills = null;

	public GaugeBar v_HeroHPGauge = null;

	public tk2dTextMesh v_HeroSkillPoints = null;

	public tk2dTextMesh v_BackpackCount = null;

	public GameObject v_HeroLevelingContainer = null;

	public ItemDisplay v_DisplayItemActive = null;

	public ItemDisplay v_DisplayItemPassive = null;

	public tk2dButton v_Button_UsePotion = null;

	public tk2dTextMesh v_Textmesh_Gold = null;

	public tk2dTextMesh v_Popup_InfoTextMesh = null;

	public Popup v_Popup_Info = null;

	public Popup v_Popup_RoomOverview = null;

	public Popup v_Popup_LevelGained = null;

	public tk2dTextMesh v_Textmesh_RoomOverviewDungeon = null;

	/// <summary>
	/// Indexed by the save's difficulty value in RoomOverview.
	/// </summary>
	public tk2dSprite[] v_RoomOverviewMarkers = null;

	public PixelEffect v_Effect = null;

	public tk2dSprite v_InterfaceEquipment = null;

	public tk2dTextMesh[] v_TextmeshHeroSkillNames = null;

	public Transform v_Container_Buttons = null;

	public tk2dButton v_ButtonTown;
	public tk2dButton v_ButtonShop;
	public tk2dButton v_ButtonRoomOverview;
	public tk2dButton v_ButtonHelp;
	public tk2dButton v_ButtonQuestLog;
	public tk2dButton v_ButtonPause;

	public tk2dButton v_ButtonSwitchItemsSkills;

	public tk2dButton v_ButtonLevelUpAttributeLIF;

	public tk2dButton v_ButtonLevelUpAttributeSTR;

	public tk2dButton v_ButtonLevelUpAttributeDEX;

	public tk2dButton v_ButtonLevelUpAttributeINT;

	public tk2dButton v_ButtonLevelUpAttributeFAI;

	public tk2dButton v_ButtonItemDescriptionSelector;

	/// <summary>
	/// Shown in place of the button bar while an item is dragged; its bounds form the trash drop
	/// area.
	/// </summary>
	public Transform v_ButtonTrash;

	public tk2dSprite v_ButtonItemDescription = null;

	/// <summary>
	/// Lays out backpack items in the grid set up in BuildScreen and maps pointer positions to cell
	/// indices.
	/// </summary>
	public ItemArrayBox v_Container_Backpack = null;

	/// <summary>
	/// Parent for every hero's equipped items and skills while this screen shows them.
	/// </summary>
	public GameObject v_Container_Equipment = null;

	#endregion

	#region fields, integrated in prefab

	/// <summary>
	/// currently selected hero
	/// </summary>
	private CharacterHero v_HeroSelected = null;

	/// <summary>
	/// currently selected item
	/// </summary>
	private Item v_ItemSelected = null;

	/// <summary>
	/// Time carried toward the next FlashInterval toggle; reset when the hero changes.
	/// </summary>
	private float v_TimeSinceLastNudge = 0.0f;

	/// <summary>
	/// Which frame the selected hero shows: true for idle, false for the walking frame.
	/// </summary>
	private bool v_IsNudging = false;

	/// <summary>
	/// Mouse drag state; the controller path uses dragAndDropMonitorBackpack instead.
	/// </summary>
	private InventoryDragState v_DragAndDropMode = InventoryDragState.None;

	/// <summary>
	/// World position of the pointer at the press, compared against DropTolerance.
	/// </summary>
	private Vector2 v_DragAndDropModeDragStart = Vector2.zero;

	/// <summary>
	/// Set when a press starts. It is true if the pressed item sat in the backpack, which tells
	/// EquipActiveItem to move the item out of the backpack rather than swap the hero's two active
	/// slots.
	/// </summary>
	private bool v_ActiveSkillsWereSelected = false;

	/// <summary>
	/// Heal impact played on a hero after a potion takes effect.
	/// </summary>
	private EffectProfile v_DisplayProperty_LevelUpInit;

	/// <summary>
	/// Sparks played over an attribute after a successful level-up.
	/// </summary>
	private EffectProfile v_DisplayProperty_LevelUpSuccess;

	/// <summary>
	/// True shows item descriptions, false shows item values; the mode is kept across item
	/// selections.
	/// </summary>
	private bool v_IsDescriptionMode = false;

	/// <summary>
	/// Handles dragging a hero onto another hero to swap their slots.
	/// </summary>
	private DragDropController dragAndDropMonitorEquipment;
	/// <summary>
	/// Handles controller-driven item drags; only its enter callback does anything.
	/// </summary>
	private DragDropController dragAndDropMonitorBackpack;

	/// <summary>
	/// Hero index the potion drop targeted on the last drag frame, or -1. On release it picks the
	/// potion's target, and during the drag it triggers the enter sound when the target moves to
	/// another hero.
	/// </summary>
	private int dragAndDropMonitorPlaceholders = -1;

	#endregion

	#region ScreenBase methods

	protected override void BuildScreen()
	{
		v_DragAndDropMode = InventoryDragState.None;

		v_IsDescriptionMode = false;

		// Hooks hero events, places the heroes and runs TryLevelUp before anything reads hero
		// stats or levels.
		bool hasLevelUp = CheckAllAttributePoints();

		RefreshItems( false );

		// The backpack grid must exist before SetHeroSelected runs, because that call ends in
		// BackpackCounterUpdate and SelectItem, which both refresh the grid.
		v_Container_Backpack.Initialize( ref Items, 
			2, 4 );

		SetHeroSelected( Heroes.GetFirst<CharacterHero>() );
		// Starts in item mode and lays out the selected hero's equipment.
		SwitchActiveOrPassiveSkills( BattleGUI.ItemSlotKind.Item );

		List<ClickRegion> dragAndDropComponents = new List<ClickRegion>();
		// Each hero becomes a drop target for reordering; OnDropOnHero receives the hero's
		// GameObject.
		for( int h = 0; h < Heroes.Length; ++h )
		{
			dragAndDropComponents.Add( new ClickRegion( Heroes[h].gameObject, new Vector2( 32.0f, 32.0f ), new Vector2( 0.0f, -16.0f ) ) ); //half the hero height in Y
		}
		float[] heightBoundaries = new float[]
		{
			204.0f,
			126.0f,
			Inventory.MarkerHero0Y,
			Inventory.MarkerHero0Y,
		};
		dragAndDropMonitorEquipment = new DragDropController( 
			dragAndDropComponents, 
			heightBoundaries, 
			OnDragEnterEquipArea,
			OnDragLeaveEquipArea, 
			OnDropOnHero
		);

		// Starts with no draggables or boundaries; StartItemDrag supplies them when a controller
		// drag begins.
		dragAndDropMonitorBackpack = new DragDropController(
			null,
			null,
			OnDragEnterBackpack,
			OnDragLeaveBackpack,
			OnDropOnBackpack
		);

		// All drag visuals start hidden; UpdateScreen shows them only during a drag.
		v_DragAndDropItem.Deactivate();
		v_DragAndDropFlash.Deactivate();
		v_DragAndDropFlashBackpack.Deactivate();
		v_DragAndDropFlashTrash.Deactivate();

		InitDataUpdate();

		// In battle, or when coming from the library, the room overview is hidden and one of town
		// or shop is shown: the COUNT value of LastLoadedScene picks town, and any other scene
		// picks shop. Otherwise only the room overview button is shown.
		if( GameSession.GetCurrentStage() == GameStage.Battle ||
		    ScreenBase.LastLoadedScene == eScenes.eSceneLibrary )
		{
			v_ButtonRoomOverview.Deactivate();

			if( ScreenBase.LastLoadedScene != eScenes.COUNT )
			{
				v_ButtonTown.Deactivate();
				v_ButtonShop.Activate();
			}
			else
			{
				v_ButtonTown.Activate();
				v_ButtonShop.Deactivate();
			}
		}
		else
		{
			v_ButtonTown.Deactivate();
			v_ButtonShop.Deactivate();
			v_ButtonRoomOverview.Activate();
		}

		// Hidden until a drag starts; UpdateScreen then swaps it with the button bar.
		v_ButtonTrash.Deactivate();

		v_Textmesh_Gold.SetText( Globals.GetLocaleNumber( GameSession.CurrentSave.GetGold() ) );

		ScreenBase.AudioControlInstance.PlayMusic( AudioControl.eMusicTracks.Screen_Inventory );

		v_DisplayProperty_LevelUpInit = new EffectProfile( 
			EffectTypes.eEffectTypesImpact.Heal, 
			EffectTypes.eEffectSounds.Heal, 
			EffectTypes.eEffectTypesProjectile.None, 
			EffectTypes.eEffectSounds.None, 
			-1f );
		v_DisplayProperty_LevelUpSuccess = new EffectProfile(
			EffectTypes.eEffectTypesImpact.Sparks, 
			EffectTypes.eEffectSounds.None, 
			EffectTypes.eEffectTypesProjectile.None, 
			EffectTypes.eEffectSounds.None, 
			-1f );

		v_Effect.Deactivate();

		// Selects the first backpack item, or clears the selection for an empty backpack so the
		// item displays stay hidden.
		if( !Items.IsEmpty<Item>() )
			SelectItem( Items[0] );
		else
			SelectItem( null );

		// Scores are saved here only when no request is pending.
		if( PendingRequest == null )
			SaveManager.SaveScores();

		// hasLevelUp comes from the TryLevelUp calls in CheckAllAttributePoints.
		if( hasLevelUp )
			v_Popup_LevelGained.Open();

		// Shows a reorder hint on the last hero at the first difficulty while the roster has fewer
		// than four heroes.
		if( GameSession.CurrentSave.CurrentDifficulty == Difficulty.First &&
		    GameSession.CountRosterHeroes() < 4 )
		{
			Heroes.Last<CharacterHero>().v_SpeechBubble.ShowText( 
				ScreenBase.LocalizeKey( 
					TextKey.Inventory_MessageHeroReorder ),
				15.0f, 
				2.0f );
		}
	}

	protected override void UpdateScreen()
	{
		// Markers update even while paused, because the pause check comes after this loop. Heroes
		// and the save's hero list are indexed together here, so both must use the same order.
		for( int h = 0; h < Heroes.Length; ++h )
		{
			if( Heroes[h].IsAlive() 
			    && GameSession.CurrentSave.Heroes[h].availableAttributePoints > 0 )
				v_LevelUpMarkers[h].Activate();
			else
				v_LevelUpMarkers[h].Deactivate();
		}

		if( Globals.pPause )
			return;

		// Toggles the selected hero between idle and the walking frame every FlashInterval.
		// Subtracting the interval instead of zeroing keeps the leftover: with 0.25 s accumulated,
		// the toggle fires and 0.05 s carries over.
		if( v_HeroSelected.IsAlive() )
		{
			v_TimeSinceLastNudge += Time.deltaTime;
			if( v_TimeSinceLastNudge >= FlashInterval )
			{
				v_TimeSinceLastNudge -= FlashInterval;
				v_IsNudging = !v_IsNudging;
				if( v_IsNudging )
					v_HeroSelected.PlayIdle( true );
				else
					v_HeroSelected.PlayFrame( Character.eAnimationFrames.Walking, false );
			}
		}

		bool isDragging = false;
		// With controller navigation on, drags go through the backpack DragDropController.
		// Otherwise the mouse-driven state machine in UpdateDragAndDrop runs. Both set isDragging,
		// which swaps the button bar for the trash button.
		if( ScreenBase.IsNavigationEnabled() )
		{
			dragAndDropMonitorBackpack.Update();
			isDragging = dragAndDropMonitorBackpack.IsDragActive();
			if( isDragging )
			{
				v_DragAndDropItem.Activate();
				v_DragAndDropFlash.Activate();
				v_DragAndDropFlashBackpack.Activate();
				v_DragAndDropFlashTrash.Activate();
			}
			else
			{
				v_DragAndDropItem.Deactivate();
				v_DragAndDropFlash.Deactivate();
				v_DragAndDropFlashBackpack.Deactivate();
				v_DragAndDropFlashTrash.Deactivate();
			}
		}
		else
		{
			UpdateDragAndDrop();
			// In the mouse path, any state past Pressed counts as dragging, including every DropOn
			// target.
			isDragging = !( v_DragAndDropMode == InventoryDragState.None 
			                || v_DragAndDropMode == InventoryDragState.Pressed );
		}

		v_Container_Buttons.SetVisible( !isDragging );
		v_ButtonTrash.SetVisible( isDragging );

		// Runs every frame regardless of input mode, so hero reordering works with both mouse and
		// controller.
		dragAndDropMonitorEquipment.Update();

		// Navigation links are rebuilt every frame, so they follow visibility changes of the room
		// overview, town and shop buttons.
		OnScreenReady();
	}
	
	#endregion
	#region private methods

	/// <returns>true if at least one of the heroes gained a level</returns>
	private bool CheckAllAttributePoints()
	{
		// Hero events are hooked and positions reset before levelling. The loop always covers
		// slots 0 to 2, so Heroes must hold at least three entries, and it runs TryLevelUp on
		// every hero without stopping at the first level-up.
		HookHeroEvents();
		ResetHeroPositions();

		bool hasLevelUp = false;
		for( int h = 0 ; h < 3; ++h )
			if( Heroes[h].TryLevelUp() )
				hasLevelUp = true;

		return( hasLevelUp );
	}

	private void ResetHeroPositions()
	{
		// Places slots 0, 1 and 2 at local Y 200, 165 and 130, all at X 22 and Z 30, and
		// re-enables each selector. It runs on every hero refresh, so a swapped hero moves to its
		// new slot.
		for( int h = 0; h < 3; ++h )
		{
			float markerY = Inventory.ItemPassive0X;
			if( h == 1 )
				markerY = Inventory.MarkerHero2Y;
			if( h == 2 )
				markerY = Inventory.MarkerHero1Y;
			Heroes[h].SetLocalPosition( 
				Inventory.MarkerHero0Y, 
				markerY, 
				Inventory.ItemPassive0Y );

			Heroes[h].SetSelectorEnabled( true );
		}
	}

	/// <summary>
	/// changes the display to show the updated details of the backpack and the equipment of the heroes
	/// </summary>
	private void BackpackCounterUpdate()
	{
		// Shows the label, a line break and count/max, for example 5/8 when five of eight places
		// are used; the text turns red once no space is left.
		v_BackpackCount.text = LocalizeKey( TextKey.Inventory_Backpack )
		+	"\n" 
		+	GameSession.CurrentSave.Items.Count.ToString()
		+	"/"
		+	GameSession.GetMaxBackpackSize().ToString();

		if( GameSession.HasBackpackSpace() )
			v_BackpackCount.color = ColorBackpackAvailable;
		else
			v_BackpackCount.color = ColorBackpackFull;

		v_BackpackCount.Commit();

		// Re-marks and redraws the backpack grid with the current selection.
		v_Container_Backpack.SelectItem( v_ItemSelected );
		v_Container_Backpack.Refresh();

		// Every hero's equipped items are reparented under the equipment container at Z 80 after
		// the hero-side item visuals are hidden. Only the selected hero's items are positioned and
		// activated below.
		for( int h = 0; h < Heroes.Length; ++h )
		{
			Heroes[h].SetBreakStunnedItemVisible( false );
			Heroes[h].SetPassiveItemsVisible( false );

			for( int n = 0; n < Heroes[h].activeItems.Length; ++n )
			{
				if( Heroes[h].activeItems[n] != null )
				{
					Heroes[h].activeItems[n].SetParent( v_Container_Equipment.transform );
					Heroes[h].activeItems[n].SetLocalZ( 80.0f );
				}
			}

			for( int n = 0; n < Heroes[h].passiveItems.Length; ++n )
			{
				if( Heroes[h].passiveItems[n] != null )
				{
					Heroes[h].passiveItems[n].SetParent( v_Container_Equipment.transform );
					Heroes[h].passiveItems[n].SetLocalZ( 80.0f );
				}
			}
		}

		// Lays out the selected hero by the slot kind set in SwitchActiveOrPassiveSkills. Each
		// piece is placed at its slot constant, then offset by minus the container's local
		// position, so the constants stay valid in the container's parent space wherever the
		// container sits.
		switch( v_HeroSelected.OnSelected )
		{
			case BattleGUI.ItemSlotKind.Item:
				if( v_HeroSelected.activeItems[0] != null )
				{
					v_HeroSelected.activeItems[0].SetLocalPosition( 
						Inventory.ItemActive0X, 
						Inventory.ItemActive0Y );
					v_HeroSelected.activeItems[0].Translate( -v_Container_Equipment.GetLocalPosition() );
					v_HeroSelected.activeItems[0].Activate();

					// Only the first active slot is highlighted; the second is explicitly
					// unhighlighted.
					v_HeroSelected.activeItems[0].SetHighlighted( true );
				}

				if( v_HeroSelected.activeItems[1] != null )
				{
					v_HeroSelected.activeItems[1].SetLocalPosition( 
						Inventory.ItemActive1X, 
						Inventory.ItemActive1Y );
					v_HeroSelected.activeItems[1].Translate( -v_Container_Equipment.GetLocalPosition() );
					v_HeroSelected.activeItems[1].Activate();

					v_HeroSelected.activeItems[1].SetHighlighted( false );
				}

				if( v_HeroSelected.passiveItems[0] != null )
				{
					v_HeroSelected.passiveItems[0].SetLocalPosition( 
						Inventory.ItemArmor0X, 
						Inventory.ItemArmor0Y );
					v_HeroSelected.passiveItems[0].Translate( -v_Container_Equipment.GetLocalPosition() );
					v_HeroSelected.passiveItems[0].Activate();
				}

				if( v_HeroSelected.passiveItems[1] != null )
				{
					v_HeroSelected.passiveItems[1].SetLocalPosition( 
						Inventory.ItemArmor1X, 
						Inventory.ItemArmor1Y );
					v_HeroSelected.passiveItems[1].Translate( -v_Container_Equipment.GetLocalPosition() );
					v_HeroSelected.passiveItems[1].Activate();
				}

				if( v_HeroSelected.passiveItems[2] != null )
				{
					v_HeroSelected.passiveItems[2].SetLocalPosition( 
						Inventory.ItemArmor2X, 
						Inventory.ItemArmor2Y );
					v_HeroSelected.passiveItems[2].Translate( -v_Container_Equipment.GetLocalPosition() );
					v_HeroSelected.passiveItems[2].Activate();
				}
				break;
			case BattleGUI.ItemSlotKind.Skill:
				// Skill n uses SkillPositions entry n and name text n, so the skill count must not
				// exceed either array.
				for( int n = 0; n < v_HeroSelected.skills.Length; ++n )
				{
					v_HeroSelected.skills[n].SetParent( v_Container_Equipment.transform );
					v_HeroSelected.skills[n].SetLocalPosition( 
						SkillPositionsX[n], 
						SkillPositionsY[n]
					);
					v_HeroSelected.skills[n].Translate( -v_Container_Equipment.GetLocalPosition() );
					v_HeroSelected.skills[n].SetLocalZ( -10.0f );
					v_HeroSelected.skills[n].Activate();

					v_TextmeshHeroSkillNames[n].SetText(
						v_HeroSelected.skills[n].GetDescription( true ) );
				}
				break;
		}

		// Reselecting last keeps the item displays in step with the new layout; an item that is no
		// longer visible clears the selection.
		if( v_ItemSelected != null 
		    && v_ItemSelected.IsVisible() )
		{
			SelectItem( v_ItemSelected );
		}
		else
		{
			SelectItem( null );
		}
	}

	/// <summary>
	/// moves the dragged item with the mouse, highlights the drop target below it and applies the drop on release
	/// </summary>
	private void UpdateDragAndDrop()
	{
		// Nothing happens without a press, or while the achievement popup is visible; in that case
		// the state is kept for a later frame.
		if( v_DragAndDropMode == InventoryDragState.None 
		    || v_Popup_Achievement.IsVisible() )
			return;

		if( v_DragAndDropMode == InventoryDragState.Pressed )
		{
			// A press becomes a drag once the pointer has moved 8 units on either axis. From a
			// press at (100, 50), a pointer at (105, 59) starts the drag because 9 >= 8.
			Vector2 mousePosition = ScreenBase.GetMouseWorldPosition();
			if( Mathf.Abs( mousePosition.x - v_DragAndDropModeDragStart.x ) >= DropTolerance 
			    || Mathf.Abs( mousePosition.y - v_DragAndDropModeDragStart.y ) >= DropTolerance )
			{
				// Hides every drag sprite, then shows the ones matching the item's shadow sprites.
				v_DragAndDropItem.Activate();
				for( int s = 0; s < v_DragAndDropItemSprites.Length; ++s )
				{
					v_DragAndDropItemSprites[s].Deactivate();
				}
				// A unique item shows only its last shadow sprite while dragged; any other item
				// shows every shadow sprite from index 0. The loop indexes
				// v_DragAndDropItemSprites with the same index, so that array must hold at least
				// as many sprites as shadowSprites.
				for( int s = v_ItemSelected.IsUnique() ? v_ItemSelected.shadowSprites.Length - 1 : 0; s < v_ItemSelected.shadowSprites.Length; ++s )
				{
					v_DragAndDropItemSprites[s].Activate();
					v_DragAndDropItemSprites[s].spriteId = v_ItemSelected.shadowSprites[s].spriteId;
				}
				v_DragAndDropMode = InventoryDragState.Dragging;
			}
		}

		// previousMode lets the enter sound play only when the target changes.
		InventoryDragState previousMode = v_DragAndDropMode;
		int backpackIndex = -1;
		// This also runs on the frame the drag starts. The mode resets to Dragging each frame and
		// targets are tried in order: equipment slot, backpack cell, trash, then a hero for a
		// potion. Each later test runs only while the mode is still Dragging, so the first match
		// wins.
		if( v_DragAndDropMode != InventoryDragState.Pressed )
		{
			v_DragAndDropItem.SetLocalPosition( ScreenBase.GetMouseWorldPosition() );
			v_DragAndDropMode = InventoryDragState.Dragging;
			v_DragAndDropFlash.Deactivate();
			v_DragAndDropFlashBackpack.Deactivate();
			v_DragAndDropFlashTrash.Deactivate();
			v_DragAndDropFlashFill.color = ColorFlashNone;

			// The dragged item is treated as a square reaching Item.DefaultHeight from its centre
			// on every side, with top above bottom. Each slot target uses a box of the same size
			// around its constant.
			Vector2 itemPosition = v_DragAndDropItem.GetLocalPosition();
			float left = v_DragAndDropItem.GetLocalPosition().x - Item.DefaultHeight;
			float right = v_DragAndDropItem.GetLocalPosition().x + Item.DefaultHeight;
			float top = v_DragAndDropItem.GetLocalPosition().y + Item.DefaultHeight;
			float bottom = v_DragAndDropItem.GetLocalPosition().y - Item.DefaultHeight;

			// Equipment slots accept a drop only for a living hero in item mode, only the slot
			// matching the item's type, and never the slot the item already occupies.
			if( v_HeroSelected.IsAlive() 
			    && v_HeroSelected.OnSelected == BattleGUI.ItemSlotKind.Item )
			{
				switch( v_ItemSelected.GetItemType() )
				{
				case eItemTypes.Active:
					if( v_ItemSelected != v_HeroSelected.activeItems[0] 
					    && Globals.RectsOverlap( left, right, top, bottom, 
					                             Inventory.ItemActive0X - Item.DefaultHeight, Inventory.ItemActive0X + Item.DefaultHeight, 
					                             Inventory.ItemActive0Y + Item.DefaultHeight, Inventory.ItemActive0Y - Item.DefaultHeight ) )
					{
						v_DragAndDropFlash.Activate();
						v_DragAndDropFlash.SetLocalPosition( Inventory.ItemActive0X, Inventory.ItemActive0Y );
						v_DragAndDropMode = InventoryDragState.DropOnWeaponSlot;
					}
					else if( v_ItemSelected != v_HeroSelected.activeItems[1] 
					         && Globals.RectsOverlap( left, right, top, bottom, 
					                                  Inventory.ItemActive1X - Item.DefaultHeight, Inventory.ItemActive1X + Item.DefaultHeight, 
					                                  Inventory.ItemActive1Y + Item.DefaultHeight, Inventory.ItemActive1Y - Item.DefaultHeight ) )
					{
						v_DragAndDropFlash.Activate();
						v_DragAndDropFlash.SetLocalPosition( Inventory.ItemActive1X, Inventory.ItemActive1Y );
						v_DragAndDropMode = InventoryDragState.DropOnSecondWeaponSlot;
					}
					break;
				case eItemTypes.Passive:
					switch( v_ItemSelected.passiveItem.GetPassiveType() )
					{
					case eItemPassiveTypes.Body:
						if( v_ItemSelected != v_HeroSelected.passiveItems[0] 
						    && Globals.RectsOverlap( left, right, top, bottom, 
						                             Inventory.ItemArmor0X - Item.DefaultHeight, Inventory.ItemArmor0X + Item.DefaultHeight, 
						                             Inventory.ItemArmor0Y + Item.DefaultHeight, Inventory.ItemArmor0Y - Item.DefaultHeight ) )
						{
							v_DragAndDropFlash.Activate();
							v_DragAndDropFlash.SetLocalPosition( Inventory.ItemArmor0X, Inventory.ItemArmor0Y );
							v_DragAndDropMode = InventoryDragState.DropOnBodySlot;
						}
						break;
					case eItemPassiveTypes.Head:
						if( v_ItemSelected != v_HeroSelected.passiveItems[1] 
						    && Globals.RectsOverlap( left, right, top, bottom, 
						                             Inventory.ItemArmor1X - Item.DefaultHeight, Inventory.ItemArmor1X + Item.DefaultHeight, 
						                             Inventory.ItemArmor1Y + Item.DefaultHeight, Inventory.ItemArmor1Y - Item.DefaultHeight ) )
						{
							v_DragAndDropFlash.Activate();
							v_DragAndDropFlash.SetLocalPosition( Inventory.ItemArmor1X, Inventory.ItemArmor1Y );
							v_DragAndDropMode = InventoryDragState.DropOnHeadSlot;
						}
						break;
					case eItemPassiveTypes.Trinket:
						if( v_ItemSelected != v_HeroSelected.passiveItems[2] 
						    && Globals.RectsOverlap( left, right, top, bottom, 
						                             Inventory.ItemArmor2X - Item.DefaultHeight, Inventory.ItemArmor2X + Item.DefaultHeight, 
						                             Inventory.ItemArmor2Y + Item.DefaultHeight, Inventory.ItemArmor2Y - Item.DefaultHeight ) )
						{
							v_DragAndDropFlash.Activate();
							v_DragAndDropFlash.SetLocalPosition( Inventory.ItemArmor2X, Inventory.ItemArmor2Y );
							v_DragAndDropMode = InventoryDragState.DropOnTrinketSlot;
						}
						break;
					}
					break;
				}
			}

			// A result of -1 means the pointer is over no cell; the second argument is true when
			// the dragged item is not in the backpack.
			backpackIndex = v_Container_Backpack.GetItemIndexAt( v_DragAndDropItem.GetLocalPosition(), !Items.Contains( v_ItemSelected ) );
			if( v_DragAndDropMode == InventoryDragState.Dragging && backpackIndex >= 0 )
			{
				v_DragAndDropFlashBackpack.Activate();
				v_DragAndDropFlash.Activate();
				v_DragAndDropFlash.SetLocalPosition( v_Container_Backpack.GetItemPosition( backpackIndex ) );
				v_DragAndDropMode = InventoryDragState.DropOnBackpack;
			}

			if( v_DragAndDropMode == InventoryDragState.Dragging )
			{
				if( Globals.RectsOverlap( left, right, top, bottom, 
				                          v_ButtonTrash.GetLocalPosition().x - v_ButtonTrash.GetWidth() * 0.5f, 
				                          v_ButtonTrash.GetLocalPosition().x + v_ButtonTrash.GetWidth() * 0.5f, 
				                          v_ButtonTrash.GetLocalPosition().y + v_ButtonTrash.GetHeight() * 0.5f, 
				                          v_ButtonTrash.GetLocalPosition().y - v_ButtonTrash.GetHeight() * 0.5f ) )
				{
					v_DragAndDropFlashTrash.Activate();
					v_DragAndDropMode = InventoryDragState.DropOnTrash;
				}
			}

			int heroIndex = -1;
			// Potions target a living hero whose selector box overlaps the item. When several
			// overlap, the one whose selector Y (hero Y plus selector offset) is closest to the
			// item wins: with the item at Y 150 and selectors at 146 and 170, the distances are 4
			// and 20, so the first hero is chosen.
			if( v_DragAndDropMode == InventoryDragState.Dragging 
			    && v_ItemSelected.GetItemType() == eItemTypes.Potion )
			{
				float closestDistance = 9999.0f;
				for( int h = 0; h < Heroes.Length; ++h )
				{
					CharacterHero hero = Heroes[h];
					if( hero.IsAlive() 
					    && Globals.RectsOverlap( left, right, top, bottom, 
					                             hero.GetSelectorButton().GetWorldLeft(), 
					                             hero.GetSelectorButton().GetWorldRight(), 
					                             hero.GetSelectorButton().GetWorldTop(), 
					                             hero.GetSelectorButton().GetWorldBottom() ) )
					{
						float distance = Mathf.Abs( hero.GetLocalPosition().y + hero.GetSelectorButton().GetLocalPosition().y - itemPosition.y );
						if( distance < closestDistance )
						{
							closestDistance = distance;
							heroIndex = h;
						}
					}
				}

				if( heroIndex >= 0 )
				{
					v_DragAndDropFlash.Activate();
					v_DragAndDropFlash.SetLocalPosition( 
						Heroes[heroIndex].GetLocalPosition().x, 
						Heroes[heroIndex].GetLocalPosition().y + 16.0f );
					v_DragAndDropFlashFill.color = ColorFlashHeal;
					v_DragAndDropMode = InventoryDragState.DropOnHeroPotion;
				}
			}

			// The enter sound plays when the target kind changes, or when a potion moves onto a
			// different hero while the kind stays DropOnHeroPotion.
			if( v_DragAndDropMode != InventoryDragState.Dragging )
			{
				if( v_DragAndDropMode != previousMode 
				    || ( dragAndDropMonitorPlaceholders != heroIndex && heroIndex >= 0 ) )
					ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.DragDropEnter );
			}
			// Stored on every drag frame, as -1 when no hero is targeted, so the release below
			// reads the hero from the last frame.
			dragAndDropMonitorPlaceholders = heroIndex;
		}

		// Releasing the left button ends the drag. A state still at Pressed, meaning a click
		// without movement, matches no case and only resets.
		if( !Input.GetMouseButton( 0 ) )
		{
			v_DragAndDropItem.Deactivate();
			v_DragAndDropFlash.Deactivate();
			v_DragAndDropFlashBackpack.Deactivate();
			v_DragAndDropFlashTrash.Deactivate();

			// Health is kept as a ratio across equipment changes. At 30 of 60 HP (0.5), gear
			// raising max HP to 80 leaves the hero at 40 after RecalculateStats. Potion drops skip
			// this so the heal is not rescaled.
			float healthRatio = ( float )v_HeroSelected.GetHealth() / ( float )v_HeroSelected.MaxHealth;
			bool keepHealthRatio = true;

			switch( v_DragAndDropMode )
			{
			case InventoryDragState.DropOnWeaponSlot:
			case InventoryDragState.DropOnSecondWeaponSlot:
				int activeSlot = 0;
				if( v_DragAndDropMode == InventoryDragState.DropOnSecondWeaponSlot )
					activeSlot = 1;
				EquipActiveItem( activeSlot );
				ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Equip );
				break;
			case InventoryDragState.DropOnBodySlot:
				EquipPassiveItem( 0 );
				ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Equip );
				break;
			case InventoryDragState.DropOnHeadSlot:
				EquipPassiveItem( 1 );
				ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Equip );
				break;
			case InventoryDragState.DropOnTrinketSlot:
				EquipPassiveItem( 2 );
				ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Equip );
				break;
			// Backpack drops keep Items and the save's item list in the same order by changing
			// both at the same index.
			case InventoryDragState.DropOnBackpack:
				if( Items.Contains( v_ItemSelected ) )
				{
					// A move within the backpack removes the item first, then inserts it at the
					// target index in the shortened list. Moving index 0 of four items to cell 3
					// leaves three items, and since 3 <= 3 the item is inserted at the end; a
					// target past the end appends.
					int currentIndex = Items.IndexOf( v_ItemSelected );
					if( currentIndex != backpackIndex )
					{
						ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Equip );
						Items.RemoveAt( currentIndex );
						GameSession.CurrentSave.Items.RemoveAt( currentIndex );
						if( backpackIndex <= Items.Count )
						{
							Items.Insert( backpackIndex, v_ItemSelected );
							GameSession.CurrentSave.Items.Insert( backpackIndex, v_ItemSelected.GetData() );
						}
						else
						{
							Items.Add( v_ItemSelected );
							GameSession.CurrentSave.Items.Add( v_ItemSelected.GetData() );
						}
					}
				}
				else
				{
					// An item dragged from the hero is added to the backpack, then its hero slot
					// is cleared in both the hero and the save.
					ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Equip );
					if( backpackIndex <= Items.Count )
					{
						Items.Insert( backpackIndex, v_ItemSelected );
						GameSession.CurrentSave.Items.Insert( backpackIndex, v_ItemSelected.GetData() );
					}
					else
					{
						Items.Add( v_ItemSelected );
						GameSession.CurrentSave.Items.Add( v_ItemSelected.GetData() );
					}

					switch( v_ItemSelected.GetItemType() )
					{
					case eItemTypes.Active:
						// An active item leaves slot 1 if it was there, otherwise slot 0.
						int unequippedActiveSlot = 0;
						if( v_ItemSelected == v_HeroSelected.activeItems[1] )
							unequippedActiveSlot = 1;
						v_HeroSelected.activeItems[unequippedActiveSlot] = null;
						GameSession.CurrentSave.Heroes[v_HeroSelected.Position]._activeItems[unequippedActiveSlot] = null;
						break;
					case eItemTypes.Passive:
						// The passive type's integer value is the slot index, so it must match the
						// slots the drop states use: body 0, head 1, trinket 2.
						int unequippedPassiveSlot = ( int )v_ItemSelected.passiveItem.GetPassiveType();
						v_HeroSelected.passiveItems[unequippedPassiveSlot] = null;
						GameSession.CurrentSave.Heroes[v_HeroSelected.Position]._passiveItems[unequippedPassiveSlot] = null;
						break;
					}
				}
				break;
			case InventoryDragState.DropOnTrash:
				Trash();
				break;
			case InventoryDragState.DropOnHeroPotion:
				TryConsume( Heroes[dragAndDropMonitorPlaceholders] );
				keepHealthRatio = false;
				break;
			}

			if( keepHealthRatio )
			{
				v_HeroSelected.RecalculateStats();
				v_HeroSelected.SetHealth( Globals.RoundToInt( healthRatio * v_HeroSelected.MaxHealth ) );
			}

			// Resetting the state and reselecting the same hero redraws stats, backpack and
			// equipment after any release.
			v_DragAndDropMode = InventoryDragState.None;
			SetHeroSelected( v_HeroSelected );
		}
	}

	/// <summary>
	/// puts the selected item into the given active slot of the selected hero
	/// </summary>
	private void EquipActiveItem( int slot )
	{
		// An item pressed in the backpack leaves it, and whatever held the target slot goes back
		// to the backpack. Otherwise the item is one of the hero's active items being dropped on
		// the other slot, and the slots swap: with A in slot 0 and B in slot 1, dragging A to slot
		// 1 first sets slot 0 to B, then slot 1 to A.
		if( v_ActiveSkillsWereSelected )
		{
			Items.Remove( v_ItemSelected );
			GameSession.CurrentSave.Items.Remove( v_ItemSelected.GetData() );
			if( v_HeroSelected.activeItems[slot] != null )
			{
				Items.Add( ( Item )v_HeroSelected.activeItems[slot] );
				GameSession.CurrentSave.Items.Add( v_HeroSelected.activeItems[slot].GetData() );
			}
		}
		else if( v_ItemSelected == v_HeroSelected.activeItems[0] )
		{
			v_HeroSelected.activeItems[0] = v_HeroSelected.activeItems[1];
			GameSession.CurrentSave.Heroes[v_HeroSelected.Position]._activeItems[0] = GameSession.CurrentSave.Heroes[v_HeroSelected.Position]._activeItems[1];
		}
		else
		{
			v_HeroSelected.activeItems[1] = v_HeroSelected.activeItems[0];
			GameSession.CurrentSave.Heroes[v_HeroSelected.Position]._activeItems[1] = GameSession.CurrentSave.Heroes[v_HeroSelected.Position]._activeItems[0];
		}

		// The hero slot and the save slot are written together; the save stores the active data
		// rather than the item.
		v_HeroSelected.activeItems[slot] = v_ItemSelected.activeItem;
		GameSession.CurrentSave.Heroes[v_HeroSelected.Position]._activeItems[slot] = v_ItemSelected.activeItem.GetActiveData();
	}

	/// <summary>
	/// puts the selected item into the given passive slot of the selected hero
	/// </summary>
	private void EquipPassiveItem( int slot )
	{
		// The item leaves the backpack, and any item already in the slot returns to it before the
		// slot takes the new item; the save is changed the same way.
		Items.Remove( v_ItemSelected );
		GameSession.CurrentSave.Items.Remove( v_ItemSelected.GetData() );
		if( v_HeroSelected.passiveItems[slot] != null )
		{
			Items.Add( ( Item )v_HeroSelected.passiveItems[slot] );
			GameSession.CurrentSave.Items.Add( v_HeroSelected.passiveItems[slot].GetData() );
		}

		v_HeroSelected.passiveItems[slot] = v_ItemSelected.passiveItem;
		GameSession.CurrentSave.Heroes[v_HeroSelected.Position]._passiveItems[slot] = v_ItemSelected.passiveItem.GetPassiveData();
	}

	private void SetHeroSelected( CharacterHero newHero )
	{
		// When the hero changes, living heroes return to idle, the marker moves onto the new hero
		// 16 units above its origin, and the nudge restarts from the walking frame, so the first
		// toggle after FlashInterval shows idle.
		bool isSameHero = v_HeroSelected == newHero;

		if( !isSameHero )
		{
			for( int h = 0; h < 3; ++h )
				if( Heroes[h].IsAlive() )
					Heroes[h].PlayIdle( true );

			v_HeroSelected = newHero;
			v_SelectionMarkerHero.SetParent( v_HeroSelected );
			v_SelectionMarkerHero.SetLocalPosition( 0.0f, 16.0f, -2.0f );

			v_TimeSinceLastNudge = 0.0f;
			v_IsNudging = false;

			if( v_HeroSelected.IsAlive() )
				v_HeroSelected.PlayFrame( Character.eAnimationFrames.Walking, false );
		}

		// These redraws run for the same hero too, which is how drops and level-ups refresh the
		// screen.
		InitDataUpdate();
		BackpackCounterUpdate();

		// Any mouse drag in progress is dropped back to None.
		v_DragAndDropMode = InventoryDragState.None;
	}

	/// <summary>
	/// updates the display of the selected hero's details
	/// </summary>
	private void RefreshHeroDisplays()
	{
		// Heroes are repositioned first so a swapped hero sits in its new slot, and stats are
		// recalculated before any are read.
		ResetHeroPositions();

		v_HeroSelected.RecalculateStats();

		v_HeroHPGauge.SetPercent( ( float )v_HeroSelected.GetHealth() / ( float )v_HeroSelected.GetMaxHealth() );

		v_HeroTexts[0].text = v_HeroSelected.GetName();
		v_HeroTexts[1].text = v_HeroSelected.GetSubtitle();
		v_HeroTexts[2].text = v_HeroSelected.GetTitle();
		v_HeroTexts[3].text = LocalizeKey( TextKey.Inventory_Hero_Level ) + " " + v_HeroSelected.GetLevel().ToString();
		v_HeroTexts[4].text = v_HeroSelected.GetHealth().ToString() + " / " + v_HeroSelected.MaxHealth.ToString();
		v_HeroTexts[5].text = Globals.GetLocaleNumber( v_HeroSelected.GetExperience() );

		// At the maximum level the next-level amount is replaced by a text. Below it, ExpTable is
		// read at level + 1, which is at most MaxLevel.
		if( v_HeroSelected.GetLevel() >= GameBalance.MaxLevel )
		{
			v_HeroLevelUpEXPLabel.SetText( string.Empty );
			v_HeroTexts[6].text = LocalizeKey( TextKey.Inventory_MaximumLevel );
		}
		else
		{
			v_HeroLevelUpEXPLabel.SetText( LocalizeKey( TextKey.Inventory_LevelUp ) + ":" );
			v_HeroTexts[6].text = Globals.GetLocaleNumber( 
				GameBalance.ExpTable[v_HeroSelected.GetLevel() + 1] ); // preview next level's cap
		}

		v_HeroTexts[8].text = string.Empty;

		// Element bonuses 1 to 4 are listed only when they round above 0 percent; a bonus of 0.254
		// shows as its accent, a bar and 25%.
		for( int e = 1; e < 5; ++e )
		{
			int percentage = Globals.RoundToInt( v_HeroSelected.GetItemElementBonus( ( eElements )e ) * 100.0f );
			if( percentage > 0 )
				v_HeroTexts[8].text += AccentTable.GetUpperAAccent( ( eElements )e )
				+ "|"
				+ percentage.ToString()
				+ "% ";
		}

		v_HeroTexts[9].text = string.Empty;
		// Each status effect 1 to 16 with any resistance adds one accent character.
		for( int s = 1; s < 17; ++s )
		{
			if( v_HeroSelected.GetResistance( ( eStatusEffects )s ) > 0.0f )
				v_HeroTexts[9].text += AccentTable.GetUpperIToThornAccent( ( eStatusEffects )s ) + " ";
		}

		v_HeroTexts[7].text = string.Empty;
		// The immunities header appears only when either of the two lines below it has content.
		if( v_HeroTexts[8].text != string.Empty
		    || v_HeroTexts[9].text != string.Empty )
			v_HeroTexts[7].text = LocalizeKey( TextKey.Inventory_Immunities ) + ":";
		else
			v_HeroTexts[7].text = string.Empty;

		if( v_HeroSelected.IsAlive() )
			v_HeroTexts[4].color = Color.white;
		else
			v_HeroTexts[4].color = Color.red;

		for( int i = 0; i < v_HeroTexts.Length; ++i )
		{
			v_HeroTexts[i].Commit();
		}

		v_HeroAttributes[0].text = v_HeroSelected.Life.ToString();
		v_HeroAttributes[1].text = v_HeroSelected.Faith.ToString();
		v_HeroAttributes[2].text = v_HeroSelected.Dexterity.ToString();
		v_HeroAttributes[3].text = v_HeroSelected.Strength.ToString();
		v_HeroAttributes[4].text = v_HeroSelected.Intelligence.ToString();
		for( int i = 0; i < 5; ++i )
		{
			v_HeroAttributes[i].Commit();
		}

		v_HeroSkills[0].text = v_HeroSelected.ResistanceFirst.ToString();
		v_HeroSkills[1].text = v_HeroSelected.ResistanceSecond.ToString();
		v_HeroSkills[2].text = v_HeroSelected.ResistanceThird.ToString();
		v_HeroSkills[3].text = v_HeroSelected.ResistanceFourth.ToString();
		v_HeroSkills[4].text = v_HeroSelected.PhysicalDamage.ToString();
		v_HeroSkills[5].text = v_HeroSelected.MagicalDamage.ToString();
		for( int i = 0; i < 6; ++i )
		{
			v_HeroSkills[i].Commit();
		}
	}

	/// <summary>
	/// changes the display to show the updated details of the item
	/// </summary>
	private void SelectItem( Item newItem )
	{
		v_ItemSelected = newItem;

		// The item displays, description button and equipment marker are hidden first and shown
		// again only for a non-null item.
		v_DisplayItemActive.Deactivate();
		v_DisplayItemPassive.Deactivate();

		v_ButtonItemDescription.Deactivate();

		v_SelectionMarkerItemEquipment.Deactivate();

		// use null to remove an item from a selected spot and nullify the displays
		if( v_ItemSelected != null )
		{
			// A drag can only start on a fresh left-button press while controller navigation is
			// off, and only for items that are not usable.
			if( !ScreenBase.IsNavigationEnabled() 
			    && Input.GetMouseButtonDown( 0 ) // mouse left down
			    && !v_ItemSelected.IsUsable() )
			{
				// Records whether the item came from the backpack for EquipActiveItem, and starts
				// a press at the pointer position.
				v_ActiveSkillsWereSelected = Items.Contains( v_ItemSelected );
				v_DragAndDropMode = InventoryDragState.Pressed;
				v_DragAndDropModeDragStart = ScreenBase.GetMouseWorldPosition();
			}
			v_ButtonItemDescription.Activate();

			// Equipped items get the selection marker, placed 5 units in front of the item in Z.
			if( !Items.Contains( v_ItemSelected ) )
			{
				v_SelectionMarkerItemEquipment.Activate();
				v_SelectionMarkerItemEquipment.SetLocalPosition( 
					newItem.GetLocalPosition().x, 
					newItem.GetLocalPosition().y, 
					newItem.GetLocalPosition().z - 5.0f );
			}

			// Redraws the item display and potion button in the current description mode.
			ItemDescriptionModeUpdate( v_IsDescriptionMode );
		}

		v_Container_Backpack.SelectItem( v_ItemSelected );
		v_Container_Backpack.Refresh();

		ScreenBase.RefreshUiElements();
	}

	/// <summary>
	/// updates all gui elements and displays 
	/// </summary>
	private void InitDataUpdate()
	{
		// The leveling panel appears only while the hero has unspent skill points.
		if( v_HeroSelected.GetSkillPoints() > 0 )
		{
			v_HeroLevelingContainer.Activate();
			v_HeroSkillPoints.text = v_HeroSelected.GetSkillPoints().ToString();
			v_HeroSkillPoints.Commit();
		}
		else
		{
			v_HeroLevelingContainer.Deactivate();
		}

		// Each label shows the hero's base value for that attribute, prefixed with a plus sign.
		v_LevelUpPointsPerAttribute[0].SetText( "+" + v_HeroSelected.GetBaseAttribute( eHeroAttributes.LIF ).ToString() );
		v_LevelUpPointsPerAttribute[1].SetText( "+" + v_HeroSelected.GetBaseAttribute( eHeroAttributes.FAI ).ToString() );
		v_LevelUpPointsPerAttribute[2].SetText( "+" + v_HeroSelected.GetBaseAttribute( eHeroAttributes.DEX ).ToString() );
		v_LevelUpPointsPerAttribute[3].SetText( "+" + v_HeroSelected.GetBaseAttribute( eHeroAttributes.STR ).ToString() );
		v_LevelUpPointsPerAttribute[4].SetText( "+" + v_HeroSelected.GetBaseAttribute( eHeroAttributes.INT ).ToString() );

		// Ends with RefreshHeroDisplays and a reselect of the current item, which redraws its
		// display against the selected hero.
		RefreshHeroDisplays();

		SelectItem( v_ItemSelected );
	}

	private void RoomOverview()
	{
		v_Textmesh_RoomOverviewDungeon.SetText(
			GameSession.GetCurrentDungeon().GetDungeonData().Label
		);

		// All markers are hidden first.
		v_RoomOverviewMarkers.Deactivate();
		// In a dungeon the difficulty value counts the cleared markers: with value 2, markers 0
		// and 1 show as cleared and marker 2 as the current room, so the array must be longer than
		// that value.
		if( GameSession.GetCurrentStage() == GameStage.Dungeon )
		{
			for( int r = 0; r < ( int )GameSession.CurrentSave.CurrentDifficulty; ++r )
			{
				v_RoomOverviewMarkers[r].Activate();
				v_RoomOverviewMarkers[r].spriteId = v_RoomOverviewMarkers[r].GetSpriteIdByName( "Rooms_RoomClear" );
			}

			tk2dSprite playerSprite = v_RoomOverviewMarkers[( int )GameSession.CurrentSave.CurrentDifficulty];
			
			playerSprite.SetSprite( "Rooms_RoomPresent_1" );
			playerSprite.Activate();

			// Animation2D is added only once; later openings reuse it.
			if( playerSprite.GetComponent<Animation2D>() == null )
			{
				v_RoomOverviewMarkers[( int )GameSession.CurrentSave.CurrentDifficulty].gameObject.AddComponent( "Animation2D" );
				Animation2D animationComponent = playerSprite.GetComponent<Animation2D>();
				animationComponent.v_Frames = string.Empty;
				animationComponent.v_RunDuringPause = true;
				animationComponent.Refresh( true, string.Empty, false );
				animationComponent.Play();
			}
		}
		else if( GameSession.CurrentSave.ActiveQuestGiver.GetNpcState() == NPC.QuestStatus.InProgress )
		{
			// Outside a dungeon, a quest in progress marks every room as cleared.
			for( int v = 0; v < v_RoomOverviewMarkers.Length; ++v )
			{
				v_RoomOverviewMarkers[v].Activate();
				v_RoomOverviewMarkers[v].spriteId = v_RoomOverviewMarkers[v].GetSpriteIdByName( "Rooms_RoomClear" );
			}
		}

		v_Popup_RoomOverview.Open();
	}

	/// <summary>
	/// uses the selected potion on the given hero
	/// </summary>
	private void TryConsume( CharacterHero targetHero )
	{
		// Only potions can be consumed; no selection or any other item returns without effect.
		if( v_ItemSelected == null 
		    || v_ItemSelected.GetItemType() != eItemTypes.Potion )
			return;

		ItemPotion itemSelected_Potion = v_ItemSelected.potionItem;

		// On success, the hero stats and the item display (including the use button) are redrawn
		// and a heal effect plays 16 units above the hero; a failed consume changes nothing here.
		if( itemSelected_Potion.TryConsume( targetHero ) )
		{
			RefreshHeroDisplays();

			ItemDescriptionModeUpdate( v_IsDescriptionMode );
			v_Effect.PlayEffectAt( 
				targetHero.GetLocalPosition().x, 
				targetHero.GetLocalPosition().y + 16.0f,
				v_DisplayProperty_LevelUpInit, 
				0.0f );
		}
	}

	private void SwitchActiveOrPassiveSkills( BattleGUI.ItemSlotKind slotKind )
	{
		// Every hero gets the same slot kind, so BackpackCounterUpdate lays out items or skills
		// for whichever hero is selected.
		for( int h = 0; h < Heroes.Length; ++h )
		{
			Heroes[h].OnSelected = slotKind;
		}

		switch( slotKind )
		{
		case BattleGUI.ItemSlotKind.Item:
			v_InterfaceEquipment.spriteId = v_InterfaceEquipment.GetSpriteIdByName( "Inventory_Background_Equip" );
			for( int i = 0; i < v_TextmeshHeroSkillNames.Length; ++i )
			{
				v_TextmeshHeroSkillNames[i].Deactivate();
			}
			break;
		case BattleGUI.ItemSlotKind.Skill:
			v_InterfaceEquipment.spriteId = v_InterfaceEquipment.GetSpriteIdByName( "Inventory_Background_Skills" );
			for( int i = 0; i < v_TextmeshHeroSkillNames.Length; ++i )
			{
				v_TextmeshHeroSkillNames[i].Activate();
			}
			break;
		}

		// Re-lays out the selected hero's equipment or skills for the new mode.
		BackpackCounterUpdate();
	}

	private bool _IsTrashingPermitted()
	{
		// Trash is refused when nothing is selected, and for usable items and potions.
		if( v_ItemSelected == null 
		    || v_ItemSelected.IsUsable()
		    || v_ItemSelected.GetItemType() == eItemTypes.Potion )
			return( false );

		return( true );
	}

	private void Trash()
	{
		if( v_ItemSelected == null )
			return;

		if( !_IsTrashingPermitted() )
		{
			// A refused trash shows an info popup and leaves the item in place.
			v_Popup_InfoTextMesh.SetText( LocalizeKey( TextKey.Inventory_TrashImpossible ) );
			v_Popup_Info.Open();

			return;
		}

		// RemoveItem receives the backpack list by reference; afterwards the selection is cleared,
		// scores are saved and the displays are redrawn.
		RemoveItem( v_ItemSelected, ref Items, true );

		v_ItemSelected = null;

		SelectItem( null );
		SaveManager.SaveScores();

		RefreshHeroDisplays();
		BackpackCounterUpdate();

		ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Trash );
	}

	private void ItemDescriptionModeUpdate( bool isDescriptionMode )
	{
		// Without a selected item the mode flag is left unchanged, so the next selection keeps the
		// old mode.
		if( v_ItemSelected == null )
			return;
		
		v_IsDescriptionMode = isDescriptionMode;
		ItemDisplay.eDisplayModes displayMode;
		if( v_IsDescriptionMode )
		{
			displayMode = ItemDisplay.eDisplayModes.eInventoryDescription;
			v_ButtonItemDescription.SetSprite( "Inventory_SwitchB" );
		}
		else
		{
			displayMode = ItemDisplay.eDisplayModes.eInventoryValues;
			v_ButtonItemDescription.SetSprite( "Inventory_SwitchA" );
		}

		// Potions share the active item display; passive items use their own.
		switch( v_ItemSelected.GetItemType() )
		{
		case eItemTypes.Active:
		case eItemTypes.Potion:
			v_DisplayItemActive.ShowItem( v_ItemSelected, v_HeroSelected, displayMode );
			break;
		case eItemTypes.Passive:
			v_DisplayItemPassive.ShowItem( v_ItemSelected, v_HeroSelected, displayMode );
			break;
		}

		//if showing description, hide the use potion button. If showing item info, set according to potion and selected hero state
		if( !v_IsDescriptionMode 
			&& v_ItemSelected.GetItemType() == eItemTypes.Potion )
		{
			v_Button_UsePotion.SetVisible( true );
			// Enabled only for a living, hurt hero and a potion with charges left; at full health
			// the button stays visible but disabled.
			v_Button_UsePotion.SetButtonEnabled( 
				v_HeroSelected.IsAlive() 
				&& v_HeroSelected.GetHealth() < v_HeroSelected.GetMaxHealth() 
				&& v_ItemSelected.potionItem.GetCharges() > 0,
				true );
		}
		else
		{
			v_Button_UsePotion.SetVisible( false );
			v_Button_UsePotion.SetButtonEnabled( false, true );
		}
	}

	public void OnDragEnterEquipArea( Vector2 hoverPos )
	{
		// Shows the hover flash 16 units above the hovered position and plays the enter sound; the
		// equipment controller calls this.
		v_DragAndDropFlash.Activate();

		v_DragAndDropFlash.SetLocalX( hoverPos.x );
		v_DragAndDropFlash.SetLocalY( hoverPos.y + 16.0f );
		v_DragAndDropFlashFill.color = ColorFlashHover;

		ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.DragDropEnter );
	}

	public void OnDragLeaveEquipArea()
	{
		v_DragAndDropFlash.Deactivate();
	}

	public void OnDropOnHero( GameObject draggableGameObject )
	{
		// The dragged hero is the selected one, because EventSelectHero selects a hero before
		// starting its drag.
		CharacterHero hero = draggableGameObject.GetComponent<CharacterHero>();
		int thisHeroIndex = v_HeroSelected.Position;
		int otherHeroIndex = hero.Position;

		// Swaps the two heroes in the save, in Heroes and in their Position fields. The save is
		// written first, while Position still holds the old indices. Dropping a hero on itself
		// changes nothing.
		if( thisHeroIndex != otherHeroIndex )
		{
			GameSession.CurrentSave.Heroes[otherHeroIndex] = GameSession.CurrentSave.Heroes[thisHeroIndex];
			GameSession.CurrentSave.Heroes[thisHeroIndex] = hero.GetHeroData();
			Heroes[otherHeroIndex] = v_HeroSelected;
			Heroes[thisHeroIndex] = hero;
			hero.Position = thisHeroIndex;
			v_HeroSelected.Position = otherHeroIndex;

			SaveManager.SaveStats();

			ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Equip );
			foreach( CharacterHero h in Heroes )
			{
				h.v_SpeechBubble.StartHiding();
			}
		}

		// RefreshHeroDisplays moves both heroes to their new slot positions, and SetHeroSelected
		// with the same hero only redraws.
		RefreshHeroDisplays();
		SetHeroSelected( v_HeroSelected );
		v_DragAndDropFlash.Deactivate();

		// Achievements are processed after every drop, swapped or not.
		AchievementManager.ProcessHeroes( 
			Heroes 
		);
	}

	public void OnDragEnterBackpack( Vector2 hoverPos )
	{
		// Controller drags signal entry to the backpack only with this sound.
		ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.DragDropEnter );
	}

	public void OnDragLeaveBackpack()
	{
	}

	public void OnDropOnBackpack( GameObject draggableGameObject )
	{
	}

	/// <summary>
	/// button pressed, increase by 1
	/// </summary>
	private void TryIncreaseAttribute( eHeroAttributes attributeKind )
	{
		// On success the score is saved and sparks play at the overlay indexed by the attribute's
		// integer value. The display refreshes either way, so the point counters stay correct.
		if( v_HeroSelected.TryIncreaseAttribute( attributeKind ) )
		{
			SaveManager.SaveScores();

			Vector3 overlayPosition = v_LevelUpOverlays[( int )attributeKind].GetLocalPosition();
			v_Effect.PlayEffectAt( 
				overlayPosition.x,
				overlayPosition.y, 
				v_DisplayProperty_LevelUpSuccess, 0.0f );

			ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.LevelUp );
		}
		InitDataUpdate();

		AchievementManager.ProcessHeroes( 
			Heroes 
		);
	}

	protected override void OnBeforeExit()
	{
		// Hero stats are saved when leaving the screen.
		SaveManager.SaveStats();
	}

	public override tk2dButton GetDefaultButton()
	{
		// Without a visible backpack item, the first hero's selector is used.
		Item firstVisibleItem = v_Container_Backpack.GetFirstVisibleItem();
		if( firstVisibleItem == null )
			return( Heroes[0].GetSelectorButton() );
		// Otherwise the first tk2dButton on the item or its children is returned;
		// GetComponentInChildren returns null when there is none.
		return( firstVisibleItem.GetComponentInChildren<tk2dButton>() );
	}

	protected override void OnScreenReady()
	{
		// Clears the heroes' controller links and rebuilds them. Heroes 0 to 2 form a vertical
		// chain, hero 0 leads up to whichever of room overview or town is visible (shop when
		// neither is), and every top-bar button leads down to hero 0.
		for( int n = 0; n < Heroes.Length; ++n )
		{
			Heroes[n].GetSelectorButton().ResetContrInp();
		}

		tk2dButton h0button = Heroes[0].GetSelectorButton();
		tk2dButton h1button = Heroes[1].GetSelectorButton();
		tk2dButton h2button = Heroes[2].GetSelectorButton();

		h0button.SetContrInpUp( v_ButtonRoomOverview.IsVisible() ? v_ButtonRoomOverview :
		                   v_ButtonTown.IsVisible() ? v_ButtonTown : v_ButtonShop );
		h0button.SetContrInpDown( h1button );
		h1button.SetContrInpUp( h0button );
		h1button.SetContrInpDown( h2button );
		h2button.SetContrInpUp( h1button );

		// Each hero's right link gets both the INT level-up button and the item description
		// selector.
		h0button.SetContrInpRight( v_ButtonLevelUpAttributeINT, v_ButtonItemDescriptionSelector );
		h1button.SetContrInpRight( v_ButtonLevelUpAttributeINT, v_ButtonItemDescriptionSelector );
		h2button.SetContrInpRight( v_ButtonLevelUpAttributeINT, v_ButtonItemDescriptionSelector );
		v_ButtonLevelUpAttributeINT.SetContrInpLeft( h0button );

		v_ButtonRoomOverview.SetContrInpDown( h0button );
		v_ButtonTown.SetContrInpDown( h0button );
		v_ButtonShop.SetContrInpDown( h0button );
		v_ButtonHelp.SetContrInpDown( h0button );
		v_ButtonQuestLog.SetContrInpDown( h0button );
		v_ButtonPause.SetContrInpDown( h0button );

		// The items/skills switch leads up to the last hero.
		v_ButtonSwitchItemsSkills.SetContrInpUp( h2button );
	}

	private void StartItemDrag()
	{
		// Only controller navigation uses this path; mouse drags start in SelectItem.
		if( !ScreenBase.IsNavigationEnabled() )
			return;

		List<ClickRegion> dragAndDropMonitorComponents = new List<ClickRegion>();

		// The trash button region becomes the controller's draggable list, and the drag itself
		// begins on the selected item at the pointer.
		dragAndDropMonitorComponents.Add( new ClickRegion( v_ButtonTrash.gameObject, new Vector2( 32.0f, 32.0f ), new Vector2( 0.0f, 0.0f ) ) );

		dragAndDropMonitorBackpack.SetDraggables( dragAndDropMonitorComponents );
		dragAndDropMonitorBackpack.BeginDrag(
			new ClickRegion(
				v_ItemSelected.gameObject, 
				new Vector2( 32.0f, 32.0f ), 
				new Vector2( 0.0f, 0.0f ) 
			),
			ScreenBase.GetMouseWorldPosition()
		);
	}

	/// <summary>
	/// updates the left indicator to display the current hero or skill details
	/// </summary>
	protected override void EventSelectHero( CharacterHero newHero )
	{
		//re-setting the same hero again doesn't do anything 
		if( v_HeroSelected != newHero )
		{
			ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Click );

			SetHeroSelected( newHero );
		}

		// Speech bubbles hide on any hero click.
		for( int h = 0; h < Heroes.Length; ++h )
		{
			Heroes[h].v_SpeechBubble.StartHiding();
		}

		// A hero drag begins on every selection, including the already selected hero, so a press
		// on any hero can become a reorder through OnDropOnHero.
		dragAndDropMonitorEquipment.BeginDrag(
			new ClickRegion(
				newHero.gameObject, 
				new Vector2( 32.0f, 32.0f ), 
				new Vector2( 0.0f, -16.0f ) 
			),
			ScreenBase.GetMouseWorldPosition()
		);
	}

	/// <summary>
	/// updates the left indicator to display the current item details
	/// </summary>
	protected override void EventSelectItem( Item newItem )
	{
		// Item clicks are ignored while a mouse press or drag is in progress.
		if( v_DragAndDropMode == InventoryDragState.None )
		{
			ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Click );

			SelectItem( newItem );

			// For controller navigation this starts the item drag; with the mouse it returns at
			// once.
			StartItemDrag();
		}
	}

	public void EventButtonItemDescription()
	{
		if( v_ItemSelected == null )
			return;

		ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.SwitchToggle );

		// Flips between the values view and the description view.
		ItemDescriptionModeUpdate( !v_IsDescriptionMode );
	}

	public void EventLevelUp_LIF()
	{
		TryIncreaseAttribute( eHeroAttributes.LIF );
	}

	public void EventLevelUp_FAI()
	{
		TryIncreaseAttribute( eHeroAttributes.FAI );
	}

	public void EventLevelUp_DEX()
	{
		TryIncreaseAttribute( eHeroAttributes.DEX );
	}

	public void EventLevelUp_STR()
	{
		TryIncreaseAttribute( eHeroAttributes.STR );
	}

	public void EventLevelUp_INT()
	{
		TryIncreaseAttribute( eHeroAttributes.INT );
	}

	public void EventButtonRoomOverviewEnterRoom()
	{
		string errorString = string.Empty;
		// CanEnterWithParty fills errorString through ref; on failure the overview closes and the
		// error is shown instead.
		if( GameSession.CanEnterWithParty( ref errorString ) )
		{
			GameSession.EnterRoom( this );
		}
		else
		{
			v_Popup_RoomOverview.Close( true );
			v_Popup_InfoTextMesh.SetText( errorString );
			v_Popup_Info.Open( true );
		}
	}

	public void EventSwitchInterfaceEquipment()
	{
		ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.SwitchToggle );

		// Toggles every hero between item and skill mode.
		if( v_HeroSelected.OnSelected == BattleGUI.ItemSlotKind.Item )
		{
			SwitchActiveOrPassiveSkills( BattleGUI.ItemSlotKind.Skill );
		}
		else
		{
			SwitchActiveOrPassiveSkills( BattleGUI.ItemSlotKind.Item );
		}
	}

	public void EventButtonUsePotion()
	{
		TryConsume( v_HeroSelected );
	}

	public void EventButtonTown()
	{
		// Scores are saved before leaving, to the library if that was the previous scene,
		// otherwise to town.
		SaveManager.SaveScores();

		if( ScreenBase.LastLoadedScene == eScenes.eSceneLibrary )
		{
			ChangeScene( eScenes.eSceneLibrary, false, Fading.eFadingColors.Black, 0.0f );
		}
		else
		{
			ChangeScene( eScenes.eSceneTown, false, Fading.eFadingColors.Black, 0.0f );
		}
	}

	public void EventButtonGo()
	{
		// In a dungeon this opens the room overview; elsewhere the party check decides between the
		// overland scene and an error popup.
		if( GameSession.GetCurrentStage() == GameStage.Dungeon )
		{
			this.RoomOverview();
		}
		else
		{
			string errorString = string.Empty;
			if( GameSession.CanEnterWithParty( ref errorString ) )
			{
				ChangeScene( eScenes.eSceneOverland, false, Fading.eFadingColors.Black, 0.0f );
			}
			else
			{
				v_Popup_InfoTextMesh.SetText( errorString );
				v_Popup_Info.Open();
			}
		}
	}

	public override void EventSystemButtonBack()
	{
		// Pause opens only when Popup.TryCloseAll returns true.
		if( Popup.TryCloseAll() )
			EventButtonPause();
	}
	#endregion
}
