/*
 * Holds achievement definitions read from a binary data stream and answers lookups by id or by
 * list position. Load must run first: it replaces the list and reads, for each record, an id, a
 * key, a type, type-dependent requirements, a hero class, and a localized name and description.
 * Each description's placeholders are expanded during loading through ResolveValue, which
 * substitutes requirement values.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public static class AchievementDatabase
{
    /// <summary>
    /// Load uses this value to choose how many requirement values to read, and of what kind; types
    /// without their own case, COUNT included, read one string.
    /// </summary>
    public enum eAchievementTypes
    {
        KillEnemy,
        NPCHappy,
        DungeonsCountSession,
        PotionsUsedCountSession,
        RevivesCountSession,
        DeathsCountSession,
        DrinkCountSession,
        OverlandEventOption,
        ConcealedEvaded,
        Party,
        DefeatCountPersistent,
        OverlandRiddles,
        HeroHPValue,
        Casino,
        DefeatAllEnemies,
        UseOnlyFist,
        Heroes,
        Barkeeper,
        HeroCountBoss,
        HeroesUnlocked,
        TreasureChest,
        COUNT

    }
    /// <summary>
    /// Filled only by Load, in stream order; the positions used by GetIdAt and GetTextAt are these
    /// record positions.
    /// </summary>
    static List<Achievement2> AchievementsDataList = null;

    /// <summary>
    /// Description tokens that start with this prefix are replaced with requirement values in
    /// ResolveValue.
    /// </summary>
    static readonly string HeroPlaceHolder = "V";

    /// <summary>
    /// Linear scan that returns the first record with a matching id, or null when none matches, so
    /// a duplicated id resolves to the earliest record loaded.
    /// </summary>
    public static Achievement2 FindById(int ID)
    {
        foreach (var item in AchievementsDataList)
        {
            if (item.Id == ID)
                return item;
        }

        return null;
    }

    /// <summary>
    /// Index is a list position from 0 to Count() - 1, not an id.
    /// </summary>
    public static int GetIdAt(int Index)
    {
        return AchievementsDataList[Index].Id;
    }

    public static string GetTextAt(int Index)
    {
        return AchievementsDataList[Index].FormatId();
    }

    //--------------------------------------------------------------------------
    public static int Count()
    {
        return AchievementsDataList.Count;
    }

    //--------------------------------------------------------------------------
    public static bool Exists(int ID)
    {
        return FindById(ID) != null;
    }

    //--------------------------------------------------------------------------
    public static void Load(EncryptedBinaryReader bf)
    {
        AchievementsDataList = new List<Achievement2>();

        int listSize = bf.ReadInt();

        for (int i = 0; i < listSize; i++)
        {
            Achievement2 newAchievementData = new Achievement2();

            newAchievementData.Id = bf.ReadInt();
            newAchievementData.Key = bf.ReadString();
            newAchievementData.AchievementType = bf.ReadEnum<eAchievementTypes>();

            // Each case reads exactly the values stored for that type, because reads are
            // sequential; one read too many or too few shifts every later field and record.
            switch (newAchievementData.AchievementType)
            {
                case eAchievementTypes.KillEnemy:
                {
                    newAchievementData.Requirements.Add(bf.ReadEnum<MonsterDatabase.MonsterId>());
                    break;
                }
                // NPCHappy stores an NPC kind followed by an integer, so Requirements[0] is the
                // kind and Requirements[1] is the integer.
                case eAchievementTypes.NPCHappy:
                {
                    newAchievementData.Requirements.Add(bf.ReadEnum<NpcRegistry.NpcKind>());
                    newAchievementData.Requirements.Add(bf.ReadInt());
                    break;
                }
                case eAchievementTypes.OverlandEventOption:
                {
                    newAchievementData.Requirements.Add(bf.ReadString());
                    newAchievementData.Requirements.Add(bf.ReadInt());
                    break;
                }
                case eAchievementTypes.DungeonsCountSession:
                case eAchievementTypes.PotionsUsedCountSession:
                case eAchievementTypes.RevivesCountSession:
                case eAchievementTypes.DefeatCountPersistent:
                case eAchievementTypes.HeroHPValue:
                case eAchievementTypes.HeroCountBoss:
                case eAchievementTypes.HeroesUnlocked:
                case eAchievementTypes.TreasureChest:
                {
                    newAchievementData.Requirements.Add(bf.ReadInt());
                    break;
                }
                case eAchievementTypes.DeathsCountSession:
                case eAchievementTypes.DrinkCountSession:
                {
                    newAchievementData.Requirements.Add(bf.ReadInt());
                    newAchievementData.Requirements.Add(bf.ReadInt());
                    break;
                }
                case eAchievementTypes.Party:
                {
                    newAchievementData.Requirements.Add(bf.ReadEnum<HeroDatabase.eRaces>());
                    break;
                }
                case eAchievementTypes.Heroes:
                {
                    for (int j = 0; j < 3; j++)
                    {
                        newAchievementData.Requirements.Add(bf.ReadEnum<HeroDatabase.eHeroesClasses>());
                    }
                    break;
                }
                default:
                {
                    newAchievementData.Requirements.Add(bf.ReadString());
                    break;
                }
            }

            // HeroClass, Name and Description follow the requirements for every type, so they are
            // read after the switch.
            newAchievementData.HeroClass = bf.ReadEnum<HeroDatabase.eHeroesClasses>();
            newAchievementData.Name = SaveManager.ReadLocalizedString(bf);
            newAchievementData.Description = SaveManager.ReadLocalizedString(bf);

            // ResolveValue receives this achievement as user data, which lets a token such as "V2"
            // read its requirements.
            GameDataLoader.ExpandPlaceholders(ref newAchievementData.Description, newAchievementData, new GameDataLoader.VariableResolver(ResolveValue));

            AchievementsDataList.Add(newAchievementData);
        }
    }

    //--------------------------------------------------------------------------
    public static void ResolveValue(string token, ref string outputString, object UserData)
    {
        // Rewrites outputString only for tokens that start with the prefix and only when user data
        // is non-null; any other token leaves it unchanged.
        if (token.StartsWith(HeroPlaceHolder))
        {
            Achievement2 data = (Achievement2)UserData;
            if (data == null)
                return;
            // A numeric suffix is a 1-based requirement index: for a DeathsCountSession record
            // whose requirements are 5 and 10, "V2" reads Requirements[1] and outputs "10".
            if (token.Length > 1)
            {
                int iToken = int.Parse(token.Substring(1));
                outputString = ((int)data.Requirements[iToken - 1]).ToString();
            }
            else
            {
                // A bare "V" takes its value from GeneralExtensions.GetFirst over the
                // requirements.
                outputString = ((int)Extensions.GeneralExtensions.GetFirst<object>(data.Requirements)).ToString();
            }
        }
    }
}
