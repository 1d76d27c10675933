/*
 * Holds global balance numbers: tuning values read from an encrypted binary stream, damage and
 * secondary multipliers derived from roster size, difficulty and campaign, an experience table,
 * and fixed constants. LoadBalanceData must run before RecalculateDamage, since until then every
 * tuning value is zero. RecalculateDamage sets scalingLevel, the public multipliers and ExpTable;
 * RollLootExp and the secondary scaling read what it left, while GetPotionScaled reruns it itself.
 * The remaining getters return loaded values unchanged.
 */
using System;
using UnityEngine;

public static class GameBalance
{
    public static float DamageOutput;          // 倍率   (1.0=normal, 1.2=20% より strong)
    public static float SecondaryOutput;       // 倍率   (1.0=normal, 1.2=20% より strong)
    public static float DamageOutputRaw;       // 倍率   (1.0=normal, 1.2=20% より strong)

    public static Int32[] ExpTable;	// The experience needed for each rank

    /// <summary>
    /// Set by RecalculateDamage and read later by RollLootExp; it is not part of the loaded data.
    /// </summary>
    static float scalingLevel = 0f;
    static float powerBase = 0f;
    static float powerPerLevel = 0f;
    static float powerPerHero = 0f;
    static float campaignBonus = 0f;
    static float secondaryBase = 0f;
    static float secondaryPerLevel = 0f;
    static Int32 lootExpBase = 0;
    static Int32 lootExpPerLevel = 0;
    static Int32 expFactor = 0;
    static Int32 levelBase = 0;
    static Int32 levelStep = 0;
    static float spreadStart = 0f;
    static float spreadEnd = 0f;
    static float powerStart = 0f;
    static float powerEnd = 0f;
    static float reachStart = 0f;
    static float reachEnd = 0f;
    static float hasteStart = 0f;
    static float hasteEnd = 0f;
    static float resistBase = 0f;

    public static readonly int StartingGold = 800;
    public static readonly int MaxLevel = 25;
    public static readonly float[] CritChances = new float[] { 0.4f, 0.8f };
    /// <summary>
    /// Indexed by a potion size cast to int in GetPotionScaled, so index 0 gives 200 and index 1
    /// gives 375.
    /// </summary>
    public static readonly int[] PotionScales = new int[] { 200, 375 };
    public static readonly int[] PotionLootMin = new int[] { 1, 0 };
    public static readonly int[] PotionLootMax = new int[] { 2, 1 };
    public static readonly int RoomLootGold = 200;
    public static readonly int BossLootGold = 20;
    public static readonly int EventLootGoldScale = 120;
    private static readonly int SecondaryScale = 330;
    public static readonly float CritMultiplier = 0.5f;
    public static readonly float SpreadChance = 0.1f;
    public static readonly float UniquePriceFactor = 3f;

    public static void LoadBalanceData(EncryptedBinaryReader reader)
    {
        // Twenty values are read in this fixed order, which must match the layout of the stream.
        powerBase = reader.ReadFloat();
        powerPerLevel = reader.ReadFloat();
        powerPerHero = reader.ReadFloat();
        campaignBonus = reader.ReadFloat();
        secondaryBase = reader.ReadFloat();
        secondaryPerLevel = reader.ReadFloat();
        lootExpBase = reader.ReadInt();
        lootExpPerLevel = reader.ReadInt();
        expFactor = reader.ReadInt();
        levelBase = reader.ReadInt();
        levelStep = reader.ReadInt();
        spreadStart = reader.ReadFloat();
        spreadEnd = reader.ReadFloat();
        powerStart = reader.ReadFloat();
        powerEnd = reader.ReadFloat();
        reachStart = reader.ReadFloat();
        reachEnd = reader.ReadFloat();
        hasteStart = reader.ReadFloat();
        hasteEnd = reader.ReadFloat();
        resistBase = reader.ReadFloat();
    }

    public static void RecalculateDamage()
    {
        int heroCount = GameSession.CountRosterHeroes();
        // Example: 3 heroes give 24, and with a valid party at difficulty 2 the level becomes 26;
        // difficulty 8 or above adds nothing.
        scalingLevel = heroCount * 8f;
        if (GameSession.HasValidParty() && (int)GameSession.CurrentSave.CurrentDifficulty < 8)
        {
            scalingLevel += (int)GameSession.CurrentSave.CurrentDifficulty;
        }

        // The percentage is built from base, per-hero and per-level terms, then the second and
        // third campaigns multiply it by 1 + bonus and 1 + 2 × bonus; any other campaign leaves it
        // as is.
        DamageOutput = powerBase + powerPerHero * heroCount + powerPerLevel * scalingLevel;
        if (GameSession.HasValidParty())
        {
            switch (GameSession.CurrentSave.CurrentCampaign)
            {
                case CampaignSave.eCampaigns.Campaign2:
                    DamageOutput *= 1f + campaignBonus;
                    break;
                case CampaignSave.eCampaigns.Campaign3:
                    DamageOutput *= 1f + campaignBonus * 2f;
                    break;
            }
        }

        SecondaryOutput = secondaryBase + secondaryPerLevel * scalingLevel;
        DamageOutputRaw = DamageOutput;

        // Dividing by 100 turns the percentages into multipliers, so a sum of 120 becomes 1.2.
        DamageOutput /= 100f;
        SecondaryOutput /= 100f;
        DamageOutputRaw /= 100f;

        BuildExpTable();
    }

    public static int RollLootExp()
    {
        // Example: scalingLevel 26, base 10 and per-level 2 give 10 + 54 = 64; a roll of 0.3 makes
        // the factor 1.1 and the result 70. Rolls from 0 to 0.4 give factors from 0.8 to 1.2.
        int exp = lootExpBase + Globals.RoundToInt((scalingLevel + 1f) * lootExpPerLevel);
        exp = Globals.RoundToInt((1f + RandomUtil.Range(0f, 0.4f) - 0.2f) * exp);
        return exp;
    }

    private static void BuildExpTable()
    {
        // Sized MaxLevel + 2 so levels 0 through MaxLevel + 1 can be indexed; levels 0, 1 and the
        // last slot stay 0, and each level from 2 up is expFactor × level², so expFactor 10 gives
        // 250 at level 5.
        ExpTable = new int[MaxLevel + 2];
        ExpTable[0] = 0;
        ExpTable[1] = 0;
        ExpTable[MaxLevel + 1] = 0;
        for (int level = 2; level <= MaxLevel; level++)
        {
            ExpTable[level] = expFactor * (level * level);
        }
    }

    public static int GetLevelExp(int level)
    {
        // Works apart from ExpTable: levelBase 100, step 20 and level 3 give (100 + 40) × 5 = 700.
        int exp = levelBase + (level - 1) * levelStep;
        exp *= 5;
        return exp;
    }

    public static int GetLevelBase()
    {
        return levelBase;
    }

    public static float Identity(float value)
    {
        return value;
    }

    public static float GetSecondaryOutput()
    {
        return Identity(SecondaryOutput);
    }

    public static int GetScaledSecondary(CharacterHero hero)
    {
        // Scales the current secondary multiplier by 330 and rounds, so a multiplier of 1.2 gives
        // 396.
        return Globals.RoundToInt(GetSecondaryOutput() * SecondaryScale);
    }

    public static int GetPotionScaled(ItemPotion.PotionSize size)
    {
        // Recalculates first so the potion follows the current roster and difficulty, which also
        // rebuilds ExpTable; a multiplier of 1.2 at index 1 then gives 450.
        RecalculateDamage();
        return Globals.RoundToInt(GetSecondaryOutput() * PotionScales[(int)size]);
    }

    public static int GetLevelBaseAlias()
    {
        return levelBase;
    }

    public static int GetLevelStep()
    {
        return levelStep;
    }

    /// <summary>
    /// These start and end getters return the loaded values with no scaling.
    /// </summary>
    public static float GetSpreadStart()
    {
        return spreadStart;
    }

    public static float GetSpreadEnd()
    {
        return spreadEnd;
    }

    public static float GetPowerStart()
    {
        return powerStart;
    }

    public static float GetPowerEnd()
    {
        return powerEnd;
    }

    public static float GetReachStart()
    {
        return reachStart;
    }

    public static float GetReachEnd()
    {
        return reachEnd;
    }

    public static float GetHasteStart()
    {
        return hasteStart;
    }

    public static float GetHasteEnd()
    {
        return hasteEnd;
    }

    public static float GetResistBase()
    {
        return resistBase;
    }
}
