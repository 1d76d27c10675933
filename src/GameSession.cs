/*
 * Static game-flow hub that holds the one CurrentSave and moves a campaign between the town,
 * overland, dungeon, treasure, inventory and graveyard scenes. Almost every method reads or writes
 * CurrentSave, so it must be set before they run, and ClearSave sets it back to null. The current
 * stage is derived in GetCurrentStage from Townsfolk, CurrentDifficulty and the companion layout,
 * with Difficulty.COUNT meaning no dungeon room. StartDungeon, GenerateTreasure,
 * AdvanceDungeonStep and CompleteDungeon move that state forward. The class also builds heroes
 * from records, spawns hero and enemy components from prefabs, and turns element matchups into
 * damage multipliers.
 */
using System.Collections.Generic;
using Extensions;
using UnityEngine;

public static class GameSession {
	#region Constants
	/// <summary>
	/// SpawnPartyHeroes spawns exactly this many heroes from CurrentSave.Heroes[0..2], so Heroes
	/// must hold at least three entries.
	/// </summary>
	public const int HeroSlotCount = 3;
	public const int TrinketSlotCount = 3;
	const int MAX_INVENTORY = 20;
	public const int TreasureRollCount = 2;
	/// <summary>
	/// GenerateTreasure rolls this many treasure types. EnterRoom applies the spawn chance once per
	/// room entry while treasures remain.
	/// </summary>
	const float TREASURE_ROOM_SPAWN_CHANCE = 0.25f;
	/// <summary>
	/// Minimum number of quest records in CurrentSave.Rooms before CanStartFinalBattle can return
	/// true.
	/// </summary>
	public const int RequiredRosterSize = 8;
	const float DEFAULT_RATIO = 0.5f;
	#endregion

	#region Constants - Campaigns
	public static string GameTitle = "Pixel Heroes - Byte & Magic";
	public static readonly int BuildNumber = 1362;
	#endregion

	#region Constants - Combat
	/// <summary>
	/// CreateHeroTemplate adds this many Skills and SkillGroups entries, and BuildHero reads back
	/// the same number, so the two must agree.
	/// </summary>
	static readonly int PHRASE_COUNT = 4;

	/// <summary>
	/// Entry i is the multiplier for the relation whose integer value is i, as indexed by
	/// GetRelationMultiplier.
	/// </summary>
	static readonly float[] STRONG_WEAK_MULTIPLIERS = { 1f, 1.5f, 0.5f, 0f };
	#endregion

	/// <summary>
	/// Three index pools kept across calls and created lazily in CreateHeroTemplate: 0 for
	/// NounData.Heroes, 1 for NounData.Villains, 2 for NounData.Templates.
	/// </summary>
	static List<int>[] allHeroesSkillCounts = new List<int>[3];

	public static CampaignSave CurrentSave = null;

	/// <summary>
	/// The caller's array is replaced with a new one of HeroSlotCount entries, and each hero's slot
	/// index becomes its order number.
	/// </summary>
	public static void SpawnPartyHeroes(ref CharacterHero[] r_heroes, bool a_isTraveling) {
		r_heroes = new CharacterHero[HeroSlotCount];
		for (var i = 0; i < HeroSlotCount; ++i) {
			r_heroes[i] = SpawnHero(CurrentSave.Heroes[i], i, a_isTraveling);
		}
	}

	public static CharacterHero SpawnHero(Hero a_hero, int a_heroOrderNumber, bool a_isTraveling) {
		var tHero = PrefabManager.SpawnAndAttach(
					PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_Hero)
					.GetComponent<CharacterHero>();

		Globals.IsNotNull(tHero);
		tHero.Initialize(a_hero, a_heroOrderNumber, a_isTraveling);

		return tHero;
	}

	/// <summary>
	/// Both SpawnEnemy overloads share Enemy_Create_Internal for the prefab spawn and differ only
	/// in how the enemy is initialised, from the database id or from a save reader.
	/// </summary>
	public static CharacterEnemy SpawnEnemy(MonsterDatabase.MonsterId r_name) {
		var tEnemy = Enemy_Create_Internal();
		tEnemy.InitFromData(r_name);
		return tEnemy;
	}

	public static CharacterEnemy SpawnEnemy(EncryptedBinaryReader r_reader) {
		var tEnemy = Enemy_Create_Internal();
		tEnemy.InitFromReader(r_reader);
		return tEnemy;
	}

	static CharacterEnemy Enemy_Create_Internal() {
		var tEnemy = PrefabManager.SpawnAndAttach(
					PrefabManager.pPrefabManagerGlobalInstance.v_Prefab_Enemy)
					.GetComponent<CharacterEnemy>();

		Globals.IsNotNull(tEnemy);
		return tEnemy;
	}

	public static void ClearSave() {
		CurrentSave = null;
	}

	/// <summary>
	/// Builds a fresh save for the chosen campaign: starting potions and trinkets, a town state
	/// reset, then one quest giver per NPC kind via CreateNpcs.
	/// </summary>
	public static void StartNewCampaign(CampaignSave.eCampaigns a_campaignEnum) {
		ClearSave();

		CurrentSave = new CampaignSave();
		CurrentSave.CurrentCampaign = a_campaignEnum;

		GameBalance.RecalculateDamage();

		// Always have Potions to start campaigns with
		CurrentSave.Items.Add(new Potion(ItemPotion.PotionSize.Small));
		CurrentSave.Items.Add(new Potion(ItemPotion.PotionSize.Big));

		// The trinkets are basic tier and neutral; the loop count is the literal 3, not
		// TrinketSlotCount.
		for (var i = 0; i < 3; ++i) { // Always have basic Trinkets to start campaigns with
			CurrentSave.Items.Add(ItemFactory.CreateRandomPassiveItem(
				eItemPassiveTypes.Trinket,
				ItemFactory.ItemTier.Basic,
				eElements.Neutral,
				1f,
				null));
		}

		// RefreshParty applies the same town reset.
		Town.ScrollPosition = -10000f;
		Town.PendingBuilding = Town.BuildingType.COUNT;

		GameBalance.RecalculateDamage();

		CreateNpcs();
	}

	/// <summary>
	/// Reassigns every skill of each ready hero, resets the town state, then saves stats, resets
	/// the current campaign's achievement progress and saves progress, in that order.
	/// </summary>
	public static void RefreshParty(List<CharacterHero> r_cachedPartyMembers) {
		foreach (CharacterHero tHero in r_cachedPartyMembers) {
			if (tHero.IsReady()) {
				foreach (ItemActiveSkill tSkill in tHero.skills) {
					tHero.AssignSkill(tSkill);
				}
			}
		}

		Town.ScrollPosition = -10000f;
		Town.PendingBuilding = Town.BuildingType.COUNT;

		SaveManager.SaveStats();
		AchievementManager.ResetCurrentCampaign();
		SaveManager.SaveProgress();
	}

	/// <summary>
	/// Restarts only when the achievement manager reports campaign progress. Otherwise it returns
	/// false and leaves the save untouched.
	/// </summary>
	public static bool TryRestartCampaign() {
		if (AchievementManager.HasCampaignProgress()) {
			// Read before ClearSave, because CurrentSave is null afterwards.
			CampaignSave.eCampaigns tCampaignEnum = CurrentSave.CurrentCampaign;
			ClearSave();
			StartNewCampaign(tCampaignEnum);
			AchievementManager.StepBackCampaign();
			SaveManager.SaveProgress();
			return true;
		}

		return false;
	}

	public static void StartDungeon(QuestGiver a_questGiver) {
		CurrentSave.ActiveQuestGiver = a_questGiver;
		// The chosen quest giver is stored as the active one before the dungeon layout is built, because the
		// QuestRecord below reads its NPC data and index.
		CurrentSave.ActiveQuestGiver.MarkCancelled();
		// The layout must be set first, because GetCurrentDungeon in the QuestRecord below returns
		// it.
		CurrentSave.SetCompanion(new DungeonLayout(a_questGiver.GetQuestDungeon()));
		CurrentSave.Rooms.Add(new QuestRecord(
					CurrentSave.ActiveQuestGiver.GetNpcData(),
					CurrentSave.ActiveQuestGiver.GetNpcIndex(),
					GetCurrentDungeon().Dungeon));
		// With the companion set and the difficulty at COUNT, GetCurrentStage reports Encounter
		// rather than Dungeon.
		CurrentSave.CurrentDifficulty = Difficulty.COUNT;
	}

	/// <summary>
	/// A null Townsfolk means GetCurrentStage no longer reports Battle.
	/// </summary>
	public static void ExitToOverland() {
		CurrentSave.Townsfolk = null;
		CurrentSave.BonusItems = null;
		CurrentSave.StoredItems = null;

		ScreenBase.Current.ChangeScene(eScenes.eSceneOverland, false, Fading.eFadingColors.Black, 0f);
	}

	public static void SaveOverlandPosition() {
		CurrentSave.Area = Overland.EventProgress.NoProgress;
	}

	/// <summary>
	/// Sets the difficulty to Room1, so GetCurrentStage reports Dungeon, and replaces the treasure
	/// list. When DEBUGMakeData is true, the scene change is skipped.
	/// </summary>
	public static void GenerateTreasure(bool DEBUGMakeData = false) {
		SaveOverlandPosition();

		CurrentSave.CurrentDifficulty = Difficulty.Room1;

		// Four equal weights, so each of the first four treasure types has a 25% chance per roll;
		// the chosen index is cast directly to the enum.
		int[] tTreasurePools = new int[] {
			25,25,25,25};

		CurrentSave.Treasures.Clear();
		for (int ctr = 0; ctr < TreasureRollCount; ++ctr) {
			CurrentSave.Treasures.Add((TreasureTable.eTreasureTypes)RandomUtil.RandomWeightedIndex(tTreasurePools));
		}

		GameBalance.RecalculateDamage();

		if (!DEBUGMakeData) {
			ScreenBase.Current.ChangeScene(eScenes.eSceneInventory, false, Fading.eFadingColors.Black, 0f);
		}
	}

	/// <summary>
	/// Outside the Dungeon stage only the save and the scene change happen. Inside it, Boss marks
	/// the quest pending and resets the difficulty to COUNT; any other difficulty moves to the next
	/// enum member, for example Room1 to the member after it.
	/// </summary>
	public static void AdvanceDungeonStep() {
		if (GetCurrentStage() == GameStage.Dungeon) {
			if (CurrentSave.CurrentDifficulty == Difficulty.Boss) {
				CurrentSave.ActiveQuestGiver.MarkPending();
				CurrentSave.CurrentDifficulty = Difficulty.COUNT;
			}
			else {
				CurrentSave.CurrentDifficulty++;
			}
		}

		SaveManager.SaveScores();
		ScreenBase.Current.ChangeScene(eScenes.eSceneInventory, false, Fading.eFadingColors.Black, 0f);
	}

	/// <summary>
	/// Adds the tier to the campaign's counter and to the class counter of every party hero. The
	/// high score is built from CurrentSave before ClearSave nulls it, then the graveyard scene is
	/// loaded.
	/// </summary>
	public static void FinishDungeon(CampaignSave.Tier a_tier) {
		AchievementManager.GetCampaign(CurrentSave.CurrentCampaign).Increment(a_tier);
		for (int i = 0; i < CurrentSave.Heroes.Count; ++i) {
			AchievementManager.GetHeroClass(CurrentSave.Heroes[i]._class).Increment(a_tier);
		}

		AchievementManager.ResetCurrentCampaign();
		SaveManager.SaveProgress();
		SaveManager.SaveHighScore(new GameState(a_tier, CurrentSave));
		SaveManager.DeleteStatsFiles();

		ClearSave();
		ScreenBase.Current.ChangeScene(eScenes.eSceneGraveyard, false, Fading.eFadingColors.Black, 0f);
	}

	public static void CompleteDungeon() {
		// The finished quest giver's NPC type is recorded before ActiveQuestGiver is cleared,
		// because it is read through ActiveQuestGiver.
		CurrentSave.Npcs.Add(CurrentSave.ActiveQuestGiver.NpcType);
		CurrentSave.ActiveQuestGiver.CompleteQuest();
		CurrentSave.ActiveQuestGiver = null;
		// Once the giver and layout are cleared and the difficulty is COUNT, GetCurrentStage
		// reports NoProgress unless Townsfolk is set.
		CurrentSave.SetCompanion(null);

		SaveManager.SaveProgress();
		SaveManager.SaveStats();
	}

	public static bool CanStartFinalBattle() {
		// The final battle needs a non-empty party and at least RequiredRosterSize (8) quest
		// records. An active quest giver blocks it unless its quest is in progress or unavailable.
		if (HasValidParty() && CurrentSave.Rooms.Count >= RequiredRosterSize) {
			if (CurrentSave.ActiveQuestGiver == null) {
				return true;
			}
			return CurrentSave.ActiveQuestGiver.GetNpcState() == NPC.QuestStatus.InProgress
				|| CurrentSave.ActiveQuestGiver.GetNpcState() == NPC.QuestStatus.Unavailable;
		}

		return false;
	}

	public static void ReturnToTown() {
		SaveOverlandPosition();
		ScreenBase.Current.ChangeScene(eScenes.eSceneTown, false, Fading.eFadingColors.Black, 0f);
	}

	/// <summary>
	/// Returns 0 when no save exists. Example: 8 room records with an active giver whose quest is
	/// neither InProgress nor Unavailable counts as 7.
	/// </summary>
	public static int CountRosterHeroes() {
		if (CurrentSave == null) {
			return 0;
		}

		var tCount = CurrentSave.Rooms.Count;
		// The room count includes the active quest giver's record, which is left out unless that
		// quest is in progress or unavailable. This matches the test in CanStartFinalBattle.
		if (CurrentSave.ActiveQuestGiver != null) {
			if (CurrentSave.ActiveQuestGiver.GetNpcState() != NPC.QuestStatus.InProgress
				&& CurrentSave.ActiveQuestGiver.GetNpcState() != NPC.QuestStatus.Unavailable) {
				--tCount;
			}
		}
		return tCount;
	}

	/// <summary>
	/// Returns true whenever stats files exist, even if LoadAll fails; only a successful load
	/// writes a high score and deletes the files. The tier defaults to High and becomes Medium when
	/// CanStartFinalBattle holds.
	/// </summary>
	public static bool ProcessDungeonTurn() {
		if (SaveManager.HasStatsFiles()) {
			if (SaveManager.LoadAll()) {
				SaveManager.OpenCollectionReader();
				SaveManager.CloseReader();

				CampaignSave.Tier tTier = CampaignSave.Tier.High;
				if (CanStartFinalBattle()) {
					tTier = CampaignSave.Tier.Medium;
				}

				SaveManager.SaveHighScore(new GameState(tTier, CurrentSave));
				SaveManager.DeleteStatsFiles();
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// False for a missing save, null heroes or an empty hero list.
	/// </summary>
	public static bool HasValidParty() {
		return CurrentSave != null &&
			CurrentSave.Heroes != null &&
				!GeneralExtensions.IsEmpty<Hero>(CurrentSave.Heroes);
	}

	/// <summary>
	/// Strength indexes noun form group 4 for a Shapeshifter and the class's Notes otherwise.
	/// Agility, Intellect and each of the PHRASE_COUNT skills are indices taken from the matching
	/// pool, and every skill gets an empty group list.
	/// </summary>
	public static HeroRecord CreateHeroTemplate(HeroDatabase.eHeroesClasses a_heroClassEnum) {
		for (int i = 0; i < allHeroesSkillCounts.Length; ++i) {
			if (allHeroesSkillCounts[i] == null) {
				allHeroesSkillCounts[i] = new List<int>();
			}
		}

		var tRecord = new HeroRecord(a_heroClassEnum);
		if (a_heroClassEnum == HeroDatabase.eHeroesClasses.Shapeshifter) {
			tRecord.Strength = GeneralExtensions.RandomIndex<NounForms>(NounData.NounFormsByGroup[4]);
		}
		else {
			tRecord.Strength = GeneralExtensions.RandomIndex<string>(HeroDatabase.GetHero(a_heroClassEnum).Notes);
		}

		GeneralExtensions.FillShuffled(allHeroesSkillCounts[0], NounData.Heroes.Count);
		tRecord.Agility = GeneralExtensions.PopLast<int>(allHeroesSkillCounts[0]);

		GeneralExtensions.FillShuffled(allHeroesSkillCounts[1], NounData.Villains.Count);
		tRecord.Intellect = GeneralExtensions.PopLast<int>(allHeroesSkillCounts[1]);

		for (var i = 0; i < PHRASE_COUNT; ++i) {
			GeneralExtensions.FillShuffled(allHeroesSkillCounts[2], NounData.Templates.Count);
			tRecord.Skills.Add(GeneralExtensions.PopLast<int>(allHeroesSkillCounts[2]));
			tRecord.SkillGroups.Add(new List<int>());
		}

		return tRecord;
	}

	/// <summary>
	/// Turns a record's indices back into data. Each base stat is the class attribute times the
	/// level base alias; for example, attribute 3 with alias 10 gives 30.
	/// </summary>
	public static Hero BuildHero(HeroRecord a_record) {
		var tHero = new Hero(a_record.ClassKind, a_record.Strength);
		HeroData tData = tHero.GetData();

		tHero._attributeEntries = new HeroAttributeEntry[2];
		tHero._attributeEntries[0] = NounData.Heroes[a_record.Agility];
		tHero._attributeEntries[1] = NounData.Villains[a_record.Intellect];

		tHero._templates = new string[PHRASE_COUNT];
		for (var i = 0; i < PHRASE_COUNT; ++i) {
			PhraseTemplate tTemplate = NounData.Templates[a_record.Skills[i]];
			tTemplate.indexLog = a_record.SkillGroups[i];
			tHero._templates[i] = GermanGrammar.ApplyGenderForms(tTemplate.ExpandTemplate(), tHero.GetData().Gender);
			// The template's indexLog is written back into the record, so the record keeps
			// whatever the expansion left in it.
			a_record.SkillGroups[i] = tTemplate.indexLog;
		}

		tHero.level = 1;
		tHero.currentHP = -1;
		tHero.currentExp = 0;

		int tBaseAlias = GameBalance.GetLevelBaseAlias();
		tHero._LIF = tHero.GetAttribute(eHeroAttributes.LIF) * tBaseAlias;
		tHero._STR = tHero.GetAttribute(eHeroAttributes.STR) * tBaseAlias;
		tHero._DEX = tHero.GetAttribute(eHeroAttributes.DEX) * tBaseAlias;
		tHero._INT = tHero.GetAttribute(eHeroAttributes.INT) * tBaseAlias;
		tHero._FAI = tHero.GetAttribute(eHeroAttributes.FAI) * tBaseAlias;

		// A class value at or above COUNT means the hero starts with no item in that slot; the
		// same test guards each of the five slots.
		if (tData.ActiveItem < ItemActiveDatabase.eItemActiveClasses.COUNT) {
			tHero._activeItems[0] = ItemFactory.CreateStartingActiveItem(tData.ActiveItem);
		}
		if (tData.SecondActiveItem < ItemActiveDatabase.eItemActiveClasses.COUNT) {
			tHero._activeItems[1] = ItemFactory.CreateStartingActiveItem(tData.SecondActiveItem);
		}
		if (tData.BodyItem < ItemPassiveCatalog.eItemPassiveClasses.COUNT) {
			tHero._passiveItems[0] = ItemFactory.CreateStartingPassiveItem(tData.BodyItem);
		}
		if (tData.HeadItem < ItemPassiveCatalog.eItemPassiveClasses.COUNT) {
			tHero._passiveItems[1] = ItemFactory.CreateStartingPassiveItem(tData.HeadItem);
		}
		if (tData.TrinketItem < ItemPassiveCatalog.eItemPassiveClasses.COUNT) {
			tHero._passiveItems[2] = ItemFactory.CreateStartingPassiveItem(tData.TrinketItem);
		}

		return tHero;
	}

	/// <summary>
	/// The same non-neutral element absorbs. Phoenix beats Griffon, Griffon beats Wyrm, Wyrm beats
	/// Leviathan and Leviathan beats Phoenix, and each reversed pair is Weak. Any other pair,
	/// including Neutral against anything or Phoenix against Wyrm, is Neutral.
	/// </summary>
	public static eElementRelations GetElementRelation(eElements a_attacker, eElements a_defender) {
		if (a_attacker == a_defender && a_attacker != eElements.Neutral) {
			return eElementRelations.Absorb;
		}
		if (a_attacker == eElements.Phoenix && a_defender == eElements.Griffon) {
			return eElementRelations.Strong;
		}
		if (a_attacker == eElements.Phoenix && a_defender == eElements.Leviathan) {
			return eElementRelations.Weak;
		}
		if (a_attacker == eElements.Griffon && a_defender == eElements.Wyrm) {
			return eElementRelations.Strong;
		}
		if (a_attacker == eElements.Griffon && a_defender == eElements.Phoenix) {
			return eElementRelations.Weak;
		}
		if (a_attacker == eElements.Wyrm && a_defender == eElements.Leviathan) {
			return eElementRelations.Strong;
		}
		if (a_attacker == eElements.Wyrm && a_defender == eElements.Griffon) {
			return eElementRelations.Weak;
		}
		if (a_attacker == eElements.Leviathan && a_defender == eElements.Phoenix) {
			return eElementRelations.Strong;
		}
		if (a_attacker == eElements.Leviathan && a_defender == eElements.Wyrm) {
			return eElementRelations.Weak;
		}
		return eElementRelations.Neutral;
	}

	public static float GetRelationMultiplier(eElementRelations a_relation) {
		return STRONG_WEAK_MULTIPLIERS[(int)a_relation];
	}

	/// <summary>
	/// Example: Wyrm attacking Leviathan gives Strong, so the result is the table entry at Strong's
	/// integer value.
	/// </summary>
	public static float GetRelationMultiplier(eElements a_attacker, eElements a_defender) {
		return GetRelationMultiplier(GetElementRelation(a_attacker, a_defender));
	}

	/// <summary>
	/// True for every category except Boss, Elite and Ambush.
	/// </summary>
	public static bool IsRegularEncounter(DamageCategory a_category) {
		return !(a_category == DamageCategory.Boss
			|| a_category == DamageCategory.Elite
			|| a_category == DamageCategory.Ambush);
	}

	public static float GetDefaultRatio() {
		return DEFAULT_RATIO;
	}

	public static bool IsAtFinalStage() {
		return CurrentSave.CurrentDifficulty == Difficulty.Boss;
	}

	public static int GetMaxBackpackSize() {
		return MAX_INVENTORY;
	}

	/// <summary>
	/// Uses &lt;=, so it still returns true with exactly 20 items.
	/// </summary>
	public static bool HasBackpackSpace() {
		return CurrentSave.Items.Count <= GetMaxBackpackSize();
	}

	/// <summary>
	/// Treasure rooms can only be rolled before Room8 and while treasures remain. Scores are saved
	/// before either scene change.
	/// </summary>
	public static void EnterRoom(ScreenBase r_screen) {
		bool tTreasureRoom = false;
		if (CurrentSave.CurrentDifficulty < Difficulty.Room8
			&& !GeneralExtensions.IsEmpty<TreasureTable.eTreasureTypes>(CurrentSave.Treasures)) {
			tTreasureRoom = RandomUtil.RollChance(TREASURE_ROOM_SPAWN_CHANCE);
		}

		SaveManager.SaveScores();

		if (tTreasureRoom) {
			r_screen.ChangeScene(eScenes.eSceneRoomTreasure, false, Fading.eFadingColors.Black, 0f);
		}
		else {
			r_screen.ChangeScene(eScenes.eSceneBattle, false, Fading.eFadingColors.Black, 0f);
		}
	}

	/// <summary>
	/// Order matters: a pending townsfolk list reports Battle even inside a dungeon, and any
	/// CurrentDifficulty other than COUNT reports Dungeon before the companion layout is checked.
	/// COUNT stands for "not in a dungeon room".
	/// </summary>
	public static GameStage GetCurrentStage() {
		if (CurrentSave.Townsfolk != null) {
			return GameStage.Battle;
		}
		if (CurrentSave.CurrentDifficulty != Difficulty.COUNT) {
			return GameStage.Dungeon;
		}
		if (CurrentSave.GetCompanion() != null) {
			return GameStage.Encounter;
		}
		return GameStage.NoProgress;
	}

	/// <summary>
	/// Outside an Encounter, the room comes from the companion layout at the current difficulty, so
	/// a layout must be set.
	/// </summary>
	public static EnemyGroup GetCurrentSceneInfo() {
		if (GetCurrentStage() == GameStage.Encounter) {
			return Overland.PendingBattle;
		}
		return CurrentSave.GetCompanion().GetRoom(CurrentSave.CurrentDifficulty);
	}

	/// <summary>
	/// Outside the Dungeon stage this falls back to the Overland dungeon entry.
	/// </summary>
	public static DungeonInfo GetCurrentDungeonInfo() {
		if (GetCurrentStage() == GameStage.Dungeon) {
			return CurrentSave.GetCompanion().GetDungeonData();
		}
		return DungeonRegistry.GetDungeon(DungeonRegistry.eDungeons.Overland);
	}

	public static DungeonLayout GetCurrentDungeon() {
		return CurrentSave.GetCompanion();
	}

	/// <summary>
	/// Adds one QuestGiver for each NpcKind value below COUNT, in enum order.
	/// </summary>
	static void CreateNpcs() {
		for (int i = 0; i < (int)NpcRegistry.NpcKind.COUNT; ++i) {
			CurrentSave.QuestGivers.Add(new QuestGiver((NpcRegistry.NpcKind)i));
		}
	}

	/// <summary>
	/// Returns the first giver in list order whose NPC data belongs to the current campaign, or
	/// null if none does.
	/// </summary>
	public static QuestGiver FindCurrentNpc() {
		for (int i = 0; i < CurrentSave.QuestGivers.Count; ++i) {
			if (CurrentSave.QuestGivers[i].GetNpcData().IsInCampaign(CurrentSave.CurrentCampaign)) {
				return CurrentSave.QuestGivers[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Matches on the NPC data's Place string and returns the first match or null.
	/// </summary>
	public static QuestGiver FindNpcByName(string a_name) {
		for (int i = 0; i < CurrentSave.QuestGivers.Count; ++i) {
			if (CurrentSave.QuestGivers[i].GetNpcData().Place == a_name) {
				return CurrentSave.QuestGivers[i];
			}
		}
		return null;
	}

	public static QuestGiver FindNpcById(NpcRegistry.NpcKind a_kind) {
		for (int i = 0; i < CurrentSave.QuestGivers.Count; ++i) {
			if (CurrentSave.QuestGivers[i].NpcType == a_kind) {
				return CurrentSave.QuestGivers[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Refuses entry when any hero holds bows in both active slots, then when the backpack check
	/// fails. r_message is set only when entry is refused.
	/// </summary>
	public static bool CanEnterWithParty(ref string r_message) {
		foreach (Hero tHero in CurrentSave.Heroes) {
			if (tHero._activeItems[0] != null && tHero._activeItems[1] != null
				&& tHero._activeItems[0].ActiveClass == ItemActiveDatabase.eItemActiveClasses.Weapon_Bow
				&& tHero._activeItems[1].ActiveClass == ItemActiveDatabase.eItemActiveClasses.Weapon_Bow) {
				r_message = StringTable.Get(TextKey.Message_EnterImpossible_Bows);
				return false;
			}
		}

		if (!HasBackpackSpace()) {
			r_message = StringTable.Get(TextKey.Message_EnterImpossible_Backpack);
			return false;
		}

		return true;
	}

	public static void Noop() {
	}
}
