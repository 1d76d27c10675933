/// <summary>
/// Keeps the player's persistent progress in static state: per-campaign and per-hero-class
/// counters, NPC ranks, the achievement objects, stored hero records, active events and a few
/// counters. Load or LoadAchievements first clears everything and reads the lists back in the fixed
/// order that SaveState writes them. RefreshAchievements then reshapes the lists against the high
/// scores, the NPC registry and the achievement database. Game code reports events through the
/// Process methods, which run a predicate over every achievement, unlock the ones that match, queue
/// newly unlocked ones and show their popups one at a time. The current campaign index comes from
/// which campaigns are completed, and it is derived again whenever it is negative.
/// </summary>
public static class AchievementManager
{
	/// <summary>
	/// Holds achievements unlocked for the first time, in the order they were unlocked, and
	/// ShowNextPopup takes from the front. Clear leaves this list alone, so queued popups survive a
	/// reload, and it stays null until EnsurePopupQueue runs.
	/// </summary>
	private static System.Collections.Generic.List<Achievement> popupQueue;
	/// <summary>
	/// Holds one counter per campaign, indexed by the campaign enum value. GetCampaign and
	/// IsCampaignCompleted read from it.
	/// </summary>
	private static System.Collections.Generic.List<DualCounter> campaigns;
	private static System.Collections.Generic.List<NpcRank> npcRanks;
	/// <summary>
	/// Indexed by the hero class enum value, so GetHeroClass and HasHeroClassProgress need the list
	/// to be sized first, which RefreshAchievements does.
	/// </summary>
	private static System.Collections.Generic.List<DualCounter> heroClasses;
	private static System.Collections.Generic.List<Achievement> achievements;
	private static System.Collections.Generic.List<HeroRecord> overlandEvents;
	/// <summary>
	/// Written by every SaveState call, but Load reads it only from saves whose format version is
	/// at least 25.
	/// </summary>
	public static System.Collections.Generic.List<EventCatalog.eEvents> ActiveEvents;
	/// <summary>
	/// Load restores this and BonusCounter only from format 31 or later, and older saves leave both
	/// at 0.
	/// </summary>
	public static int BarkeeperLineIndex;
	public static int BonusCounter;
	/// <summary>
	/// A value of -1 marks the index as not yet derived. RefreshAchievements calls
	/// ResetCurrentCampaign while it is negative, and Clear sets it back to -1.
	/// </summary>
	private static int currentCampaignIndex = -1;
	/// <summary>
	/// Replaces every list except popupQueue with a new empty one, so an enumerator taken earlier
	/// still walks the old contents.
	/// </summary>
	public static void Clear ()
	{
		AchievementManager.campaigns = new System.Collections.Generic.List<DualCounter>();
		AchievementManager.npcRanks = new System.Collections.Generic.List<NpcRank>();
		AchievementManager.heroClasses = new System.Collections.Generic.List<DualCounter>();
		AchievementManager.achievements = new System.Collections.Generic.List<Achievement>();
		AchievementManager.overlandEvents = new System.Collections.Generic.List<HeroRecord>();
		AchievementManager.ActiveEvents = new System.Collections.Generic.List<EventCatalog.eEvents>();
		AchievementManager.currentCampaignIndex = -1;
		AchievementManager.BarkeeperLineIndex = 0;
		AchievementManager.BonusCounter = 0;
	}
	/// <summary>
	/// This rebuilds the derived lists into a fixed shape. There are always 3 campaign counters,
	/// rebuilt from the high scores, and always 30 hero-class counters. NPC ranks cover exactly the
	/// available kinds in 0..18, and there is one achievement per database id of a handled type, sorted by id. Call
	/// it after Load, because Load restores lists with whatever counts the save held.
	/// </summary>
	public static void RefreshAchievements ()
	{
		// The campaign list must exist with three slots before the copy loop below, because that
		// loop writes by index.
		AchievementManager.EnsureListSize(ref AchievementManager.campaigns, 3);
		// The counters are built from zero each call, so any campaign counts restored from the
		// save are discarded.
		System.Collections.Generic.List<DualCounter> list = new System.Collections.Generic.List<DualCounter>();
		AchievementManager.EnsureListSize(ref list, 3);
		System.Collections.Generic.List<GameState> gameStates = null;
		SaveManager.LoadHighScores(ref gameStates);
		foreach (GameState current in gameStates)
		{
			// Each stored game calls Increment with its difficulty on the counter of its campaign.
			// For example, two high scores with Campaign 1 both increment list[1]. A Campaign
			// value outside 0..2 would index past the three slots.
			list[(int)current.Campaign].Increment(current.Difficulty);
		}
		for (int i = 0; i < 3; i++)
		{
			AchievementManager.campaigns[i] = list[i];
		}
		AchievementManager.EnsureListSize(ref AchievementManager.campaigns, 3);
		AchievementManager.EnsureListSize(ref AchievementManager.heroClasses, 30);
		// This pass drops ranks whose kind lies outside 0..18 or is no longer available. The j--
		// makes the loop check again the element that RemoveAt shifted into slot j. Duplicate
		// kinds are not merged here.
		for (int j = 0; j < AchievementManager.npcRanks.Count; j++)
		{
			NpcRegistry.NpcKind eID = AchievementManager.npcRanks[j].GetNPCID();
			bool flag = false;
			for (int k = 0; k < 19; k++)
			{
				if (eID == (NpcRegistry.NpcKind)k)
				{
					flag = true;
					break;
				}
			}
			if (!flag || !AchievementManager.IsNpcAvailable(eID))
			{
				AchievementManager.npcRanks.RemoveAt(j);
				j--;
			}
		}
		// Adds a fresh rank for each available kind in 0..18 that has none yet. New ranks go after
		// the kept ones, in ascending kind order.
		for (int l = 0; l < 19; l++)
		{
			NpcRegistry.NpcKind npcKind = (NpcRegistry.NpcKind)l;
			if (AchievementManager.IsNpcAvailable(npcKind))
			{
				bool flag2 = false;
				for (int m = 0; m < AchievementManager.npcRanks.Count; m++)
				{
					if (npcKind == AchievementManager.npcRanks[m].GetNPCID())
					{
						flag2 = true;
						break;
					}
				}
				if (!flag2)
				{
					AchievementManager.npcRanks.Add(new NpcRank(npcKind));
				}
			}
		}
		// Drops null entries and any achievement whose id is no longer in the database. Load adds
		// a null entry for each stored id whose type CreateAchievement does not handle.
		for (int n = 0; n < AchievementManager.achievements.Count; n++)
		{
			if (AchievementManager.achievements[n] == null || !AchievementDatabase.Exists(AchievementManager.achievements[n].GetLevel()))
			{
				AchievementManager.achievements.RemoveAt(n);
				n--;
			}
		}
		// Creates a blank achievement, without a reader, for every database id still missing. Ids
		// of unhandled types yield null and are skipped, so they never enter the list.
		for (int num = 0; num < AchievementDatabase.Count(); num++)
		{
			int num2 = AchievementDatabase.GetIdAt(num);
			bool flag3 = false;
			foreach (Achievement current2 in AchievementManager.achievements)
			{
				if (num2 == current2.GetLevel())
				{
					flag3 = true;
					break;
				}
			}
			if (!flag3)
			{
				Achievement created = AchievementManager.CreateAchievement(num2, null, false);
				if (created != null)
				{
					AchievementManager.achievements.Add(created);
				}
			}
		}
		// Sorting by id ascending makes GetAchievement(index) follow database id order, whatever
		// the load or insertion order was.
		AchievementManager.achievements.Sort(new System.Comparison<Achievement>(AchievementManager.CompareAchievements));
		// The index is negative after Clear or after loading a save that stored -1, so it is
		// derived here.
		if (AchievementManager.currentCampaignIndex < 0)
		{
			AchievementManager.ResetCurrentCampaign();
		}
	}
	/// <summary>
	/// Writes each list as a count followed by its items, then the three ints. Load reads in
	/// exactly this order, so any change here must be mirrored there along with its format version
	/// checks.
	/// </summary>
	public static void SaveState (EncryptedFileWriter writer)
	{
		writer.Write(AchievementManager.campaigns.Count);
		foreach (DualCounter current in AchievementManager.campaigns)
		{
			current.Serialize(writer);
		}
		writer.Write(AchievementManager.npcRanks.Count);
		foreach (NpcRank current2 in AchievementManager.npcRanks)
		{
			current2.Serialize(writer);
		}
		writer.Write(AchievementManager.heroClasses.Count);
		foreach (DualCounter current3 in AchievementManager.heroClasses)
		{
			current3.Serialize(writer);
		}
		writer.Write(AchievementManager.achievements.Count);
		foreach (Achievement current4 in AchievementManager.achievements)
		{
			current4.Save(writer);
		}
		writer.Write(AchievementManager.overlandEvents.Count);
		foreach (HeroRecord current5 in AchievementManager.overlandEvents)
		{
			current5.Serialize(writer);
		}
		writer.Write(AchievementManager.ActiveEvents.Count);
		foreach (EventCatalog.eEvents current6 in AchievementManager.ActiveEvents)
		{
			writer.Write(current6);
		}
		writer.Write(AchievementManager.currentCampaignIndex);
		writer.Write(AchievementManager.BarkeeperLineIndex);
		writer.Write(AchievementManager.BonusCounter);
	}
	/// <summary>
	/// Clears first, then reads the blocks in SaveState's order. Achievement types that
	/// CreateAchievement does not handle come back as null entries, which RefreshAchievements
	/// removes later.
	/// </summary>
	public static void Load (EncryptedBinaryReader reader)
	{
		AchievementManager.Clear();
		int num = reader.ReadInt();
		for (int i = 0; i < num; i++)
		{
			AchievementManager.campaigns.Add(new DualCounter(reader));
		}
		num = reader.ReadInt();
		for (int j = 0; j < num; j++)
		{
			AchievementManager.npcRanks.Add(new NpcRank(reader));
		}
		num = reader.ReadInt();
		for (int k = 0; k < num; k++)
		{
			AchievementManager.heroClasses.Add(new DualCounter(reader));
		}
		num = reader.ReadInt();
		for (int l = 0; l < num; l++)
		{
			// The -1 is only a starting value: with a reader present, CreateAchievement reads the
			// real id from the stream in the current, non-legacy layout.
			AchievementManager.achievements.Add(AchievementManager.CreateAchievement(-1, reader, false));
		}
		num = reader.ReadInt();
		for (int m = 0; m < num; m++)
		{
			AchievementManager.overlandEvents.Add(new HeroRecord(reader));
		}
		// Saves older than format 25 have no active-event block, so ActiveEvents stays empty after
		// Clear.
		if (reader.formatVersion >= 25)
		{
			num = reader.ReadInt();
			for (int n = 0; n < num; n++)
			{
				AchievementManager.ActiveEvents.Add(reader.ReadEnum<EventCatalog.eEvents>());
			}
		}
		// The ref overload reads the value straight into the field.
		reader.ReadInt(ref AchievementManager.currentCampaignIndex);
		// Format 31 added two trailing ints. The early return keeps the zeroing below for older
		// saves only.
		if (reader.formatVersion >= 31)
		{
			AchievementManager.BarkeeperLineIndex = reader.ReadInt();
			AchievementManager.BonusCounter = reader.ReadInt();
			return;
		}
		AchievementManager.BarkeeperLineIndex = 0;
		AchievementManager.BonusCounter = 0;
	}
	private static bool IsNpcAvailable (NpcRegistry.NpcKind id)
	{
		NpcProfile profile = NpcRegistry.GetProfile(id);
		// An NPC counts as available only when it has a profile, quests and an empty Place.
		return profile != null && profile.HasQuests() && profile.Place == string.Empty;
	}
	public static int GetNpcCount ()
	{
		return AchievementManager.npcRanks.Count;
	}
	public static System.Collections.Generic.List<NpcRank>.Enumerator GetNPCEnumerator ()
	{
		return AchievementManager.npcRanks.GetEnumerator();
	}
	public static int GetHeroClassCount ()
	{
		return AchievementManager.heroClasses.Count;
	}
	public static int GetAchievementCount ()
	{
		return AchievementManager.achievements.Count;
	}
	/// <summary>
	/// Indexes in the list order that RefreshAchievements sets up.
	/// </summary>
	public static NpcRank GetNpcRank (int index)
	{
		return AchievementManager.npcRanks[index];
	}
	/// <summary>
	/// Searches linearly and returns the first rank with this kind. It returns null when the kind
	/// has no rank, for example an unavailable NPC removed by RefreshAchievements.
	/// </summary>
	public static NpcRank GetNpcRank (NpcRegistry.NpcKind id)
	{
		using (System.Collections.Generic.List<NpcRank>.Enumerator enumerator = AchievementManager.npcRanks.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				NpcRank current = enumerator.Current;
				if (current.GetNPCID() == id)
				{
					return current;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Returns 1 for a kind that has no rank, instead of null.
	/// </summary>
	public static int GetNpcValue (NpcRegistry.NpcKind id)
	{
		NpcRank rank = AchievementManager.GetNpcRank(id);
		if (rank != null)
		{
			return rank.GetRank();
		}
		return 1;
	}
	/// <summary>
	/// Uses the enum value as the index. With the 30 slots RefreshAchievements keeps, values 0..29
	/// are in range.
	/// </summary>
	public static DualCounter GetHeroClass (HeroDatabase.eHeroesClasses heroClass)
	{
		return AchievementManager.heroClasses[(int)heroClass];
	}
	public static Achievement GetAchievement (int index)
	{
		return AchievementManager.achievements[index];
	}
	/// <summary>
	/// Compares id against GetLevel, the same value that RefreshAchievements matches database ids
	/// to. Returns null when nothing matches.
	/// </summary>
	public static Achievement FindAchievement (int id)
	{
		foreach (Achievement current in AchievementManager.achievements)
		{
			if (current.GetLevel() == id)
			{
				return current;
			}
		}
		return null;
	}
	public static int GetOverlandEventCount ()
	{
		return AchievementManager.overlandEvents.Count;
	}
	public static HeroRecord GetOverlandEvent (int index)
	{
		return AchievementManager.overlandEvents[index];
	}
	/// <summary>
	/// overlandEvents only has to exist, while the other three lists must also be non-empty.
	/// </summary>
	public static bool AreListsInitialized ()
	{
		return AchievementManager.npcRanks != null && !Extensions.GeneralExtensions.IsEmpty<NpcRank>(AchievementManager.npcRanks) && AchievementManager.heroClasses != null && !Extensions.GeneralExtensions.IsEmpty<DualCounter>(AchievementManager.heroClasses) && AchievementManager.achievements != null && !Extensions.GeneralExtensions.IsEmpty<Achievement>(AchievementManager.achievements) && AchievementManager.overlandEvents != null;
	}
	public static DualCounter GetCampaign (CampaignSave.eCampaigns campaign)
	{
		return AchievementManager.campaigns[(int)campaign];
	}
	/// <summary>
	/// A campaign counts as completed once its counter's first count is above zero.
	/// </summary>
	public static bool IsCampaignCompleted (CampaignSave.eCampaigns campaign)
	{
		return AchievementManager.GetCampaign(campaign).GetFirstCount() > 0;
	}
	/// <summary>
	/// Campaign1 is always unlocked. Any later campaign is unlocked once the campaign one enum
	/// value below it is completed.
	/// </summary>
	public static bool IsCampaignUnlocked (CampaignSave.eCampaigns campaign)
	{
		return campaign == CampaignSave.eCampaigns.Campaign1 || AchievementManager.IsCampaignCompleted(campaign - 1);
	}
	/// <summary>
	/// Walks down from Campaign3 and returns the first unlocked campaign, which is the highest one.
	/// For example, if Campaign1 is completed and Campaign2 is not, Campaign3 is locked and
	/// Campaign2 is unlocked, so Campaign2 is returned.
	/// </summary>
	public static CampaignSave.eCampaigns GetCurrentCampaign ()
	{
		for (CampaignSave.eCampaigns eCampaigns = CampaignSave.eCampaigns.Campaign3; eCampaigns >= CampaignSave.eCampaigns.Campaign1; eCampaigns--)
		{
			if (AchievementManager.IsCampaignUnlocked(eCampaigns))
			{
				return eCampaigns;
			}
		}
		return CampaignSave.eCampaigns.Campaign1;
	}
	public static bool HasHeroClassProgress (HeroDatabase.eHeroesClasses heroClass)
	{
		return AchievementManager.heroClasses[(int)heroClass].GetFirstCount() > 0;
	}
	/// <summary>
	/// The first achievement naming this hero class decides the result. A class that no achievement
	/// names counts as unlocked.
	/// </summary>
	public static bool IsHeroUnlocked (HeroDatabase.eHeroesClasses heroClass)
	{
		foreach (Achievement current in AchievementManager.achievements)
		{
			if (current.GetUnlockedHero() == heroClass)
			{
				return current.IsUnlocked();
			}
		}
		return true;
	}
	/// <summary>
	/// Creates the list when it is null, trims surplus entries from the end and pads with fresh
	/// counters. For example, with size 30 a list of 32 loses its last two entries and a list of 28
	/// gains two new ones.
	/// </summary>
	private static void EnsureListSize (ref System.Collections.Generic.List<DualCounter> list, int size)
	{
		if (list == null)
		{
			list = new System.Collections.Generic.List<DualCounter>();
		}
		while (list.Count > size)
		{
			list.RemoveAt(list.Count - 1);
		}
		while (list.Count < size)
		{
			list.Add(new DualCounter());
		}
	}
	/// <summary>
	/// With no reader, the id is used as given and a fresh achievement is built. With a reader, the
	/// id comes from the stream and the reader is passed on to the constructor. Returns null for
	/// types that the switch does not list.
	/// </summary>
	private static Achievement CreateAchievement (int id, EncryptedBinaryReader reader, bool legacyFormat = false)
	{
		if (reader != null)
		{
			if (legacyFormat)
			{
				// Legacy saves store the id as text, and only the part before the first underscore
				// is parsed: "212_x" gives 212. int.Parse throws if that part is not an integer.
				string text = reader.ReadString();
				id = int.Parse(text.Split(new char[]
				{
					'_'
				})[0]);
				// Legacy ids 207 to 218 are remapped before lookup; for example 209 becomes 223
				// and 213 becomes 240. None of the new values falls in 207..218, so no id is
				// remapped twice, and all other ids pass through unchanged.
				if (id == 207)
				{
					id = 220;
				}
				if (id == 208)
				{
					id = 226;
				}
				if (id == 209)
				{
					id = 223;
				}
				if (id == 210)
				{
					id = 230;
				}
				if (id == 211)
				{
					id = 231;
				}
				if (id == 212)
				{
					id = 232;
				}
				if (id == 213)
				{
					id = 240;
				}
				if (id == 214)
				{
					id = 241;
				}
				if (id == 215)
				{
					id = 242;
				}
				if (id == 216)
				{
					id = 243;
				}
				if (id == 217)
				{
					id = 244;
				}
				if (id == 218)
				{
					id = 245;
				}
			}
			else
			{
				id = reader.ReadInt();
			}
		}
		// The type stored in the database, not the id, picks which subclass is built.
		Achievement2 data = AchievementDatabase.FindById(id);
		switch (data.AchievementType)
		{
		case AchievementDatabase.eAchievementTypes.KillEnemy:
		{
			KillEnemyAchievement killEnemy = new KillEnemyAchievement(id, reader);
			return killEnemy;
		}
		case AchievementDatabase.eAchievementTypes.NPCHappy:
		{
			NpcFriendshipAchievement npcFriendship = new NpcFriendshipAchievement(id, reader);
			return npcFriendship;
		}
		case AchievementDatabase.eAchievementTypes.DungeonsCountSession:
		{
			DungeonCountAchievement dungeonCount = new DungeonCountAchievement(id, reader);
			return dungeonCount;
		}
		case AchievementDatabase.eAchievementTypes.PotionsUsedCountSession:
		{
			HeroStatAchievement heroStat = new HeroStatAchievement(id, reader);
			return heroStat;
		}
		case AchievementDatabase.eAchievementTypes.RevivesCountSession:
		{
			ResourceAchievement resource = new ResourceAchievement(id, reader);
			return resource;
		}
		case AchievementDatabase.eAchievementTypes.DeathsCountSession:
		{
			CampaignEventAchievement campaignEvent = new CampaignEventAchievement(id, reader);
			return campaignEvent;
		}
		case AchievementDatabase.eAchievementTypes.DrinkCountSession:
		{
			CampaignProgressAchievement campaignProgress = new CampaignProgressAchievement(id, reader);
			return campaignProgress;
		}
		case AchievementDatabase.eAchievementTypes.OverlandEventOption:
		{
			OverlandEventOptionAchievement overlandEventOption = new OverlandEventOptionAchievement(id, reader);
			return overlandEventOption;
		}
		case AchievementDatabase.eAchievementTypes.ConcealedEvaded:
		{
			ConcealedEvadedAchievement concealedEvaded = new ConcealedEvadedAchievement(id, reader);
			return concealedEvaded;
		}
		case AchievementDatabase.eAchievementTypes.Party:
		{
			RaceCondition party = new RaceCondition(id, reader);
			return party;
		}
		case AchievementDatabase.eAchievementTypes.DefeatCountPersistent:
		{
			DefeatCountAchievement defeatCount = new DefeatCountAchievement(id, reader);
			return defeatCount;
		}
		case AchievementDatabase.eAchievementTypes.OverlandRiddles:
		{
			EnigmusAchievement riddles = new EnigmusAchievement(id, reader);
			return riddles;
		}
		case AchievementDatabase.eAchievementTypes.HeroHPValue:
		{
			HeroLevelAchievement heroLevel = new HeroLevelAchievement(id, reader);
			return heroLevel;
		}
		case AchievementDatabase.eAchievementTypes.Casino:
		{
			CasinoAchievement casino = new CasinoAchievement(id, reader);
			return casino;
		}
		case AchievementDatabase.eAchievementTypes.DefeatAllEnemies:
		{
			EnemyCountAchievement enemyCount = new EnemyCountAchievement(id, reader);
			return enemyCount;
		}
		case AchievementDatabase.eAchievementTypes.UseOnlyFist:
		{
			FistOnlyAchievement fistOnly = new FistOnlyAchievement(id, reader);
			return fistOnly;
		}
		case AchievementDatabase.eAchievementTypes.Heroes:
		{
			HeroesAchievement heroes = new HeroesAchievement(id, reader);
			return heroes;
		}
		case AchievementDatabase.eAchievementTypes.Barkeeper:
		{
			BarkeeperAchievement barkeeper = new BarkeeperAchievement(id, reader);
			return barkeeper;
		}
		case AchievementDatabase.eAchievementTypes.HeroCountBoss:
		{
			ValueEqualsAchievement valueEquals = new ValueEqualsAchievement(id, reader);
			return valueEquals;
		}
		case AchievementDatabase.eAchievementTypes.HeroesUnlocked:
		{
			HeroesUnlockedAchievement heroesUnlocked = new HeroesUnlockedAchievement(id, reader);
			return heroesUnlocked;
		}
		case AchievementDatabase.eAchievementTypes.TreasureChest:
		{
			MaxValueAchievement maxValue = new MaxValueAchievement(id, reader);
			return maxValue;
		}
		default:
			return null;
		}
	}
	/// <summary>
	/// Orders by id ascending. List.Sort is not stable, so achievements with equal ids may end up
	/// in any relative order.
	/// </summary>
	private static int CompareAchievements (Achievement a, Achievement b)
	{
		return a.GetLevel().CompareTo(b.GetLevel());
	}
	/// <summary>
	/// Opens the popup for the oldest queued achievement and removes it, so each call shows at most
	/// one. An empty queue does nothing.
	/// </summary>
	public static void ShowNextPopup ()
	{
		if (Extensions.GeneralExtensions.IsEmpty<Achievement>(AchievementManager.popupQueue))
		{
			return;
		}
		ScreenBase.Current.v_Popup_Achievement.Open(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.popupQueue));
		AchievementManager.popupQueue.RemoveAt(0);
	}
	/// <summary>
	/// Must run before anything adds to popupQueue, which is why CheckAndNotify calls it first.
	/// </summary>
	public static void EnsurePopupQueue ()
	{
		if (AchievementManager.popupQueue == null)
		{
			AchievementManager.popupQueue = new System.Collections.Generic.List<Achievement>();
		}
	}
	/// <summary>
	/// Calls the predicate on every achievement with the same argument. On a match it calls Unlock
	/// and, if the controller is initialized, reports the id to Google Play, even when the
	/// achievement was already unlocked. Only achievements that were still locked before this pass
	/// are queued for a popup.
	/// </summary>
	private static void EvaluateAchievements (AchievementManager.AchievementPredicate predicate, object argument = null)
	{
		foreach (Achievement current in AchievementManager.achievements)
		{
			bool flag = current.IsUnlocked();
			bool flag2 = predicate(current, argument);
			if (flag2)
			{
				current.Unlock();
				if (!flag)
				{
					AchievementManager.popupQueue.Add(current);
				}
				if (AndroidGooglePlayServicesController.Initialized)
				{
					AndroidGooglePlayServicesController.Instance.UnlockAchievement(current.GetLevel());
				}
			}
		}
	}
	public static void CheckPopups ()
	{
		// Runs one more pass with MatchesFlag. Like every predicate here, it is bound to the first
		// achievement in the list and receives each achievement as its parameter.
		AchievementManager.EvaluateAchievements(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesFlag), null);
		// Progress is saved only when something is waiting for a popup, which includes entries
		// left over from earlier calls.
		if (!Extensions.GeneralExtensions.IsEmpty<Achievement>(AchievementManager.popupQueue))
		{
			SaveManager.SaveProgress();
		}
		// Shows one popup and leaves any later entries queued.
		AchievementManager.ShowNextPopup();
	}
	/// <summary>
	/// This is the full cycle used by most Process methods: make sure the queue exists, evaluate,
	/// then run CheckPopups, which saves and shows a popup.
	/// </summary>
	private static void CheckAndNotify (AchievementManager.AchievementPredicate predicate, object argument = null)
	{
		AchievementManager.EnsurePopupQueue();
		AchievementManager.EvaluateAchievements(predicate, argument);
		AchievementManager.CheckPopups();
	}
	/// <summary>
	/// Only evaluates and queues, with the enemy list as the argument, and relies on popupQueue
	/// already existing. A later CheckPopups or CheckAndNotify call saves and shows whatever this
	/// found.
	/// </summary>
	public static void ProcessEnemies (System.Collections.Generic.List<CharacterEnemy> enemies)
	{
		AchievementManager.EvaluateAchievements(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesEnemyList), enemies);
	}
	/// <summary>
	/// Works like ProcessEnemies but passes no argument.
	/// </summary>
	public static void ProcessAllEvents ()
	{
		AchievementManager.EvaluateAchievements(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesAllEvents), null);
	}
	public static void ProcessNpcs ()
	{
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesNpcs), null);
	}
	public static void ProcessHeroStat ()
	{
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesHeroStat), null);
	}
	public static void ProcessResource ()
	{
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesResource), null);
	}
	public static void ProcessCampaignProgress ()
	{
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesCampaignProgress), null);
	}
	public static void ProcessOverlandEvent (OverlandEvent overlandEvent)
	{
		// The predicate's argument is a two-element list holding the event's id at index 0 and the
		// chosen option index at index 1.
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		list.Add((int)overlandEvent.GetEventData().Id);
		list.Add(overlandEvent.GetChoiceIndex());
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesEventCount), list);
		// Saves every time, on top of the save CheckPopups makes when popups are pending.
		SaveManager.SaveProgress();
	}
	public static void ProcessIntValue (int campaignId)
	{
		// campaignId is boxed into the object argument.
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesCampaignId), campaignId);
	}
	public static void ProcessHeroes (CharacterHero[] heroes)
	{
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesHeroLevels), heroes);
	}
	public static void ProcessHeroCount ()
	{
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesHeroCount), null);
	}
	public static void ProcessHeroRoster ()
	{
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesHeroRoster), null);
	}
	public static void ProcessValueEquals (int value)
	{
		// The value is boxed and handed to MatchesValueEquals for every achievement.
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesValueEquals), value);
	}
	public static void ProcessValueAtMost (int value)
	{
		// Works the same way as ProcessValueEquals but with MatchesValueAtMost.
		AchievementManager.CheckAndNotify(new AchievementManager.AchievementPredicate(Extensions.GeneralExtensions.GetFirst<Achievement>(AchievementManager.achievements).MatchesValueAtMost), value);
	}
	public static void ClearOverlandEvents ()
	{
		AchievementManager.overlandEvents.Clear();
	}
	/// <summary>
	/// Records are appended in call order and kept until ClearOverlandEvents or
	/// ResetCurrentCampaign empties the list.
	/// </summary>
	public static void AddOverlandEvent (HeroRecord record)
	{
		AchievementManager.overlandEvents.Add(record);
	}
	public static bool HasCampaignProgress ()
	{
		// True once Campaign3 is completed or the index is above zero. A zero or negative index on
		// its own gives false.
		return AchievementManager.IsCampaign3Unlocked() || AchievementManager.currentCampaignIndex > 0;
	}
	public static bool IsCampaign3Unlocked ()
	{
		// True when Campaign3's counter has a first count above zero.
		return AchievementManager.IsCampaignCompleted(CampaignSave.eCampaigns.Campaign3);
	}
	public static int GetCurrentCampaignIndex ()
	{
		return AchievementManager.currentCampaignIndex;
	}
	/// <summary>
	/// Has no effect once Campaign3 is completed. Otherwise it lowers the index by one and passes
	/// the result through Globals.ClampNonNegative.
	/// </summary>
	public static void StepBackCampaign ()
	{
		if (!AchievementManager.IsCampaign3Unlocked())
		{
			AchievementManager.currentCampaignIndex = Globals.ClampNonNegative(AchievementManager.currentCampaignIndex - 1);
		}
	}
	/// <summary>
	/// Empties the stored overland records and takes the index from Tavern.RecruitTierSizes at the
	/// current campaign's enum value, so that array needs an entry for each campaign.
	/// </summary>
	public static void ResetCurrentCampaign ()
	{
		AchievementManager.ClearOverlandEvents();
		AchievementManager.currentCampaignIndex = Tavern.RecruitTierSizes[(int)AchievementManager.GetCurrentCampaign()];
	}
	/// <summary>
	/// Parses the id from the key with TrimAfterFirst on "_", then unlocks the first achievement
	/// with that id. Nothing is queued, saved or reported. If unlock is false or the id is unknown,
	/// nothing changes, and int.Parse throws on a prefix that is not an integer.
	/// </summary>
	public static void MarkAchievementFromKey (string key, bool unlock)
	{
		int num = int.Parse(Extensions.GeneralExtensions.TrimAfterFirst(key, "_"));
		foreach (Achievement current in AchievementManager.achievements)
		{
			if (current.GetLevel() == num)
			{
				if (unlock && !current.IsUnlocked())
				{
					current.Unlock();
				}
				break;
			}
		}
	}
	/// <summary>
	/// Reads the legacy layout: the same first five blocks as Load, but achievement ids are stored
	/// as text, and there are no active events, index or trailing counters. The index is derived
	/// through ResetCurrentCampaign, while BarkeeperLineIndex and BonusCounter stay 0 from Clear.
	/// </summary>
	public static void LoadAchievements (EncryptedBinaryReader reader)
	{
		AchievementManager.Clear();
		int num = reader.ReadInt();
		for (int i = 0; i < num; i++)
		{
			AchievementManager.campaigns.Add(new DualCounter(reader));
		}
		num = reader.ReadInt();
		for (int j = 0; j < num; j++)
		{
			AchievementManager.npcRanks.Add(new NpcRank(reader));
		}
		num = reader.ReadInt();
		for (int k = 0; k < num; k++)
		{
			AchievementManager.heroClasses.Add(new DualCounter(reader));
		}
		num = reader.ReadInt();
		for (int l = 0; l < num; l++)
		{
			AchievementManager.achievements.Add(AchievementManager.CreateAchievement(-1, reader, true));
		}
		num = reader.ReadInt();
		for (int m = 0; m < num; m++)
		{
			AchievementManager.overlandEvents.Add(new HeroRecord(reader));
		}
		AchievementManager.ResetCurrentCampaign();
	}
	/// <summary>
	/// Returns true when the achievement's condition holds for the argument. The argument's type
	/// depends on which Process method supplies it.
	/// </summary>
	public delegate bool AchievementPredicate (Achievement achievement, object argument);
}
