/*
 * Sets up a new party, builds the inventory screen, and calls its private drop handlers by
 * reflection. The tests then check that the hero objects and GameSession.CurrentSave change
 * together when a player equips, trashes, drinks, levels up, swaps heroes and fills the backpack.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

/// <summary>
/// The inventory takes its items by mouse drag and drop; these tests call the handlers the drop
/// leads to (SelectItem, EquipPassiveItem, Trash, TryConsume) on the screen itself.
/// </summary>
public class InventoryTests
{
	/// <summary>
	/// The optional action runs after the party exists but before the screen is built, so the
	/// screen reads save changes made in it, such as extra potions or experience.
	/// </summary>
	static Inventory Inventory(System.Action before = null)
	{
		TestScene.NewParty();
		if (before != null)
			before();
		return TestScene.Screen<Inventory>(eScenes.eSceneInventory);
	}

	/// <summary>
	/// Reaches only non-public instance methods. A wrong name makes GetMethod return null and fails
	/// on Invoke, and an exception thrown inside the handler arrives wrapped in a
	/// TargetInvocationException.
	/// </summary>
	static object Call(Inventory inventory, string method, params object[] args)
	{
		return typeof(Inventory).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inventory, args);
	}

	static Item Backpack(Inventory inventory, System.Predicate<Item> match)
	{
		return inventory.Items.Find(match);
	}

	[Fact]
	public void EquippingTrashingAndDrinkingChangeTheHeroAndTheSave()
	{
		Inventory inventory = Inventory(() => GameSession.CurrentSave.AddPotions(ItemPotion.PotionSize.Big, 2));
		CharacterHero hero = inventory.Heroes[0];
		Item old = hero.passiveItems[2];
		Item trinket = Backpack(inventory, i => i.GetItemType() == eItemTypes.Passive);
		int defence = hero.GetBaseDefense();

		// Equipping has two steps: SelectItem remembers the trinket, then EquipPassiveItem puts
		// the remembered item into slot 2.
		Call(inventory, "SelectItem", trinket);
		Call(inventory, "EquipPassiveItem", 2);
		hero.RecalculateStats();
		Assert.Same(trinket, hero.passiveItems[2]);
		Assert.Same(trinket.GetData(), GameSession.CurrentSave.Heroes[0]._passiveItems[2]);
		Assert.Contains(old, inventory.Items);
		Assert.DoesNotContain(trinket.GetData(), GameSession.CurrentSave.Items);
		// RecalculateStats was called first, so defence has moved by the difference of the two
		// items' low bonuses. For example, 20 with an old bonus of 3 and a new one of 5 becomes
		// 22.
		Assert.Equal(defence - ((ItemPassive)old).GetBonusLow() + ((ItemPassive)trinket).GetBonusLow(), hero.GetBaseDefense());

		Call(inventory, "SelectItem", old);
		// The swapped-out item is trashed and leaves the save. A potion stack passed to Trash at
		// 124 stays in the save.
		Call(inventory, "Trash");
		Assert.DoesNotContain(old.GetData(), GameSession.CurrentSave.Items);

		Item potion = Backpack(inventory, i => i.GetItemType() == eItemTypes.Potion && ((Potion)i.GetData()).Quantity > 0);
		Call(inventory, "SelectItem", potion);
		Call(inventory, "Trash");
		Assert.Contains(potion.GetData(), GameSession.CurrentSave.Items);

		hero.SetHealth(1);
		Call(inventory, "TryConsume", hero);
		Assert.Equal(1 + Globals.RoundToInt(GameBalance.CritChances[1] * hero.MaxHealth), hero.GetHealth());
		Assert.Equal(1, ((Potion)potion.GetData()).Quantity);
	}

	[Fact]
	public void ExperienceGivesLevelsAndPointsRaiseAttributes()
	{
		Inventory inventory = Inventory(() => GameSession.CurrentSave.Heroes[0].currentExp = GameBalance.ExpTable[2]);
		CharacterHero hero = inventory.Heroes[0];
		Assert.Equal(2, hero.GetLevel());
		Assert.Equal(GameBalance.GetLevelStep(), hero.GetSkillPoints());
		int strength = hero.Strength;

		inventory.EventLevelUp_STR();
		Assert.Equal(strength + GameSession.CurrentSave.Heroes[0].GetAttribute(eHeroAttributes.STR), hero.Strength);
		Assert.Equal(GameBalance.GetLevelStep() - 1, hero.GetSkillPoints());

		// With no attribute points left, a second STR press must leave Strength at its once-raised
		// value.
		GameSession.CurrentSave.Heroes[0].availableAttributePoints = 0;
		inventory.EventLevelUp_STR();
		Assert.Equal(strength + GameSession.CurrentSave.Heroes[0].GetAttribute(eHeroAttributes.STR), hero.Strength);
	}

	[Fact]
	public void DroppingAHeroOnAnotherSwapsTheirPlaces()
	{
		Inventory inventory = Inventory();
		Hero first = GameSession.CurrentSave.Heroes[0];
		Hero third = GameSession.CurrentSave.Heroes[2];

		// The drop on hero 2 swaps it with hero 0 both in the save list and on screen, and the
		// display now at index 0 reports Position 0.
		inventory.OnDropOnHero(inventory.Heroes[2].gameObject);

		Assert.Same(third, GameSession.CurrentSave.Heroes[0]);
		Assert.Same(first, GameSession.CurrentSave.Heroes[2]);
		Assert.Equal(0, inventory.Heroes[0].Position);
	}

	[Fact]
	public void AFullBackpackKeepsThePartyOut()
	{
		TestScene.NewParty();
		string message = null;
		// Robes fill the backpack exactly to its maximum, and entry is still allowed. One item
		// more is refused with the given message key.
		while (GameSession.CurrentSave.Items.Count < GameSession.GetMaxBackpackSize())
			GameSession.CurrentSave.Items.Add(ItemFactory.CreatePassiveItem(ItemPassiveCatalog.eItemPassiveClasses.Body_Robe));
		Assert.True(GameSession.CanEnterWithParty(ref message));

		GameSession.CurrentSave.Items.Add(ItemFactory.CreatePassiveItem(ItemPassiveCatalog.eItemPassiveClasses.Body_Robe));
		Assert.False(GameSession.CanEnterWithParty(ref message));
		Assert.Equal("Message_EnterImpossible_Backpack", message);
	}
}
