/*
 * Captures end-of-run campaign statistics in one object and moves them to and from an encrypted
 * save stream. The two-argument constructor copies per-hero figures, the room sequence and run
 * totals from a CampaignSave, and reduces the recorded battle turns and usage tallies to summary
 * values. WriteTo emits the fields in one fixed order with no field tags, and Load reads them back
 * in that same order, so a change to either method must be mirrored in the other. Load also
 * accepts older streams, switching layout on the reader's format version.
 */
using Extensions;
public class GameState {
    public CampaignSave.Tier Difficulty;
    public System.Collections.Generic.List<int> GameVersion;
    public CampaignSave.eCampaigns Campaign;
    public System.Collections.Generic.List<DeadHeroData> DeadHeroes;
    public System.Collections.Generic.List<DungeonRegistry.eDungeons> Dungeons;
    public System.Collections.Generic.List<NpcRegistry.NpcKind> Npcs;
    public int Gold;
    public int ItemsBought;
    public int ItemsLooted;
    public int UniquesLooted;
    public int BattleCount;
    public int TurnsTotal;
    public int TurnsMinimum;
    public int TurnsMaximum;
    public int TurnsAverage;
    public ItemActiveDatabase.eItemActiveClasses FavoriteItem;
    public int FavoriteItemCount;
    public ItemActiveDatabase.eItemActiveClasses FavoriteSkill;
    public int FavoriteSkillCount;
    public eStatusEffects StatusInflicted;
    public int StatusInflictedCount;
    public eStatusEffects StatusSuffered;
    public int StatusSufferedCount;
    public int Revives;
    public int PotionsUsed;
    public int Drinks;
    public int TreasuresSucceeded;
    public int TreasuresFailed;
    public int TreasuresDestroyed;
    public int TreasuresIgnored;
    /// <summary>
    /// Leaves every field at its default, with the lists null, so that Load can fill the object.
    /// WriteTo needs DeadHeroes, Dungeons and Npcs to be set, because it iterates over them.
    /// </summary>
    public GameState() {
    }
    /// <summary>
    /// Snapshots the campaign at the end of a run.
    /// </summary>
    public GameState(CampaignSave.Tier tier, CampaignSave campaign) {
        Difficulty = tier;
        GameVersion = Globals.GetTodayParts();
        Campaign = campaign.CurrentCampaign;
        DeadHeroes = new System.Collections.Generic.List<DeadHeroData>();
        // Builds one record per entry in campaign.Heroes, in list order, whether or not that hero
        // was knocked out. Load later reads back exactly three of these records.
        for (int i = 0; i < campaign.Heroes.Count; i++) {
            Hero hero = campaign.Heroes[i];
            DeadHeroData data;
            data = new DeadHeroData();
            data.Class = hero._class;
            data.Level = hero.level;
            data.Name = hero.GetNickname();
            data.Experience = hero.currentExp;
            data.Deaths = hero._knockouts;
            data.KnockoutBattle = hero._knockoutBattle;
            data.Dungeon = hero._knockoutDungeon;
            data.Cause = hero._knockedOutBy;
            data.Status = hero._statusEffect;
            data.Damage = hero._damageDealt;
            data.DamageTaken = hero._damageTaken;
            data.Healing = hero._healingDone;
            data.Kills = hero._kills;
            data.SkillsUsed = hero._skillsUsed;
            DeadHeroes.Add(data);
        }
        Dungeons = new System.Collections.Generic.List<DungeonRegistry.eDungeons>();
        Npcs = new System.Collections.Generic.List<NpcRegistry.NpcKind>();
        // Dungeons and Npcs are filled in step, so index i in both lists refers to the same room.
        // Each list ends with one entry per room.
        for (int i = 0; i < campaign.Rooms.Count; i++) {
            Dungeons.Add(campaign.Rooms[i].Dungeon);
            Npcs.Add(campaign.Rooms[i].NpcType);
        }
        Gold = campaign.GetGoldGained();
        ItemsBought = campaign.ItemsBought;
        ItemsLooted = campaign.ItemsLooted;
        UniquesLooted = campaign.UniquesLooted;
        // BattleCount is the number of entries in BattleTurns, and the four turn figures below are
        // all reduced from that same list.
        BattleCount = campaign.BattleTurns.Count;
        TurnsTotal = GeneralExtensions.Sum(campaign.BattleTurns);
        TurnsMinimum = GeneralExtensions.Min(campaign.BattleTurns);
        TurnsMaximum = GeneralExtensions.Max(campaign.BattleTurns);
        TurnsAverage = GeneralExtensions.Average(campaign.BattleTurns);
        // mostCommon is reset before each FindMostCommon so that one lookup cannot leave its value
        // in the next. The second ref argument receives into the paired count field.
        int mostCommon = 0;
        campaign.ItemClassesUsed.FindMostFrequent(ref mostCommon, ref FavoriteItemCount);
        // The winning key comes back as an int and is cast to the item class enum. The skill
        // lookup below is cast to the same enum type.
        FavoriteItem = (ItemActiveDatabase.eItemActiveClasses)mostCommon;
        mostCommon = 0;
        campaign.SkillClassesUsed.FindMostFrequent(ref mostCommon, ref FavoriteSkillCount);
        FavoriteSkill = (ItemActiveDatabase.eItemActiveClasses)mostCommon;
        mostCommon = 0;
        campaign.StatusesInflicted.FindMostFrequent(ref mostCommon, ref StatusInflictedCount);
        StatusInflicted = (eStatusEffects)mostCommon;
        mostCommon = 0;
        campaign.StatusesSuffered.FindMostFrequent(ref mostCommon, ref StatusSufferedCount);
        StatusSuffered = (eStatusEffects)mostCommon;
        Revives = campaign.Revives;
        PotionsUsed = campaign.PotionsUsed;
        Drinks = campaign.GetTotalDrinks();
        TreasuresSucceeded = campaign.TreasuresSucceeded;
        TreasuresFailed = campaign.TreasuresFailed;
        TreasuresDestroyed = campaign.TreasuresDestroyed;
        TreasuresIgnored = campaign.TreasuresIgnored;
    }
    /// <summary>
    /// Writes in the exact order Load reads: header, hero records, counted room lists, then scalar
    /// totals. Enum values are cast to System.Enum so that the writer's enum overload handles them.
    /// The hero records carry no count prefix.
    /// </summary>
    public void WriteTo(EncryptedFileWriter writer) {
        writer.Write((System.Enum)Difficulty);
        writer.WriteList(GameVersion);
        writer.Write((System.Enum)Campaign);
        foreach (DeadHeroData data in DeadHeroes) {
            writer.Write((System.Enum)data.Class);
            writer.Write(data.Level);
            writer.Write2(data.Name);
            writer.Write(data.Experience);
            writer.Write(data.Deaths);
            writer.Write(data.KnockoutBattle);
            writer.Write((System.Enum)data.Dungeon);
            writer.Write((System.Enum)data.Cause);
            writer.Write((System.Enum)data.Status);
            writer.Write(data.Damage);
            writer.Write(data.DamageTaken);
            writer.Write(data.Healing);
            writer.Write(data.Kills);
            writer.Write(data.SkillsUsed);
        }
        // Each room list is preceded by its length so that Load knows how many values to read.
        // With four rooms this writes 4 and four dungeons, then 4 and four NPC kinds.
        writer.Write(Dungeons.Count);
        for (int i = 0; i < Dungeons.Count; i++) {
            writer.Write((System.Enum)Dungeons[i]);
        }
        writer.Write(Npcs.Count);
        for (int i = 0; i < Npcs.Count; i++) {
            writer.Write((System.Enum)Npcs[i]);
        }
        writer.Write(Gold);
        writer.Write(ItemsBought);
        writer.Write(ItemsLooted);
        writer.Write(UniquesLooted);
        writer.Write(BattleCount);
        writer.Write(TurnsTotal);
        writer.Write(TurnsMinimum);
        writer.Write(TurnsMaximum);
        writer.Write(TurnsAverage);
        writer.Write((System.Enum)FavoriteItem);
        writer.Write(FavoriteItemCount);
        writer.Write((System.Enum)FavoriteSkill);
        writer.Write(FavoriteSkillCount);
        writer.Write((System.Enum)StatusInflicted);
        writer.Write(StatusInflictedCount);
        writer.Write((System.Enum)StatusSuffered);
        writer.Write(StatusSufferedCount);
        writer.Write(Revives);
        writer.Write(PotionsUsed);
        writer.Write(Drinks);
        writer.Write(TreasuresSucceeded);
        writer.Write(TreasuresFailed);
        writer.Write(TreasuresDestroyed);
        writer.Write(TreasuresIgnored);
    }
    /// <summary>
    /// Replaces every field and list from the stream, reading in WriteTo's order. Any reordering
    /// here shifts every later value.
    /// </summary>
    public void Load(EncryptedBinaryReader reader) {
        Difficulty = reader.ReadEnum<CampaignSave.Tier>();
        // From format version 20 on, the version is stored as an int list. Earlier streams store
        // it as a dotted string.
        if (reader.formatVersion >= 20) {
            GameVersion = reader.ReadIntList();
        } else {
            // The string is trimmed and split on dots, and only the first three parts are kept, so
            // "1.4.2" yields [1, 4, 2]. Fewer than three parts throws IndexOutOfRangeException,
            // and a non-numeric part makes int.Parse throw FormatException.
            string version = reader.ReadString().Trim();
            GameVersion = new System.Collections.Generic.List<int>();
            GameVersion.Add(int.Parse(version.Split(new char[]{'.'})[0]));
            GameVersion.Add(int.Parse(version.Split(new char[]{'.'})[1]));
            GameVersion.Add(int.Parse(version.Split(new char[]{'.'})[2]));
        }
        Campaign = reader.ReadEnum<CampaignSave.eCampaigns>();
        DeadHeroes = new System.Collections.Generic.List<DeadHeroData>();
        // Reads exactly three hero records, since the stream holds no count for them. This loop
        // count must match the number of heroes that were written.
        for (int i = 0; i < 3; i++) {
            DeadHeroData data;
            data = new DeadHeroData();
            reader.ReadEnum<HeroDatabase.eHeroesClasses>(ref data.Class);
            reader.ReadInt(ref data.Level);
            // Names exist only from format version 21. Older records get an empty name, and the
            // next value read is Experience.
            if (reader.formatVersion >= 21) {
                data.Name = reader.ReadString();
            } else {
                data.Name = string.Empty;
            }
            data.Experience = reader.ReadInt();
            reader.ReadInt(ref data.Deaths);
            reader.ReadInt(ref data.KnockoutBattle);
            reader.ReadEnum<DungeonRegistry.eDungeons>(ref data.Dungeon);
            reader.ReadEnum<MonsterDatabase.MonsterId>(ref data.Cause);
            reader.ReadEnum<eStatusEffects>(ref data.Status);
            reader.ReadInt(ref data.Damage);
            reader.ReadInt(ref data.DamageTaken);
            reader.ReadInt(ref data.Healing);
            reader.ReadInt(ref data.Kills);
            reader.ReadInt(ref data.SkillsUsed);
            DeadHeroes.Add(data);
        }
        // The room lists are read using the counts that WriteTo wrote, so their lengths follow the
        // stream rather than a fixed number.
        int dungeonCount = reader.ReadInt();
        Dungeons = new System.Collections.Generic.List<DungeonRegistry.eDungeons>();
        for (int i = 0; i < dungeonCount; i++) {
            Dungeons.Add(reader.ReadEnum<DungeonRegistry.eDungeons>());
        }
        int npcCount = reader.ReadInt();
        Npcs = new System.Collections.Generic.List<NpcRegistry.NpcKind>();
        for (int i = 0; i < npcCount; i++) {
            Npcs.Add(reader.ReadEnum<NpcRegistry.NpcKind>());
        }
        // The scalar totals and favourite entries follow in WriteTo's order. Each enum is read
        // back as the type it was cast from in the snapshot constructor.
        reader.ReadInt(ref Gold);
        reader.ReadInt(ref ItemsBought);
        reader.ReadInt(ref ItemsLooted);
        reader.ReadInt(ref UniquesLooted);
        reader.ReadInt(ref BattleCount);
        reader.ReadInt(ref TurnsTotal);
        reader.ReadInt(ref TurnsMinimum);
        reader.ReadInt(ref TurnsMaximum);
        reader.ReadInt(ref TurnsAverage);
        reader.ReadEnum<ItemActiveDatabase.eItemActiveClasses>(ref FavoriteItem);
        reader.ReadInt(ref FavoriteItemCount);
        reader.ReadEnum<ItemActiveDatabase.eItemActiveClasses>(ref FavoriteSkill);
        reader.ReadInt(ref FavoriteSkillCount);
        reader.ReadEnum<eStatusEffects>(ref StatusInflicted);
        reader.ReadInt(ref StatusInflictedCount);
        reader.ReadEnum<eStatusEffects>(ref StatusSuffered);
        reader.ReadInt(ref StatusSufferedCount);
        reader.ReadInt(ref Revives);
        reader.ReadInt(ref PotionsUsed);
        reader.ReadInt(ref Drinks);
        reader.ReadInt(ref TreasuresSucceeded);
        reader.ReadInt(ref TreasuresFailed);
        reader.ReadInt(ref TreasuresDestroyed);
        reader.ReadInt(ref TreasuresIgnored);
    }
}
