/*
 * Builds the party's items, registers them in the current save, and stocks the two shops. Random
 * creation picks a class by index from the active or passive class lists, then hands it to the
 * matching Create method, which sets the base fund and applies catalog data. RegisterItem appends
 * each looted or granted item to GameSession.CurrentSave.Items and bumps the unique or normal loot
 * counter. GenerateLoot relies on that append, because it reads the newest item back from the end
 * of the list. InitializeShop rebuilds BonusItems and StoredItems and then resets the possession
 * state of every shop and party item.
 */
using System.Collections.Generic;
using Extensions;

public static class ItemFactory
{
    /// <summary>
    /// Used as class_unique_mult for every shop item, so shop items get 1.3 times
    /// GameBalance.SecondaryOutput as their fund.
    /// </summary>
    private static readonly float party_inventory_multiplier = 1.3f;
    public static readonly float BaseDropChance = 0.25f;

    /// <summary>
    /// Picks the graphical level of new active items from the roster size. For example, 1 hero
    /// gives Weak, 3 give Medium, and 5 or more give Strong.
    /// </summary>
    private static ItemActive.eItemActiveGraphicalLevels IndexToLevel()
    {
        var i = GameSession.CountRosterHeroes ();
        if (i >= 5)
            return ItemActive.eItemActiveGraphicalLevels.Strong;
        if (i >= 2)
            return ItemActive.eItemActiveGraphicalLevels.Medium;
        return ItemActive.eItemActiveGraphicalLevels.Weak; 

    }

    /// <summary>
    /// Appends the item to the save, so the last entry of CurrentSave.Items is always the item
    /// registered most recently. Unique items count towards UniquesLooted and all others towards
    /// ItemsLooted.
    /// </summary>
    public static void RegisterItem(Item2 i)
    {
        GameSession.CurrentSave.Items.Add (i);
        if (i.IsUnique ())
        {
            GameSession.CurrentSave.UniquesLooted++;
        }
        else
        {
            GameSession.CurrentSave.ItemsLooted++;
        }
    }

    /*
     * Called for Loot
     * */
    public static void GenerateLoot(ref List<Item> item_list, LootScreen.LootSourceType loot_template, int loot_max_nof_eq_items = 0)
    {
        // Fills item_list with loot rolled from the current dungeon's drop table. The Fixed
        // template makes 2 passes with no early stop. Other templates make up to 20 passes and
        // stop once item_list holds loot_max_nof_eq_items entries. Items already in item_list
        // count towards that limit. With the default of 0 the limit is met at the first check, so
        // only the first active roll can add an item.
        DungeonDropTable drop_table = DropTableRegistry.GetDropTable(GameSession.GetCurrentDungeonInfo().Dungeon);

        int n = 2;
        if (loot_template != LootScreen.LootSourceType.Fixed)
            n = 20;
        
        for (int i = 0; i < n; ++i)
        {
            var a_type = eItemActiveTypes.Weapon;
            var p_type = eItemPassiveTypes.Body;
            var element = eElements.Neutral;
            var is_special_of_element = false;

            // Try to pick an item type from the current dungeon's drop table.

            if (drop_table.TryGetActiveItem(ref a_type, ref element, ref is_special_of_element))
            {
                RegisterItem(CreateRandomActiveItem(a_type, ItemTier.Basic, element, is_special_of_element, 1f, null));
                // The item just created is fetched back as the last entry of the save list, which
                // holds only because RegisterItem appends at the end.
                item_list.Add(Item.CreateActive(GeneralExtensions.Last<Item2>(GameSession.CurrentSave.Items).activeItem));
            }

            // Checking here, between the active and passive rolls, means a pass that reaches the
            // limit skips its passive roll.
            if (loot_template != LootScreen.LootSourceType.Fixed && item_list.Count >= loot_max_nof_eq_items)
                break;

            if (drop_table.TryGetPassiveItem(ref p_type, ref element))
            {
                RegisterItem(CreateRandomPassiveItem(p_type, ItemTier.Basic, element, 1f, null));
                item_list.Add(Item.CreatePassive(GeneralExtensions.Last<Item2>(GameSession.CurrentSave.Items).passiveItem));
            }

            if (loot_template != LootScreen.LootSourceType.Fixed && item_list.Count >= loot_max_nof_eq_items)
                break;
        }
    }

    public static void AddAllSpellsAndPrayers()
    {
        // With mult at 1, each spell or prayer class is registered exactly once.
        var mult = 1;
        // 116 is the number of active classes scanned here and in the other loops over
        // eItemActiveClasses.
        for (int i = 0; i < 116; ++i)
        {
            if (ItemActiveDatabase.GetActiveType((ItemActiveDatabase.eItemActiveClasses)i) == eItemActiveTypes.Spell
             || ItemActiveDatabase.GetActiveType((ItemActiveDatabase.eItemActiveClasses)i) == eItemActiveTypes.Prayer)
            {
                for (int j = 0; j < mult; ++j)
                {
                    RegisterItem(CreateActiveItem((ItemActiveDatabase.eItemActiveClasses)i, ItemTier.Basic, eElements.Neutral, false, 1f));
                }
            }
        }
    }

    public static void AddAllUniqueItems()
    {
        for (int i = 0; i < 116; ++i)
        {
            var active_class = (ItemActiveDatabase.eItemActiveClasses)i;
            // Unique_Fist and Unique_BreakStunned are the only unique classes left out. Every
            // other unique gets the plain SecondaryOutput fund and the Weak level.
            if (ItemActiveDatabase.GetActiveType(active_class) == eItemActiveTypes.Unique
                && active_class != ItemActiveDatabase.eItemActiveClasses.Unique_Fist
                && active_class != ItemActiveDatabase.eItemActiveClasses.Unique_BreakStunned)
            {
                RegisterItem(CreateUniqueActiveItem(active_class, GameBalance.SecondaryOutput));
            }
        }
    }

    public static void AddAllPassiveItems()
    {
        // Walks the 21 passive classes and registers one Basic, Neutral item of each.
        for (int i = 0; i < 21; ++i)
        {
            RegisterItem(CreatePassiveItem((ItemPassiveCatalog.eItemPassiveClasses)i, ItemTier.Basic, eElements.Neutral, 1f));
        }
    }

    public static void AddAllNonSkillItems()
    {
        for (int i = 0; i < 116; ++i)
        {
            var active_class = (ItemActiveDatabase.eItemActiveClasses)i;
            // Uniques are not skipped here, so they are built through CreateActiveItem with
            // catalog data instead of through CreateUniqueActiveItem.
            if (ItemActiveDatabase.GetActiveType(active_class) != eItemActiveTypes.Skill)
            {
                RegisterItem(CreateActiveItem(active_class, ItemTier.Basic, eElements.Neutral, false, 1f));
            }
        }
    }

    /// <summary>
    /// Matching is an exact comparison against the enum member names of the first 116 active and 21
    /// passive classes.
    /// </summary>
    public static bool IsItemClassName(string _string)
    {
        for (int i = 0; i < 116; ++i)
            if (_string == ((ItemActiveDatabase.eItemActiveClasses)i).ToString())
                return true;
        for (int i = 0; i < 21; ++i)
            if (_string == ((ItemPassiveCatalog.eItemPassiveClasses)i).ToString())
                return true;
        return false;
    }

    /// <summary>
    /// Creates and registers an item from an enum member name. Active names are tried first; any
    /// other string goes straight to the passive enum parse.
    /// </summary>
    public static Item CreateItemByName(string _string, ItemFactory.ItemTier actives_level = ItemFactory.ItemTier.Basic, float class_unique_mult = 1)
    {
        for (int i = 0; i < 116; ++i)
        {
            if (_string == ((ItemActiveDatabase.eItemActiveClasses)i).ToString())
            {
                // The item type comes from the text before the first underscore. For example,
                // "Unique_Fist" splits to "Unique", which takes the unique branch.
                var the_type = Globals.ParseEnum<eItemActiveTypes>(_string.Split('_')[0]);
                var item_class = Globals.ParseEnum<ItemActiveDatabase.eItemActiveClasses>(_string);
                ActiveItem result = null;
                switch (the_type)
                {
                    case eItemActiveTypes.Unique:
                        // Uniques get SecondaryOutput times class_unique_mult as their fund, but
                        // skip the tier and the catalog data.
                        result = CreateUniqueActiveItem(item_class, GameBalance.SecondaryOutput * class_unique_mult);
                        break;
                    default:
                        result = CreateActiveItem(item_class, actives_level, eElements.Neutral, false, class_unique_mult);
                        break;
                }
                RegisterItem(result);
                return Item.CreateActive(result);
            }
        }

        var _item_class = Globals.ParseEnum<ItemPassiveCatalog.eItemPassiveClasses>(_string);
        // actives_level also serves as the tier for passive items.
        var r = CreatePassiveItem(_item_class, actives_level, eElements.Neutral, class_unique_mult);
        RegisterItem(r);
        return Item.CreatePassive(r);
    }

    /// <summary>
    /// Picks a random class of the_type and builds it with CreateActiveItem. Spells must also match
    /// element, and any class already present in items_bought is rejected.
    /// </summary>
    static ActiveItem CreateRandomActiveItem(eItemActiveTypes the_type, ItemTier actives_level = ItemTier.Basic,
        eElements element = eElements.Neutral, bool is_special_of_element = false, float class_unique_mult = 1f,
        List<Item2> items_bought = null)
    {
        // Finds the lowest and highest class index of the_type. For example, if the type's classes
        // sit at 10 to 14, min is 10 and max is 14.
        int min = 99999, max = -1;
        for (int i = 0; i < 116; i++)
        {
            if (ItemActiveDatabase.GetActiveType((ItemActiveDatabase.eItemActiveClasses)i) == the_type)
            {
                if (i < min)
                    min = i;
                if (i > max)
                    max = i;
            }
        }

        var the_active_class_rnd_pick = ItemActiveDatabase.eItemActiveClasses.COUNT;
        bool is_special_available = false;

        // The loop rerolls until a pick passes the element and repetition checks, with no limit on
        // the number of tries.
        while (!is_special_available)
        {
            // The float range is cast to int, so the pick is truncated to an index starting at
            // min, and max + 1 lets max itself be drawn.
            the_active_class_rnd_pick = (ItemActiveDatabase.eItemActiveClasses)(int)RandomUtil.Range((float)min, (float)(max + 1));

            // Only spells are tied to the element. For other types the element is passed on to
            // CreateActiveItem without affecting the pick.
            if (the_type == eItemActiveTypes.Spell)
                is_special_available = ItemActiveDatabase.GetElement(the_active_class_rnd_pick) == element;
            else is_special_available = true; // Not spells always available

            if (items_bought != null) // avoid repetition
                foreach (var ii in items_bought)
                    if (ii.activeItem != null && ii.activeItem.ActiveClass == the_active_class_rnd_pick)
                    {
                        is_special_available = false; break; // repetition
                    }
        }
        
        return CreateActiveItem(the_active_class_rnd_pick, actives_level, element, is_special_of_element, class_unique_mult);
    }

    /// <summary>
    /// Sets the fund to SecondaryOutput times class_unique_mult and the graphical level from the
    /// roster size, then applies tier data with the starting flag off.
    /// </summary>
    public static ActiveItem CreateActiveItem(ItemActiveDatabase.eItemActiveClasses the_class, ItemTier actives_level = ItemTier.Basic,
        eElements element = eElements.Neutral, bool is_special_of_element = false, float class_unique_mult = 1f)
    {
        var res = new ActiveItem(the_class, GameBalance.SecondaryOutput * class_unique_mult, IndexToLevel());

        ItemCatalog.AssignActiveItems(res, actives_level, false);

        // Only weapons take a random note index, the element and the special flag. For any other
        // type, element and is_special_of_element are ignored.
        if (res.GetActiveType() == eItemActiveTypes.Weapon)
        {
            var i = GeneralExtensions.RandomIndex<string>(res.GetTextData().Notes);

            res.SetState(i, is_special_of_element, element);
        }

        return res;
    }

    /// <summary>
    /// Differs from CreateActiveItem by passing true to AssignActiveItems, using no multiplier, and
    /// skipping the weapon state.
    /// </summary>
    public static ActiveItem CreateStartingActiveItem(ItemActiveDatabase.eItemActiveClasses the_class)
    {
        var i = new ActiveItem(the_class, GameBalance.SecondaryOutput, IndexToLevel());

        ItemCatalog.AssignActiveItems(i, ItemTier.Basic, true);
        return i;
    }

    /// <summary>
    /// The level is always Weak whatever the roster size, and no catalog data is assigned. The
    /// caller gives the fund directly.
    /// </summary>
    public static ActiveItem CreateUniqueActiveItem(ItemActiveDatabase.eItemActiveClasses the_class, float loot_unique_fund_spent)
    {
        ActiveItem result = new ActiveItem(the_class, loot_unique_fund_spent, ItemActive.eItemActiveGraphicalLevels.Weak);

        return result;
    }

    /// <summary>
    /// Rolls a passive class within the min..max index range of the_type, in the same way as
    /// CreateRandomActiveItem.
    /// </summary>
    public static PassiveItem CreateRandomPassiveItem(eItemPassiveTypes the_type, ItemTier actives_level = ItemTier.Basic,
        eElements element = eElements.Neutral, float class_unique_mult = 1f, List<Item2> items_bought = null)
    {
        int min = 99999, max = -1;
        for (int i = 0; i < 21; i++)
        {
            if (ItemPassiveCatalog.GetPassiveType((ItemPassiveCatalog.eItemPassiveClasses)i) == the_type)
            {
                if (i < min)
                    min = i;
                if (i > max)
                    max = i;
            }
        }

        var the_passive_class_rnd_pick = ItemPassiveCatalog.eItemPassiveClasses.COUNT;
        bool no_repeat = false;
        while (!no_repeat)
        {
            the_passive_class_rnd_pick = (ItemPassiveCatalog.eItemPassiveClasses)(int)RandomUtil.Range((float)min, (float)(max + 1));
            // Unique passive classes are always rejected, so the random pick never returns one.
            no_repeat = !ItemPassiveCatalog.IsUnique(the_passive_class_rnd_pick);
            
            if (items_bought != null) // avoid repetition
                foreach (var ii in items_bought)
                    if (ii.passiveItem != null && ii.passiveItem.PassiveClass == the_passive_class_rnd_pick)
                    {
                        no_repeat = false; break; // repetition
                    }
        }

        return CreatePassiveItem(the_passive_class_rnd_pick, actives_level, element, class_unique_mult);
    }

    public static PassiveItem CreatePassiveItem(ItemPassiveCatalog.eItemPassiveClasses the_class, ItemTier actives_level = ItemTier.Basic,
        eElements element = eElements.Neutral, float class_unique_mult = 1f)
    {
        var _i = new PassiveItem(the_class, GameBalance.SecondaryOutput * class_unique_mult);

        // Unique passives keep only their fund and get no element or tier data from the catalog.
        if (!_i.IsUnique())
            ItemCatalog.AssignPassiveItems(_i, element, actives_level, false);
        return _i;
    }

    /// <summary>
    /// Always Neutral and Basic, with the starting flag set to true and no multiplier.
    /// </summary>
    public static PassiveItem CreateStartingPassiveItem(ItemPassiveCatalog.eItemPassiveClasses the_class)
    {
        var _i = new PassiveItem(the_class, GameBalance.SecondaryOutput);
        ItemCatalog.AssignPassiveItems(_i, eElements.Neutral, ItemFactory.ItemTier.Basic, true);

        return _i;
    }

    /// <summary>
    /// Replaces both shop lists with new contents. The shop items are not passed to RegisterItem,
    /// so they are not added to CurrentSave.Items and leave the loot counters unchanged.
    /// </summary>
    public static void InitializeShop()
    {
        // Called before any shop item is built.
        GameBalance.RecalculateDamage();

        // Magic shop

        GameSession.CurrentSave.BonusItems = new List<Item2>();
        var shops_on_sale = GameSession.CurrentSave.BonusItems;

        // Each call receives the list built so far, so the two prayers and the five spells below
        // never repeat a class. The spells are one neutral and one of each of four elements.
        shops_on_sale.Add(CreateRandomActiveItem(eItemActiveTypes.Prayer, ItemFactory.ItemTier.Shop,
            eElements.Neutral, false, party_inventory_multiplier, shops_on_sale));
        shops_on_sale.Add(CreateRandomActiveItem(eItemActiveTypes.Prayer, ItemFactory.ItemTier.Shop,
            eElements.Neutral, false, party_inventory_multiplier, shops_on_sale));
        shops_on_sale.Add(CreateRandomActiveItem(eItemActiveTypes.Spell, ItemFactory.ItemTier.Shop,
            eElements.Neutral, false, party_inventory_multiplier, shops_on_sale));
        shops_on_sale.Add(CreateRandomActiveItem(eItemActiveTypes.Spell, ItemFactory.ItemTier.Shop,
            eElements.Phoenix, false, party_inventory_multiplier, shops_on_sale));
        shops_on_sale.Add(CreateRandomActiveItem(eItemActiveTypes.Spell, ItemFactory.ItemTier.Shop,
            eElements.Griffon, false, party_inventory_multiplier, shops_on_sale));
        shops_on_sale.Add(CreateRandomActiveItem(eItemActiveTypes.Spell, ItemFactory.ItemTier.Shop,
            eElements.Wyrm, false, party_inventory_multiplier, shops_on_sale));
        shops_on_sale.Add(CreateRandomActiveItem(eItemActiveTypes.Spell, ItemFactory.ItemTier.Shop,
            eElements.Leviathan, false, party_inventory_multiplier, shops_on_sale));

        // Armory shop

        var special_chance = 0.3f;
        // These are weights for element indices 0 to 4, summing to 100. Index 0 is picked 52% of
        // the time and each other index 12%.
        var element_weights = new int[] { 52, 12, 12, 12, 12 };
        GameSession.CurrentSave.StoredItems = new List<Item2>();
        var armory_on_sale = GameSession.CurrentSave.StoredItems;
        var weapons_list = ItemActiveDatabase.GetClassesOfType(eItemActiveTypes.Weapon);

        // Adds one item per weapon class, each with a 30% chance of being special and a weighted
        // random element.
        foreach (var item in weapons_list)
        {
            var is_special = RandomUtil.RollChance(special_chance);
            var rnd_elem = (eElements)RandomUtil.RandomWeightedIndex(element_weights);

            armory_on_sale.Add(CreateActiveItem(item,
                ItemFactory.ItemTier.Shop,
                rnd_elem, is_special, party_inventory_multiplier));
        }

        // Shuffling happens before the armors are inserted, so only the weapons are in random
        // order.
        GeneralExtensions.Shuffle<Item2>(armory_on_sale);

        // Armors go in front of the weapons
        armory_on_sale.Insert(0, CreatePassiveItem(
            ItemPassiveCatalog.eItemPassiveClasses.Body_Robe, ItemFactory.ItemTier.Shop,
            eElements.Neutral, party_inventory_multiplier));

        armory_on_sale.Insert(0, CreatePassiveItem(
            ItemPassiveCatalog.eItemPassiveClasses.Body_Breastplate, ItemFactory.ItemTier.Shop,
            eElements.Neutral, party_inventory_multiplier));

        armory_on_sale.Insert(0, CreatePassiveItem(
            ItemPassiveCatalog.eItemPassiveClasses.Body_Leather, ItemFactory.ItemTier.Shop,
            eElements.Neutral, party_inventory_multiplier));

        armory_on_sale.Insert(0, CreatePassiveItem(
            ItemPassiveCatalog.eItemPassiveClasses.Head_Hat, ItemFactory.ItemTier.Shop,
            eElements.Neutral, party_inventory_multiplier));

        armory_on_sale.Insert(0, CreatePassiveItem(
            ItemPassiveCatalog.eItemPassiveClasses.Head_Helmet, ItemFactory.ItemTier.Shop,
            eElements.Neutral, party_inventory_multiplier));

        armory_on_sale.Insert(0, CreatePassiveItem(
            ItemPassiveCatalog.eItemPassiveClasses.Head_Cap, ItemFactory.ItemTier.Shop,
            eElements.Neutral, party_inventory_multiplier));

        foreach (var item in shops_on_sale) // Attribute correct possession state to all Items of the shops
            item.possessionState = Item.eItemPossessionStates.OwnedByShop;
        foreach (var item in armory_on_sale)
            item.possessionState = Item.eItemPossessionStates.OwnedByShop;
        // Items in the save list and items equipped on heroes are both marked as owned by the
        // player. Empty hero slots are null and skipped.
        foreach (var item in GameSession.CurrentSave.Items) // Attribute correct possession state to all the party items
            item.possessionState = Item.eItemPossessionStates.OwnedByPlayer;
       
        foreach (var hero in GameSession.CurrentSave.Heroes)
        {
            foreach (var item_ in hero._activeItems)
            {
                if (item_ != null)
                    item_.possessionState = Item.eItemPossessionStates.OwnedByPlayer;
            }
            foreach (var item_ in hero._passiveItems)
            {
                if (item_ != null)
                    item_.possessionState = Item.eItemPossessionStates.OwnedByPlayer;
            }
        }
    }

    /// <summary>
    /// Basic is 0, Shop is 1 and Reward is 2. Basic is the default tier for every factory method,
    /// and the shops use Shop.
    /// </summary>
    public enum ItemTier
    {
        Basic = 0,
        Shop,
        Reward
    }
}
