/*
 * Exercises items from creation to storage. Generated loot and named items are credited to the
 * campaign save, a loot screen credits gold, experience, items and potions when Populate runs, and
 * a save and load round trip keeps every item kind. Further tests run the library's magic shop,
 * the temple's revives and potions, and the treasure room. Private state is read and set with
 * TestScene.Field and TestScene.SetField, and frame-driven screens are stepped with RunUntil until
 * a named state is reached.
 */
using System.Collections.Generic;
using Xunit;

public class ItemTests
{
	[Fact]
	public void DropsAndNamedItemsJoinTheBackpack()
	{
		TestScene.InDungeon();
		TestScene.Prefabs();
		CampaignSave save = GameSession.CurrentSave;
		int before = save.Items.Count;

		List<Item> loot = new List<Item>();
		// Each of the 20 generated items must also be added to save.Items and counted in
		// ItemsLooted. At least one active and one passive item must be among them.
		ItemFactory.GenerateLoot(ref loot, LootScreen.LootSourceType.Room, 20);
		Assert.Equal(20, loot.Count);
		Assert.Contains(loot, i => i.GetItemType() == eItemTypes.Active);
		Assert.Contains(loot, i => i.GetItemType() == eItemTypes.Passive);
		Assert.All(loot, i => Assert.Contains(i.GetData(), save.Items));
		Assert.Equal(20, save.ItemsLooted);

		// Creating an item by name also puts it into the save, hence before + 21, and counts it as
		// a looted unique.
		Item unique = ItemFactory.CreateItemByName("Unique_Bone");
		Assert.True(unique.GetData().IsUnique());
		Assert.Equal(1, save.UniquesLooted);
		Assert.Equal(before + 21, save.Items.Count);
	}

	[Fact]
	public void LootIsCreditedToTheCampaignBeforeItIsShown()
	{
		TestScene.InDungeon();
		TestScene.Prefabs();
		TestScene.SpawnParty();
		CampaignSave save = GameSession.CurrentSave;
		LootScreen screen = new UnityEngine.GameObject("Loot").AddComponent<LootScreen>();
		Placeholders.Fill(screen);
		int exp = save.Heroes[0].currentExp, gold = save.GetGold(), items = save.Items.Count;
		int small = save.GetPotionCount(ItemPotion.PotionSize.Small), big = save.GetPotionCount(ItemPotion.PotionSize.Big);

		// Everything is compared right after Populate, so the gold, experience, items and potions
		// must already be in the save before anything is displayed. The private looted totals
		// serve as the expected deltas.
		screen.Populate(LootScreen.LootSourceType.Fixed, GameSession.GetCurrentSceneInfo());

		int looted = (int)TestScene.Field(screen, "m_nGoldLooted");
		Assert.True(looted > 0);
		Assert.Equal(gold + looted, save.GetGold());
		Assert.Equal(looted, save.GetGoldGained());
		Assert.Equal(exp + (int)TestScene.Field(screen, "m_nExpLooted"), save.Heroes[0].currentExp);
		Assert.Equal(items + ((List<Item>)TestScene.Field(screen, "m_lItemsToDisplay")).Count, save.Items.Count);
		// The potion text meshes hold plain integers, and these are the amounts added for each
		// size.
		Assert.Equal(small + int.Parse(screen.v_Textmeshs_Potions[0].text), save.GetPotionCount(ItemPotion.PotionSize.Small));
		Assert.Equal(big + int.Parse(screen.v_Textmeshs_Potions[1].text), save.GetPotionCount(ItemPotion.PotionSize.Big));
	}

	[Fact]
	public void EveryItemKindIsWrittenAndReadBackWithTheCampaignSave()
	{
		TestScene.NewParty();
		TestScene.Screen<Inventory>(eScenes.eSceneInventory);
		ItemFactory.CreateItemByName("Unique_Bone");
		ItemFactory.CreateItemByName("Weapon_Axe", ItemFactory.ItemTier.Shop);
		int small = GameSession.CurrentSave.GetPotionCount(ItemPotion.PotionSize.Small) + 3;
		GameSession.CurrentSave.AddPotions(ItemPotion.PotionSize.Small, 3);
		// Holds the list from before saving. After LoadAll, CurrentSave.Items is read again, and
		// the two are compared item by item in the same order.
		List<Item2> items = GameSession.CurrentSave.Items;
		WeakActiveItem skill = GameSession.CurrentSave.Heroes[2]._skillItems[0];
		// One charge is set so that the loaded skill can show that charges survive the round trip.
		skill.Charges = 1;
		SaveManager.SaveStats();

		Assert.True(SaveManager.LoadAll());
		SaveManager.OpenCollectionReader();
		SaveManager.CloseReader();

		List<Item2> loaded = GameSession.CurrentSave.Items;
		Assert.Equal(items.Count, loaded.Count);
		for (int i = 0; i < items.Count; i++)
		{
			Assert.Equal(items[i].itemType, loaded[i].itemType);
			Assert.Equal(items[i].GetText(), loaded[i].GetText());
			Assert.Equal(items[i].value, loaded[i].value);
		}
		Assert.Equal(small, GameSession.CurrentSave.GetPotionCount(ItemPotion.PotionSize.Small));
		// The axe was created after the unique, so it is the last active item in the loaded list.
		Assert.Equal(ItemActiveDatabase.eItemActiveClasses.Weapon_Axe, loaded.FindLast(i => i.itemType == eItemTypes.Active).activeItem.ActiveClass);
		WeakActiveItem loadedSkill = GameSession.CurrentSave.Heroes[2]._skillItems[0];
		Assert.Equal(skill.ActiveClass, loadedSkill.ActiveClass);
		Assert.Equal(1, loadedSkill.Charges);
	}

	static Library LibraryShop()
	{
		TestScene.NewParty();
		Library library = TestScene.Screen<Library>(eScenes.eSceneLibrary);
		// The buy decision opens the magic shop, whose stock and the save's bonus and stored items
		// are checked next.
		library.EventButtonDecisionBuy();
		return library;
	}

	[Fact]
	public void TheMagicShopSellsPrayersAndSpellsAndBuysBack()
	{
		Library library = LibraryShop();
		List<Item> stock = (List<Item>)TestScene.Field(library.v_Shop, "l_ShopStock");
		Assert.Equal(7, GameSession.CurrentSave.BonusItems.Count);
		Assert.Equal(2, GameSession.CurrentSave.BonusItems.FindAll(i => i.activeItem.GetActiveType() == eItemActiveTypes.Prayer).Count);
		Assert.Equal(7, stock.Count);
		// the armory: the six armours in front of one of each weapon
		Assert.Equal(ItemActiveDatabase.GetClassesOfType(eItemActiveTypes.Weapon).Count + 6, GameSession.CurrentSave.StoredItems.Count);
		Assert.Equal(ItemPassiveCatalog.eItemPassiveClasses.Head_Cap, GameSession.CurrentSave.StoredItems[0].passiveItem.PassiveClass);

		Item wanted = stock[3];
		// SpendGold of the whole balance sets gold to 0 first, so the balance becomes exactly one
		// less than the price. For a price of 100: 99 gold, the purchase is refused, and the item
		// stays in stock.
		GameSession.CurrentSave.SpendGold(GameSession.CurrentSave.GetGold());
		GameSession.CurrentSave.AddGold(wanted.GetPrice() - 1);
		library.v_Shop.EventSelectItem(wanted);
		library.v_Shop.EventButtonBuySell();
		Assert.Equal(wanted.GetPrice() - 1, GameSession.CurrentSave.GetGold());
		Assert.Contains(wanted, stock);

		// With gold at exactly the price the purchase goes through, leaving 0. The item's data
		// moves from BonusItems to Items, and the item joins the library's items.
		GameSession.CurrentSave.AddGold(1);
		library.v_Shop.EventSelectItem(wanted);
		library.v_Shop.EventButtonBuySell();
		Assert.Equal(0, GameSession.CurrentSave.GetGold());
		Assert.Contains(wanted.GetData(), GameSession.CurrentSave.Items);
		Assert.Contains(wanted, library.Items);
		Assert.DoesNotContain(wanted.GetData(), GameSession.CurrentSave.BonusItems);

		// Selecting an owned item and pressing the same button sells it back at its full price,
		// returning its data to BonusItems.
		library.v_Shop.EventSelectItem(wanted);
		library.v_Shop.EventButtonBuySell();
		Assert.Equal(wanted.GetPrice(), GameSession.CurrentSave.GetGold());
		Assert.DoesNotContain(wanted.GetData(), GameSession.CurrentSave.Items);
		Assert.Contains(wanted.GetData(), GameSession.CurrentSave.BonusItems);
	}

	/// <summary>
	/// Empties the purse before adding, so the temple opens with exactly the given gold.
	/// </summary>
	static Temple Temple(int gold)
	{
		TestScene.NewParty();
		GameSession.CurrentSave.SpendGold(GameSession.CurrentSave.GetGold());
		GameSession.CurrentSave.AddGold(gold);
		return TestScene.Screen<Temple>(eScenes.eSceneTemple);
	}

	[Fact]
	public void TheTempleRevivesTheDeadForItsPrice()
	{
		Temple temple = Temple(0);
		CharacterHero dead = temple.Heroes[1];
		dead.SetHealth(0);
		int price = GameBalance.GetScaledSecondary(dead);
		// the temple's hero displays show no animated health counter
		foreach (HeroDisplay display in temple.v_HeroDisplays)
			display.v_HP_Text = null;
		temple.EventButtonDecisionRevive();

		// With no gold the revive is refused and the hero stays dead.
		temple.EventButtonRevive1();
		Assert.False(dead.IsAlive());

		// Paying the price out of price + 4 leaves 4. The revived hero's full health is also
		// written to the save.
		GameSession.CurrentSave.AddGold(price + 4);
		temple.EventButtonRevive1();
		Assert.Equal(dead.GetMaxHealth(), dead.GetHealth());
		Assert.Equal(4, GameSession.CurrentSave.GetGold());
		Assert.Equal(dead.GetMaxHealth(), GameSession.CurrentSave.Heroes[1].currentHP);
	}

	[Fact]
	public void TheTempleSellsPotionsWhileTheGoldLasts()
	{
		int small = GameBalance.GetPotionScaled(ItemPotion.PotionSize.Small);
		int big = GameBalance.GetPotionScaled(ItemPotion.PotionSize.Big);
		// One short of both prices together. For small 10 and big 25, 34 gold becomes 24 after the
		// small potion, and the big one is then refused.
		Temple temple = Temple(small + big - 1);
		int smallCount = GameSession.CurrentSave.GetPotionCount(ItemPotion.PotionSize.Small);
		int bigCount = GameSession.CurrentSave.GetPotionCount(ItemPotion.PotionSize.Big);
		temple.EventButtonDecisionBuy();

		temple.EventButtonBuyPotionSmall();
		temple.EventButtonBuyPotionBig();
		Assert.Equal(smallCount + 1, GameSession.CurrentSave.GetPotionCount(ItemPotion.PotionSize.Small));
		Assert.Equal(bigCount, GameSession.CurrentSave.GetPotionCount(ItemPotion.PotionSize.Big));
		Assert.Equal(big - 1, GameSession.CurrentSave.GetGold());
	}

	/// <summary>
	/// Generates treasure and gives the three heroes x positions before the intro, at the chest and
	/// after leaving. It then steps frames until the room waits for a hero choice.
	/// </summary>
	static RoomTreasure TreasureRoom()
	{
		TestScene.InDungeon();
		GameSession.GenerateTreasure(true);
		RoomTreasure room = TestScene.Screen<RoomTreasure>(eScenes.eSceneRoomTreasure, r =>
		{
			r.v_HeroXBeforeIntro = new float[] { 0f, 30f, 60f };
			r.v_HeroX = new float[] { 100f, 130f, 160f };
			r.v_HeroXAfterLeaving = new float[] { 300f, 330f, 360f };
		});
		Assert.True(TestScene.RunUntil(() => State(room) == "SelectingHero"));
		return room;
	}

	static string State(RoomTreasure room)
	{
		return TestScene.Field(room, "m_eState").ToString();
	}

	[Fact]
	public void AFailedAttemptHurtsTheHeroAndASuccessGivesLessLoot()
	{
		RoomTreasure room = TreasureRoom();
		Assert.Equal(GameSession.TreasureRollCount - 1, GameSession.CurrentSave.Treasures.Count);
		CharacterHero hero = room.Heroes[0];
		int health = hero.GetHealth();
		Assert.Equal(hero.GetMaxHealth(), health);
		// the chance shown: the attribute between the level's bounds mapped onto 20..80%, 15 more or less by difficulty
		eHeroAttributes attribute = (eHeroAttributes)TestScene.Field(room, "m_Attribute");
		// Example: stat 15, level base 10, level experience 20 gives 0.2 + 0.6 × 5 / 10 = 0.5.
		// Difficulty index 0 adds 0.15, so the text shows 65%. The result is clamped to 1..90%.
		float chance = 0.2f + 0.6f * (hero.GetBaseStat(attribute) - GameBalance.GetLevelBase()) / (float)(GameBalance.GetLevelExp(hero.GetLevel()) - GameBalance.GetLevelBase());
		chance += new[] { 0.15f, 0f, -0.15f }[(int)TestScene.Field(room, "m_Difficulty")];
		Assert.EndsWith("\n" + Globals.RoundToInt(100f * System.Math.Clamp(chance, 0.01f, 0.9f)) + "% Chance", room.v_HeroAttributes[0].text);
		int items = GameSession.CurrentSave.Items.Count;

		room.EventSelectHero1();
		// The field is set after the choice but before frames run, and set to false the attempt
		// fails, while set to true at 398 it succeeds.
		TestScene.SetField(room, "m_DestroyModeHasHammer", false);
		Assert.True(TestScene.RunUntil(() => State(room) == "SelectingHero"));
		// The hit is 50 × SecondaryOutput within ±5%. With SecondaryOutput 2 that is 100, so
		// 95..105 are accepted.
		float damage = 50f * GameBalance.SecondaryOutput;
		Assert.InRange(health - hero.GetHealth(), Globals.RoundToInt(damage * 0.95f), Globals.RoundToInt(damage * 1.05f));
		Assert.True(hero.IsAlive());
		Assert.Equal(1, TestScene.Field(room, "m_FailedAttempts"));
		Assert.Equal(1, GameSession.CurrentSave.TreasuresFailed);

		room.EventSelectHero2();
		TestScene.SetField(room, "m_DestroyModeHasHammer", true);
		Assert.True(TestScene.RunUntil(() => State(room) == "LootingGoods"));
		Assert.Equal(1, GameSession.CurrentSave.TreasuresSucceeded);
		Assert.InRange(GameSession.CurrentSave.Items.Count - items, 1, 6);
	}

	[Fact]
	public void DestroyingTheChestHurtsEveryHeroAndLeavingMovesOn()
	{
		RoomTreasure room = TreasureRoom();
		int[] health = System.Array.ConvertAll(room.Heroes, h => h.GetHealth());

		room.EventButtonDestroy();
		Assert.True(TestScene.RunUntil(() => State(room) == "LootingGoods"));
		// Each hero takes 25 × SecondaryOutput ±5%, capped at that hero's health, since no more
		// can be lost than the hero has.
		float damage = 25f * GameBalance.SecondaryOutput;
		for (int i = 0; i < 3; i++)
			Assert.InRange(health[i] - room.Heroes[i].GetHealth(), System.Math.Min(health[i], Globals.RoundToInt(damage * 0.95f)), System.Math.Min(health[i], Globals.RoundToInt(damage * 1.05f)));
		Assert.Equal(1, GameSession.CurrentSave.TreasuresDestroyed);

		room = TreasureRoom();
		string level = null;
		// The level loader only records the scene name, so leaving can be checked without loading
		// a scene.
		UnityEngine.Engine.LevelLoader = l => level = l;
		room.EventButtonLeave();
		Assert.True(TestScene.RunUntil(() => level != null));
		Assert.Equal("SceneInventory", level);
		Assert.Equal(1, GameSession.CurrentSave.TreasuresIgnored);
		// Ignoring the chest still counts it and advances the difficulty by one room.
		Assert.Equal(Difficulty.Room1 + 1, GameSession.CurrentSave.CurrentDifficulty);
	}
}
