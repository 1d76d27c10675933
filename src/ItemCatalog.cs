/*
 * Holds static catalogs of item records, monsters, heroes and enemies read from an encrypted
 * binary stream, and draws entries from them to fill the primary and secondary slots of active and
 * passive items. The Load methods each replace their lists with new ones and must run before any
 * lookup, draw or availability check, because those methods use the lists directly. The Assign
 * methods choose a list from the item's type and call BiasedPick, which redraws until the entry's
 * IsAvailable result fits the requested tier. Passive draws also redraw until ElementCheck accepts
 * the entry's element. The Find methods search the same lists by Id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemCatalog {

    #region VarListDeclare
    /// <summary>
    /// Both lists are filled by LoadWeaponSpecs. Weapon1List feeds the primary slot of weapons, and
    /// Weapon2List feeds that of spells and prayers.
    /// </summary>
    private static List<ItemRecord> Weapon1List;
    private static List<ItemRecord> Weapon2List;

    /// <summary>
    /// LoadWeaponItems fills Spell1List, and LoadSpellAndPrayerItems fills the other two. Being in
    /// Spell1List also changes how IsAvailable judges a Monster.
    /// </summary>
    private static List<Monster> Spell1List;
    private static List<Monster> Spell2List;
    private static List<Monster> Spell3List;

    /// <summary>
    /// LoadPassiveItems fills these lists, and they supply the primary slot of passive items.
    /// </summary>
    private static List<Hero2> BodyArmorsList;
    private static List<Hero2> BodyTransitionArmorsList;

    /// <summary>
    /// LoadPassiveItems fills these lists. They supply the secondary slot, with one list for each
    /// passive type.
    /// </summary>
    private static List<Enemy> HeadArmorsList;
    private static List<Enemy> HeadTransitionArmorsList;
    private static List<Enemy> TrinketTransitionArmorsList;

    #endregion

    #region PrivFunc
    /// <summary>
    /// With HardbiasReturn set, it skips the random draw and returns the first entry. Otherwise it
    /// draws until an entry passes the tier test.
    /// </summary>
    private static T BiasedPick<T>(List<T> list, ItemFactory.ItemTier bias, bool HardbiasReturn) {
        if (HardbiasReturn)
            return list[0];
        try {
            while (true) {
                // The range passed starts at 1, so the random draw does not aim at index 0.
                T item = list[RandomUtil.RandomIntInRange(1, list.Count)];

                // A default bias accepts any entry. Shop accepts only entries for which
                // IsAvailable is true, and any other bias accepts only entries for which it is
                // false. For example, with bias Basic, an ItemRecord of Rank 3 is available, so
                // false == true fails and the loop draws again.
                if (bias == default(ItemFactory.ItemTier) || (bias == ItemFactory.ItemTier.Shop) == IsAvailable(item))
                    return item;
            };
        }
        catch { }
        // This is reached only when the loop throws, for example on an empty list. Because the
        // catch swallows the exception, the caller gets default(T), which is null for these class
        // types.
        return default(T);
    }
    /// <summary>
    /// It matches the exact runtime type, so subclasses and unlisted types fall through to true. A
    /// null argument throws at GetType.
    /// </summary>
    public static bool IsAvailable<T>(T liem) {
        if (liem.GetType() == typeof(ItemRecord))
        {
            ItemRecord bn = (ItemRecord)System.Convert.ChangeType(liem, typeof(ItemRecord));
            return bn.Rank > 0;
        }
        else if (liem.GetType() == typeof(Monster))
        {
            Monster bn = (Monster)System.Convert.ChangeType(liem, typeof(Monster));
            // Monsters outside Spell1List always count as available. Those inside it need a status
            // effect, or four element factors that sum to zero or more.
            if (Spell1List.Contains(bn))
                if (bn.Status.Effect != eStatusEffects.None)
                    return true;
                else
                    return bn.FireFactor + bn.WaterFactor + bn.EarthFactor + bn.AirFactor >= 0f;
            return true;
        }
        else if (liem.GetType() == typeof(Hero2))
        {
            Hero2 bn = (Hero2)System.Convert.ChangeType(liem, typeof(Hero2));
            // A Hero2 weighing less than 1 is rejected before any other test.
            if (bn.Weight < 1f)
                return false;
            if (bn.Element.Element != eElements.Neutral || bn.StatusEffect.Effect != eStatusEffects.None)
                return true;
            // A neutral entry with no status effect needs its five stats to sum to at least zero.
            // For example, 2 - 1 + 0 - 3 + 1 = -1 gives false.
            return bn.Attack + bn.Defense + bn.Health + bn.Speed + bn.Cost >= 0;
        }
        else if (liem.GetType() == typeof(Enemy))
        {
            Enemy bn = (Enemy)System.Convert.ChangeType(liem, typeof(Enemy));
            if (bn.Element.Element != eElements.Neutral || bn.StatusEffect.Effect != eStatusEffects.None)
                return true;
            return bn.Attack + bn.Defense + bn.Health + bn.Speed + bn.Cost >= 0;
        }
        return true;
    }
    #endregion



    #region ItemCreation
    /// <summary>
    /// The search is linear and checks the lists in order, so on a duplicate Id the earlier list
    /// wins. It returns null when nothing matches, and it throws if the loader has not run.
    /// </summary>
    public static ItemRecord FindWeaponSpec(int ID)
    {
        foreach (ItemRecord sup in Weapon1List)
            if (sup.Id == ID) return sup;
        foreach (ItemRecord sup in Weapon2List)
            if (sup.Id == ID) return sup;
        return null;
    }
    public static Monster FindWeaponItem(int ID)
    {
        foreach (Monster sup in Spell1List)
            if (sup.Id == ID) return sup;
        foreach (Monster sup in Spell2List)
            if (sup.Id == ID) return sup;
        foreach (Monster sup in Spell3List)
            if (sup.Id == ID) return sup;
        return null;
    }
    public static Hero2 FindPassiveArmor(int ID)
    {
        foreach (Hero2 sup in BodyArmorsList)
            if (sup.Id == ID) return sup;
        foreach (Hero2 sup in BodyTransitionArmorsList)
            if (sup.Id == ID) return sup;
        return null;
    }
    public static Enemy FindPassiveAccessory(int ID)
    {
        foreach (Enemy sup in HeadArmorsList)
            if (sup.Id == ID) return sup;
        foreach (Enemy sup in HeadTransitionArmorsList)
            if (sup.Id == ID) return sup;
        foreach (Enemy sup in TrinketTransitionArmorsList)
            if (sup.Id == ID) return sup;
        return null;
    }
    #endregion
    // Multiple Types:
    public static void AssignActiveItems(ActiveItem A, ItemFactory.ItemTier bias, bool HardBias)
    {
        // Active types other than Weapon, Spell and Prayer leave both slots unchanged.
        switch (ItemActiveDatabase.GetActiveType(A.ActiveClass))
        {
            case eItemActiveTypes.Weapon:
                A.PrimaryDungeon = BiasedPick(Weapon1List, bias, HardBias);
                break;
            case eItemActiveTypes.Spell:
            case eItemActiveTypes.Prayer:
                A.PrimaryDungeon = BiasedPick(Weapon2List, bias, HardBias);
                break;
        }
        switch (ItemActiveDatabase.GetActiveType(A.ActiveClass))
        {
            case eItemActiveTypes.Weapon:
                A.SecondaryDungeon = BiasedPick(Spell1List, bias, HardBias);
                break;
            case eItemActiveTypes.Spell:
                // Spell and prayer secondaries ignore the caller's bias and always pass Basic.
                A.SecondaryDungeon = BiasedPick(Spell2List, ItemFactory.ItemTier.Basic, HardBias);
                break;
            case eItemActiveTypes.Prayer:
                A.SecondaryDungeon = BiasedPick(Spell3List, ItemFactory.ItemTier.Basic, HardBias);
                break;
        }
    }
    public static void AssignPassiveItems(PassiveItem A, eElements ElementBias, ItemFactory.ItemTier bias, bool HardBias)
    {
        // The loop redraws until ElementCheck accepts the pick. Body and Head share BodyArmorsList
        // for the primary slot, while Trinket uses BodyTransitionArmorsList.
        do
        {
            switch (A.GetPassiveType())
            {
                case eItemPassiveTypes.Body:
                case eItemPassiveTypes.Head:
                    A.PrimaryDungeon = BiasedPick(BodyArmorsList, bias, HardBias);
                    break;
                case eItemPassiveTypes.Trinket:
                    A.PrimaryDungeon = BiasedPick(BodyTransitionArmorsList, bias, HardBias);
                    break;
            }
        } while (!ElementCheck(ElementBias, A.PrimaryDungeon.Element.Element));
        do
        {
            switch (A.GetPassiveType())
            {
                // Each passive type draws its secondary slot from its own list.
                case eItemPassiveTypes.Body:
                    A.SecondaryDungeon = BiasedPick(HeadArmorsList, bias, HardBias);
                    break;
                case eItemPassiveTypes.Head:
                    A.SecondaryDungeon = BiasedPick(HeadTransitionArmorsList, bias, HardBias);
                    break;
                case eItemPassiveTypes.Trinket:
                    A.SecondaryDungeon = BiasedPick(TrinketTransitionArmorsList, bias, HardBias);
                    break;
            }
        } while (!ElementCheck(ElementBias, A.SecondaryDungeon.Element.Element));
    }
    /// <summary>
    /// The check passes when either side is Neutral or both elements are equal. Two different
    /// non-neutral elements fail and force a redraw.
    /// </summary>
    private static bool ElementCheck(eElements AA, eElements BB)
    {
        return AA == eElements.Neutral || BB == eElements.Neutral || BB == AA;
    }
    #region ListCreation

    /// <summary>
    /// The stream holds two sections, each a count followed by that many records. Each record is
    /// two ints and a localized string.
    /// </summary>
    public static void LoadWeaponSpecs(EncryptedBinaryReader BR)
    {
        Weapon1List = new List<ItemRecord>();
        Weapon2List = new List<ItemRecord>();
        int count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            // C# evaluates arguments from left to right, so the order of these reads is the
            // record's byte layout. Reordering the arguments would misread the stream.
            ItemRecord WP = new ItemRecord(
                BR.ReadInt(),
                BR.ReadInt(),
                SaveManager.ReadLocalizedString(BR)
            );
            Weapon1List.Add(WP);
        }
        count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            ItemRecord WP = new ItemRecord(
                BR.ReadInt(),
                BR.ReadInt(),
                SaveManager.ReadLocalizedString(BR)
            );
            Weapon2List.Add(WP);
        }
    }
    public static void LoadWeaponItems(EncryptedBinaryReader BR)
    {
        // This loader reads a single section. Each record is an int, a localized string, four
        // ints, a status effect enum and an int.
        Spell1List = new List<Monster>();
        int count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            Monster APr = new Monster(
                BR.ReadInt(),
                SaveManager.ReadLocalizedString(BR),
                BR.ReadInt(),
                BR.ReadInt(),
                BR.ReadInt(),
                BR.ReadInt(),
                BR.ReadEnum<eStatusEffects>(),
                BR.ReadInt()
            );
            Spell1List.Add(APr);
        }
    }
    /// <summary>
    /// Only an int and a localized string are read for each record. The remaining Monster values
    /// are fixed at zero and None.
    /// </summary>
    public static void LoadSpellAndPrayerItems(EncryptedBinaryReader BR)
    {
        Spell2List = new List<Monster>();
        Spell3List = new List<Monster>();
        int count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            Monster APr = new Monster(
                BR.ReadInt(),
                SaveManager.ReadLocalizedString(BR),
                0,
                0,
                0,
                0,
                eStatusEffects.None,
                0
            );
            Spell2List.Add(APr);
        }
        count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            Monster APr = new Monster(
                BR.ReadInt(),
                SaveManager.ReadLocalizedString(BR),
                0,
                0,
                0,
                0,
                eStatusEffects.None,
                0
            );
            Spell3List.Add(APr);
        }
    }
    /// <summary>
    /// The five count-prefixed sections must appear in exactly this order in the stream, matching
    /// the lists below.
    /// </summary>
    public static void LoadPassiveItems(EncryptedBinaryReader BR)
    {
        BodyArmorsList = new List<Hero2>();
        BodyTransitionArmorsList = new List<Hero2>();

        HeadArmorsList = new List<Enemy>();
        HeadTransitionArmorsList = new List<Enemy>();
        TrinketTransitionArmorsList = new List<Enemy>();

        int count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            BodyArmorsList.Add(GenPArmor(BR));
        }
        count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            BodyTransitionArmorsList.Add(GenPArmor(BR));
        }
        count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            HeadArmorsList.Add(GenPAccessory(BR));
        }
        count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            HeadTransitionArmorsList.Add(GenPAccessory(BR));
        }
        count = BR.ReadInt();
        for (int k = 0; k < count; k++)
        {
            TrinketTransitionArmorsList.Add(GenPAccessory(BR));
        }
    }
    /// <summary>
    /// GenPArmor and GenPAccessory read the same layout: an int, a localized string, six ints, an
    /// element enum, an int, a status effect enum and an int.
    /// </summary>
    private static Hero2 GenPArmor(EncryptedBinaryReader BR)
    {
        Hero2 SA = new Hero2(
            BR.ReadInt(),
            SaveManager.ReadLocalizedString(BR),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadEnum<eElements>(),
            BR.ReadInt(),
            BR.ReadEnum<eStatusEffects>(),
            BR.ReadInt()
        );
        return SA;
    }
    private static Enemy GenPAccessory(EncryptedBinaryReader BR)
    {
        Enemy APa = new Enemy(
            BR.ReadInt(),
            SaveManager.ReadLocalizedString(BR),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadInt(),
            BR.ReadEnum<eElements>(),
            BR.ReadInt(),
            BR.ReadEnum<eStatusEffects>(),
            BR.ReadInt()
        );
        return APa;
    }
    #endregion
}
