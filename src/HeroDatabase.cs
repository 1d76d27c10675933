/*
 * Builds the table of hero definitions from a binary data stream and serves them by hero class.
 * Load fills a list with one null slot per class, then reads exactly COUNT records, each naming
 * its own class, and stores each record in that class's slot, so records may arrive in any order.
 * The two parse helpers map item strings to item enum values, with empty or "0" giving the COUNT
 * member. GetHero works only after Load.
 */
using UnityEngine;
using System.Collections.Generic;

public static class HeroDatabase
{
    public enum eHeroesClasses
    {
        Alchemist,
        Rogue,
        Barbarian,
        Bard,
        Brewmaster,
        DwarfWarrior,
        Enchantress,
        Gadgeteer,
        Halfling,
        Herbalist,
        Huntsman,
        Paladin,
        Pirate,
        Plaguebringer,
        Priest,
        Shadowmancer,
        Warrioress,
        Witch,
        Assassin,
        Adventurer,
        Aeromancer,
        Geomancer,
        Hammerphant,
        Lich,
        Skyguardian,
        Undying,
        Wolfrider,
        Warmage,
        Psionic,
        Shapeshifter,
        COUNT
    }

    public enum eHeroTexts
    {
        TavernIdle,
        TavernHired,
        TavernRejected,
        BattleOffensive,
        BattleDefensive,
        BattleGettingAttacked,
        BattleGettingHealed,
        BattleIntro,
        BattleDeath,
        TownIdle,
        COUNT
    }

    public enum eRaces
    {
        Human,
        Dwarf,
        Halfling,
        Skyborn,
        Xinix,
        Randoom,
    }

    /// <summary>
    /// Indexed by eHeroesClasses value; null until Load runs.
    /// </summary>
    static List<HeroData> AllHeroes = null;

    //--------------------------------------------------------------------------
    public static HeroData GetHero(eHeroesClasses eID)
    {
        // Returns the slot for the class without checks; a class whose record never appeared in
        // the stream gives null.
        return AllHeroes[(int)eID];
    }

    //--------------------------------------------------------------------------
    public static void Load(EncryptedBinaryReader bf)
    {
        AllHeroes = new List<HeroData>();

        for (int i = 0; i < (int)eHeroesClasses.COUNT; i++)
        {
            AllHeroes.Add(null);
        }

        for (int i = 0; i < (int)eHeroesClasses.COUNT; i++)
        {
            // The class is read as a string and parsed into the enum, and it decides which slot
            // the record fills.
            eHeroesClasses newHeroID = (eHeroesClasses)Globals.ParseEnum<eHeroesClasses>(bf.ReadString());

            HeroData newHeroData = new HeroData(newHeroID, bf.ReadEnum<eRaces>(), bf.ReadEnum<eGender>());

            List<int> Stats = bf.ReadIntList();

            newHeroData.BaseStat1 = Stats[0];
            newHeroData.BaseStat2 = Stats[1];
            newHeroData.BaseStat4 = Stats[2];
            newHeroData.BaseStat3 = Stats[3];
            newHeroData.BaseStat5 = Stats[4];

            // Five item strings in fixed order: first active, second active, body, head, trinket.
            List<string> classes = bf.ReadStringList();
            newHeroData.ActiveItem = ParseActiveItemClassString(classes[0]);
            newHeroData.SecondActiveItem = ParseActiveItemClassString(classes[1]);
            newHeroData.BodyItem = ParsePassiveItemClassString("Body_", classes[2]);
            newHeroData.HeadItem = ParsePassiveItemClassString("Head_", classes[3]);
            newHeroData.TrinketItem = ParsePassiveItemClassString("Trinket_", classes[4]);

            newHeroData.Biography = SaveManager.ReadLocalizedString(bf);

            newHeroData.Notes = bf.ReadStringList();

            //texts
            newHeroData.Sections[(int)eHeroTexts.TownIdle] = SaveManager.ReadLocalizedStrings(bf);
            // Together with the TownIdle read above, texts are read in stream order rather than
            // enum order, with TownIdle and BattleDeath before the tavern and other battle texts;
            // this sequence must match the data.
            newHeroData.Sections[(int)eHeroTexts.BattleDeath] = SaveManager.ReadLocalizedStrings(bf);

            newHeroData.Sections[(int)eHeroTexts.TavernIdle] = SaveManager.ReadLocalizedStrings(bf);
            newHeroData.Sections[(int)eHeroTexts.TavernHired] = SaveManager.ReadLocalizedStrings(bf);
            newHeroData.Sections[(int)eHeroTexts.TavernRejected] = SaveManager.ReadLocalizedStrings(bf);
            newHeroData.Sections[(int)eHeroTexts.BattleOffensive] = SaveManager.ReadLocalizedStrings(bf);
            newHeroData.Sections[(int)eHeroTexts.BattleDefensive] = SaveManager.ReadLocalizedStrings(bf);
            newHeroData.Sections[(int)eHeroTexts.BattleGettingAttacked] = SaveManager.ReadLocalizedStrings(bf);
            newHeroData.Sections[(int)eHeroTexts.BattleGettingHealed] = SaveManager.ReadLocalizedStrings(bf);
            newHeroData.Sections[(int)eHeroTexts.BattleIntro] = SaveManager.ReadLocalizedStrings(bf);

            // Exactly COUNT records are read, so if two records name the same class, the later one
            // overwrites the earlier and some other slot stays null.
            AllHeroes[(int)newHeroID] = newHeroData;
        }
    }

    //--------------------------------------------------------------------------
    static ItemActiveDatabase.eItemActiveClasses ParseActiveItemClassString(string value)
    {
        // Empty or "0" returns the COUNT member without parsing; any other text is parsed as an
        // active item class.
        if (value == string.Empty || value == "0")
        {
            return ItemActiveDatabase.eItemActiveClasses.COUNT;
        }
        else
        {
            return Globals.ParseEnum<ItemActiveDatabase.eItemActiveClasses>(value);
        }
    }

    //--------------------------------------------------------------------------
    static ItemPassiveCatalog.eItemPassiveClasses ParsePassiveItemClassString(string prefix, string value)
    {
        // The slot prefix is added only for real values: with prefix "Head_", the value "X" is
        // parsed as "Head_X", while empty or "0" returns COUNT.
        if (value == string.Empty || value == "0")
        {
            return ItemPassiveCatalog.eItemPassiveClasses.COUNT;
        }
        else
        {
            return Globals.ParseEnum<ItemPassiveCatalog.eItemPassiveClasses>(prefix + value);
        }
    }
}
