/*
 * Keeps the state of one campaign run: the heroes, inventory, gold, quest givers, rooms and play
 * statistics. It writes that state to encrypted files and reads it back in three sections: a
 * summary, the state and the logs. Each Write method has a Read counterpart that takes the same
 * fields in the same order, so a change to one must be mirrored in the other. Only the summary
 * reader builds hero objects. The state and log readers fill in those existing heroes, so the
 * summary has to be read first. The battle and room recorders update hero counters and frequency
 * tables, then pass control to achievement processing or to saving.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System;
using System.Linq;

public class CampaignSave
{
    public List<Hero> Heroes;
    public List<Item2> Items;
    /// <summary>
    /// Changed only through AddGold and SpendGold, which both keep it at zero or above; read
    /// through GetGold.
    /// </summary>
    private int gold;
    /// <summary>
    /// Null means there is no companion. It is saved behind a presence flag and reached through
    /// GetCompanion and SetCompanion.
    /// </summary>
    private DungeonLayout companion;
    /// <summary>
    /// The constructor sets this to Difficulty.COUNT; it keeps that value until it is assigned or
    /// read from a save.
    /// </summary>
    public Difficulty CurrentDifficulty;
    public List<TreasureTable.eTreasureTypes> Treasures;
    public List<QuestGiver> QuestGivers;
    public List<QuestGiver> Townsfolk;
    public QuestGiver ActiveQuestGiver;
    /// <summary>
    /// BonusItems and StoredItems start as null and are saved behind a presence flag, so a null
    /// list and an empty list are written differently.
    /// </summary>
    public List<Item2> BonusItems;
    public List<Item2> StoredItems;
    public List<EventCatalog.eEvents> Events;
    public Overland.EventProgress Area;
    public List<NpcRegistry.NpcKind> Npcs;
    /// <summary>
    /// Counts only gold added through AddGold without notCounted; SpendGold never lowers it.
    /// </summary>
    private int goldGained;
    public int ItemsBought;
    public int ItemsLooted;
    public int UniquesLooted;
    /// <summary>
    /// Holds one entry per battle. RecordBattleResults adds to the last entry, and the entry count
    /// serves as the knockout battle number.
    /// </summary>
    public List<int> BattleTurns;
    public FrequencyTable ItemClassesUsed;
    public FrequencyTable SkillClassesUsed;
    public FrequencyTable StatusesInflicted;
    public FrequencyTable StatusesSuffered;
    public int Revives;
    public int PotionsUsed;
    public int TreasuresSucceeded;
    public int TreasuresFailed;
    public int TreasuresDestroyed;
    public int TreasuresIgnored;
    public List<int> Drinks;
    /// <summary>
    /// Starts at COUNT, the value just past the three campaigns in eCampaigns, until a campaign is
    /// assigned or read.
    /// </summary>
    public eCampaigns CurrentCampaign = eCampaigns.COUNT;
    public List<QuestRecord> Rooms = new List<QuestRecord>();

    public CampaignSave()
    {
        Heroes = new List<Hero>();
        Items = new List<Item2>();
        // A new campaign begins with the balance value GameBalance.StartingGold rather than zero.
        gold = GameBalance.StartingGold;
        companion = null;
        CurrentDifficulty = Difficulty.COUNT;
        Treasures = new List<TreasureTable.eTreasureTypes>();
        Townsfolk = null;
        QuestGivers = new List<QuestGiver>();
        ActiveQuestGiver = null;
        BonusItems = null;
        StoredItems = null;
        Events = new List<EventCatalog.eEvents>();
        Area = Overland.EventProgress.NoProgress;
        Npcs = new List<NpcRegistry.NpcKind>();
        goldGained = 0;
        ItemsBought = 0;
        ItemsLooted = 0;
        UniquesLooted = 0;
        BattleTurns = new List<int>();
        ItemClassesUsed = new FrequencyTable();
        SkillClassesUsed = new FrequencyTable();
        StatusesInflicted = new FrequencyTable();
        StatusesSuffered = new FrequencyTable();
        Revives = 0;
        PotionsUsed = 0;
        TreasuresSucceeded = 0;
        TreasuresFailed = 0;
        TreasuresDestroyed = 0;
        TreasuresIgnored = 0;
        Drinks = new List<int> { 0, 0, 0, 0 };
    }

    /// <summary>
    /// RecordRoomOutcome gives this status to heroes who are not alive after a room.
    /// </summary>
    public static readonly eStatusEffects DefaultStatus = eStatusEffects.Barreled;

    /// <summary>
    /// Writes the campaign, then each hero's end-of-year data with no hero count, then the event
    /// count and the events. ReadCampaignSummary builds exactly three heroes, so the file only
    /// reads back correctly when Heroes held three at write time.
    /// </summary>
    public void WriteCampaignSummary(EncryptedFileWriter writer)
    {
        writer.Write(CurrentCampaign);

        for (int i = 0; i < Heroes.Count; i++)
        {
            Heroes[i].WriteToEndOfYearData(writer);
        }

        writer.Write(Events.Count);
        for (int i = 0; i < Events.Count; i++)
        {
            writer.Write(Events[i]);
        }
    }
    /// <summary>
    /// Replaces Heroes and Events with new lists, so anything held before the call is dropped.
    /// </summary>
    public void ReadCampaignSummary(EncryptedBinaryReader reader)
    {
        CurrentCampaign = reader.ReadEnum<eCampaigns>();

        Heroes = new List<Hero>();
        for (int i = 0; i < 3; i++)
        {
            Heroes.Add(new Hero(reader));
        }

        Events = new List<EventCatalog.eEvents>();
        // The count is read once, in the loop initializer, before any event is read.
        for (int count = reader.ReadInt(), i = 0; i < count; i++)
        {
            Events.Add(reader.ReadEnum<EventCatalog.eEvents>());
        }
    }
    /// <summary>
    /// Field order here is the file format that ReadState follows step by step. Hero part 1 data
    /// again carries no hero count and relies on the reader already holding the same heroes.
    /// </summary>
    public void WriteState(EncryptedFileWriter writer)
    {
        writer.Write(gold);

        for (int i = 0; i < Heroes.Count; i++)
        {
            Heroes[i].WriteToSavedDataPart1(writer);
        }

        writer.Write(Items.Count);
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].Serialize(writer);
        }

        // Writes a flag that ReadState reads back with ReadBool; the body runs only when the flag
        // says a value is present.
        if (writer.WriteIsNotNull(GetCompanion()))
        {
            GetCompanion().Serialize(writer);
        }

        writer.Write(CurrentDifficulty);

        writer.Write(Treasures.Count);
        for (int i = 0; i < Treasures.Count; i++)
        {
            writer.Write(Treasures[i]);
        }

        writer.Write(QuestGivers.Count);
        for (int i = 0; i < QuestGivers.Count; i++)
        {
            QuestGivers[i].Serialize(writer);
        }

        // Only each townsman's NpcType goes to the file, not its full state; ReadState
        // rebuilds the entries through GameSession.FindNpcById.
        if (writer.WriteIsNotNull(Townsfolk))
        {
            writer.Write(Townsfolk.Count);
            for (int i = 0; i < Townsfolk.Count; i++)
            {
                writer.Write(Townsfolk[i].NpcType);
            }
        }

        // Like the townsfolk, the active quest giver is saved by NpcType only and looked up again on load.
        if (writer.WriteIsNotNull(ActiveQuestGiver))
        {
            writer.Write(ActiveQuestGiver.NpcType);
        }

        writer.Write(Rooms.Count);
        for (int i = 0; i < Rooms.Count; i++)
        {
            Rooms[i].Serialize(writer);
        }

        if (writer.WriteIsNotNull(BonusItems))
        {
            writer.Write(BonusItems.Count);
            for (int i = 0; i < BonusItems.Count; i++)
            {
                BonusItems[i].Serialize(writer);
            }
        }

        if (writer.WriteIsNotNull(StoredItems))
        {
            writer.Write(StoredItems.Count);
            for (int i = 0; i < StoredItems.Count; i++)
            {
                StoredItems[i].Serialize(writer);
            }
        }

        // These counters and Drinks must stay in the same order as the ReadInt calls at the end of
        // ReadState.
        writer.Write(Area);
        writer.Write(goldGained);
        writer.Write(ItemsBought);
        writer.Write(ItemsLooted);
        writer.Write(UniquesLooted);
        writer.Write(Revives);
        writer.Write(PotionsUsed);
        writer.Write(TreasuresSucceeded);
        writer.Write(TreasuresFailed);
        writer.Write(TreasuresDestroyed);
        writer.Write(TreasuresIgnored);
        writer.WriteList(Drinks);
    }
    /// <summary>
    /// Call this after ReadCampaignSummary so Heroes holds the heroes whose state follows. Items,
    /// Treasures, QuestGivers and Rooms are appended to and not cleared, so a second call on the same
    /// object duplicates their entries.
    /// </summary>
    public void ReadState(EncryptedBinaryReader reader)
    {
        // Files with format version 12 or later store gold as an obscured int, and older files
        // store a plain int, so both layouts still load.
        if (reader.formatVersion >= 12)
        {
            gold = reader.ReadObscuredInt();
        }
        else
        {
            gold = reader.ReadInt();
        }

        for (int i = 0; i < Heroes.Count; i++)
        {
            Heroes[i].LoadFromSavedDataPart1(reader);
        }

        for (int count = reader.ReadInt(), i = 0; i < count; i++)
        {
            Items.Add(Item2.Load(reader));
        }

        if (reader.ReadBool())
        {
            // Goes through SetCompanion; when the flag is false the companion is left as it was.
            SetCompanion(new DungeonLayout(reader));
        }

        CurrentDifficulty = reader.ReadEnum<Difficulty>();

        for (int count = reader.ReadInt(), i = 0; i < count; i++)
        {
            Treasures.Add(reader.ReadEnum<TreasureTable.eTreasureTypes>());
        }

        for (int count = reader.ReadInt(), i = 0; i < count; i++)
        {
            QuestGivers.Add(new QuestGiver(reader));
        }

        // A false flag leaves Townsfolk unchanged, null on a new object, which keeps the
        // difference between "no list" and "empty list" that the writer recorded.
        if (reader.ReadBool())
        {
            Townsfolk = new List<QuestGiver>();
            for (int count = reader.ReadInt(), i = 0; i < count; i++)
            {
                // Each entry is whatever FindNpcById returns for the saved NpcType, not an object
                // rebuilt from the file.
                Townsfolk.Add(GameSession.FindNpcById(reader.ReadEnum<NpcRegistry.NpcKind>()));
            }
        }

        if (reader.ReadBool())
        {
            ActiveQuestGiver = GameSession.FindNpcById(reader.ReadEnum<NpcRegistry.NpcKind>());
        }

        for (int count = reader.ReadInt(), i = 0; i < count; i++)
        {
            Rooms.Add(new QuestRecord(reader));
        }

        // A new BonusItems list is made only when the flag is set; otherwise the field keeps its
        // current value. StoredItems below works the same way.
        if (reader.ReadBool())
        {
            int num2 = reader.ReadInt();
            BonusItems = new List<Item2>();
            for (int j = 0; j < num2; j++)
            {
                BonusItems.Add(Item2.Load(reader));
            }
        }

        if (reader.ReadBool())
        {
            int num3 = reader.ReadInt();
            StoredItems = new List<Item2>();
            for (int k = 0; k < num3; k++)
            {
                StoredItems.Add(Item2.Load(reader));
            }
        }

        Area = reader.ReadEnum<Overland.EventProgress>();
        // The ref overload writes each value straight into its field, in the same order WriteState
        // used.
        reader.ReadInt(ref goldGained);
        reader.ReadInt(ref ItemsBought);
        reader.ReadInt(ref ItemsLooted);
        reader.ReadInt(ref UniquesLooted);
        reader.ReadInt(ref Revives);
        reader.ReadInt(ref PotionsUsed);
        reader.ReadInt(ref TreasuresSucceeded);
        reader.ReadInt(ref TreasuresFailed);
        reader.ReadInt(ref TreasuresDestroyed);
        reader.ReadInt(ref TreasuresIgnored);
        // Replaces Drinks outright, so its length follows the saved list rather than the four
        // zeros the constructor sets.
        Drinks = reader.ReadIntList();
    }
    /// <summary>
    /// Mirrors ReadLogs. Hero logs come first, with no hero count, then the battle turn counts and
    /// the four frequency tables in a fixed order.
    /// </summary>
    public void WriteLogs(EncryptedFileWriter writer)
    {
        for (int i = 0; i < Heroes.Count; i++)
        {
            Heroes[i].WriteToSavedDataPart2(writer);
        }

        writer.WriteList(BattleTurns);
        ItemClassesUsed.Serialize(writer);
        SkillClassesUsed.Serialize(writer);
        StatusesInflicted.Serialize(writer);
        StatusesSuffered.Serialize(writer);
    }
    public void ReadLogs(EncryptedBinaryReader reader)
    {
        for (int i = 0; i < Heroes.Count; i++)
        {
            Heroes[i].LoadFromSavedDataPart2(reader);
        }

        // Unlike the hero loop above, these lines replace BattleTurns and the four tables with new
        // objects built from the file.
        BattleTurns = reader.ReadIntList();
        ItemClassesUsed = new FrequencyTable(reader);
        SkillClassesUsed = new FrequencyTable(reader);
        StatusesInflicted = new FrequencyTable(reader);
        StatusesSuffered = new FrequencyTable(reader);
    }
    public DungeonLayout GetCompanion()
    {
        return companion;
    }
    public void SetCompanion(DungeonLayout value)
    {
        companion = value;
    }
    public int GetGold()
    {
        return gold;
    }
    public int GetGoldGained()
    {
        return goldGained;
    }
    /// <summary>
    /// Returns the quantity of the first potion item of the given size, or 0 when Items has none of
    /// that size.
    /// </summary>
    public int GetPotionCount(ItemPotion.PotionSize size)
    {
        foreach (Item2 item in Items)
        {
            if (item.itemType == eItemTypes.Potion && item.potion.Size == size)
            {
                return item.potion.Quantity;
            }
        }
        return 0;
    }
    /// <summary>
    /// Sums the knockouts across the heroes.
    /// </summary>
    public int GetTotalKnockouts()
    {
        int total = 0;
        foreach (Hero hero in Heroes)
        {
            total += hero._knockouts;
        }
        return total;
    }
    /// <summary>
    /// Sums every entry of Drinks; for example, {1, 0, 2, 0} gives 3.
    /// </summary>
    public int GetTotalDrinks()
    {
        int total = 0;
        foreach (int drinks in Drinks)
        {
            total += drinks;
        }
        return total;
    }
    /// <summary>
    /// Negative amounts are clamped to zero, and only heroes with currentHP above 0 add the amount
    /// to _healingReceived.
    /// </summary>
    public void AddHeroHealing(int amount)
    {
        Globals.ClampNonNegative(ref amount);
        for (int i = 0; i < Heroes.Count; i++)
        {
            if (Heroes[i].currentHP > 0)
            {
                Heroes[i]._healingReceived += amount;
            }
        }
    }
    /// <summary>
    /// Every hero with Health above 0 gains the experience; negative amounts are clamped to zero.
    /// </summary>
    public void GiveExp(int amount)
    {
        Globals.ClampNonNegative(ref amount);
        for (int i = 0; i < Heroes.Count; i++)
        {
            if (Heroes[i].currentHP > 0)
            {
                Heroes[i].currentExp += amount;
            }
        }
    }
    /// <summary>
    /// For example, AddGold(50) raises both gold and goldGained by 50, AddGold(50, true) raises
    /// only gold, and AddGold(-10) adds nothing.
    /// </summary>
    public void AddGold(int amount, bool notCounted = false)
    {
        amount = Globals.ClampNonNegative(amount);
        gold += amount;
        if (!notCounted)
        {
            goldGained += amount;
        }
    }
    /// <summary>
    /// The amount is clamped first and the result again. For example, with 30 gold, SpendGold(50)
    /// leaves -20, which is clamped to 0.
    /// </summary>
    public void SpendGold(int amount)
    {
        amount = Globals.ClampNonNegative(amount);
        gold -= amount;
        Globals.ClampNonNegative(ref gold);
    }
    /// <summary>
    /// Adds only to the first existing potion stack of that size. When there is no such stack or
    /// count is 0 or less, nothing changes.
    /// </summary>
    public void AddPotions(ItemPotion.PotionSize size, int count)
    {
        if (count <= 0)
        {
            return;
        }
        foreach (Item2 item in Items)
        {
            if (item.itemType == eItemTypes.Potion && item.potion.Size == size)
            {
                item.potion.Quantity += count;
                return;
            }
        }
    }
    /// <summary>
    /// Goes through every effect batch and takes the actor from the batch context's GetLastTarget.
    /// It tallies item and skill classes, statuses, damage, healing, kills and knockouts, and adds
    /// one to the current battle's turn count when any batch had a context. Achievement processing
    /// runs at the end with the defeated enemies and value.
    /// </summary>
    public void RecordBattleResults(List<EffectBatch> batches, int value)
    {
        bool anyAction = false;
        List<CharacterEnemy> defeatedEnemies = new List<CharacterEnemy>();
        bool failedByTarget = false;
        foreach (EffectBatch batch in batches)
        {
            Hero actingHero = null;
            Character actor = null;
            if (batch.Context != null)
            {
                actor = batch.Context.GetLastTarget();
                anyAction = true;
            }
            if (actor != null && actor.IsPlayer())
            {
                // The cast holds because IsPlayer was just checked. A usable source item counts as
                // a skill use for the hero, and any other item counts toward ItemClassesUsed.
                actingHero = ((CharacterHero)batch.Context.GetLastTarget()).GetHeroData();
                if (batch.Context.GetSourceItem().IsUsable())
                {
                    SkillClassesUsed.Add((int)batch.Context.GetSourceItem().GetItemActiveClass());
                    actingHero._skillsUsed++;
                }
                else
                {
                    ItemClassesUsed.Add((int)batch.Context.GetSourceItem().GetItemActiveClass());
                }
            }
            foreach (EffectResult result in batch.Results)
            {
                // When the target is a hero, statuses from a player actor go to StatusesInflicted
                // and statuses from an enemy actor go to StatusesSuffered.
                if (result.Target.IsPlayer())
                {
                    Hero targetHero = ((CharacterHero)result.Target).GetHeroData();
                    foreach (eStatusEffects status in result.GrantedStatuses)
                    {
                        if (actor != null && actor.IsPlayer())
                        {
                            StatusesInflicted.Add((int)status);
                        }
                        else if (actor != null && actor.IsEnemy())
                        {
                            StatusesSuffered.Add((int)status);
                        }
                    }
                    // Only positive values count as damage taken by the target hero.
                    if (result.Value > 0)
                    {
                        targetHero._damageTaken += result.Value;
                    }
                    // The knockout is counted when the result killed the hero or the hero is already
                    // at 0 health. The knockout battle is the number of battles so far.
                    if (result.IsKilled || targetHero.currentHP <= 0)
                    {
                        targetHero._knockouts++;
                        targetHero._knockoutBattle = BattleTurns.Count;
                        targetHero._knockoutDungeon = GameSession.GetCurrentDungeonInfo().Dungeon;
                        if (actor != null && actor.IsEnemy())
                        {
                            targetHero._knockedOutBy = ((CharacterEnemy)actor).Kind;
                        }
                        else
                        {
                            targetHero._knockedOutBy = MonsterDatabase.MonsterId.None;
                        }
                        // The knockout records result.Status as the status the hero fell with.
                        targetHero._statusEffect = result.Status;
                    }
                    if (result.Outcome == EffectResult.eOutcomeModes.FailByTarget)
                    {
                        failedByTarget = true;
                    }
                }
                else
                {
                    // For a target that is not a player, granted statuses are counted only when a
                    // player acted; statuses that enemies put on enemies are not recorded.
                    if (actor != null && actor.IsPlayer())
                    {
                        foreach (eStatusEffects status in result.GrantedStatuses)
                        {
                            StatusesInflicted.Add((int)status);
                        }
                    }
                    if (result.IsKilled)
                    {
                        // Killed non-player targets are cast to CharacterEnemy, collected for the
                        // achievement check and credited as a kill to the acting hero.
                        defeatedEnemies.Add((CharacterEnemy)result.Target);
                        if (actingHero != null)
                        {
                            actingHero._kills++;
                        }
                    }
                }
                // This runs for both hero and enemy targets. A value of 0 or more adds to
                // _damageDealt, and a negative value adds its size to _healingDone; for example,
                // -12 adds 12 healing.
                if (actingHero != null)
                {
                    if (result.Value >= 0)
                    {
                        actingHero._damageDealt += result.Value;
                    }
                    else
                    {
                        actingHero._healingDone += -result.Value;
                    }
                }
            }
        }
        // Needs at least one entry in BattleTurns; with an empty list, last is -1 and the index
        // throws.
        if (anyAction)
        {
            int last = BattleTurns.Count - 1;
            BattleTurns[last]++;
        }
        // Catches heroes at 0 health that no result above marked. They get one knockout with no
        // monster and status None.
        foreach (Hero hero in Heroes)
        {
            if (hero.currentHP <= 0 && hero._knockouts <= 0)
            {
                hero._knockouts = 1;
                hero._knockoutBattle = BattleTurns.Count;
                hero._knockoutDungeon = GameSession.GetCurrentDungeonInfo().Dungeon;
                hero._knockedOutBy = MonsterDatabase.MonsterId.None;
                hero._statusEffect = eStatusEffects.None;
            }
        }
        // Steps run in this order: the popup queue is made ready, defeated enemies are processed,
        // all events are processed only when a target caused a failure, the value is checked, and
        // popups are shown last.
        AchievementManager.EnsurePopupQueue();
        AchievementManager.ProcessEnemies(defeatedEnemies);
        if (failedByTarget)
        {
            AchievementManager.ProcessAllEvents();
        }
        AchievementManager.ProcessValueEquals(value);
        AchievementManager.CheckPopups();
    }
    /// <summary>
    /// For SelectHero, a locked chest counts as a success and any other as a failure. DestroyAll
    /// and LeaveRoom have their own counters, and any other outcome changes no counter.
    /// </summary>
    public void RecordRoomOutcome(RoomTreasure.ChestOutcome outcome, bool locked, List<CharacterHero> heroes)
    {
        switch (outcome)
        {
            case RoomTreasure.ChestOutcome.SelectHero:
                if (locked)
                {
                    TreasuresSucceeded++;
                }
                else
                {
                    TreasuresFailed++;
                }
                break;
            case RoomTreasure.ChestOutcome.DestroyAll:
                TreasuresDestroyed++;
                break;
            case RoomTreasure.ChestOutcome.LeaveRoom:
                TreasuresIgnored++;
                break;
        }
        // Any hero not alive after the room is marked as knocked out in battle 0 with
        // DefaultStatus, and Knockouts is set to 1 rather than increased.
        foreach (CharacterHero character in heroes)
        {
            if (!character.IsAlive())
            {
                Hero hero = character.GetHeroData();
                hero._knockouts = 1;
                hero._knockoutBattle = 0;
                hero._knockoutDungeon = GameSession.GetCurrentDungeonInfo().Dungeon;
                hero._knockedOutBy = MonsterDatabase.MonsterId.None;
                hero._statusEffect = DefaultStatus;
            }
        }
        // Progress is saved on every call, after the counters and knockouts are updated.
        SaveManager.SaveProgress();
    }
    public enum Tier : int
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }
    /// <summary>
    /// COUNT comes after the last campaign and is the starting value of CurrentCampaign.
    /// </summary>
    public enum eCampaigns : int
    {
        Campaign1 = 0,
        Campaign2 = 1,
        Campaign3 = 2,
        COUNT = 3,
    }
}
