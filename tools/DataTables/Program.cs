using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Writes the game's 18 data tables in the layouts their loaders read, each in its plainest working
/// form: the fewest records the loaders and their callers need, every text its own key or enum name.
/// Usage: dotnet run --project tools/DataTables [output folder, default src/Resources/Data]
/// </summary>
public static class Program
{
	static EncryptedFileWriter w;

	public static int Main(string[] args)
	{
		string folder = args.Length > 0 ? args[0] : Path.Combine("src", "Resources", "Data");
		Directory.CreateDirectory(folder);
		Table(folder, "Data01", Heroes);
		Table(folder, "Data02", Dungeons);
		Table(folder, "Data03", Treasures);
		Table(folder, "Data04", Nouns);
		Table(folder, "Data05", DropTables);
		Table(folder, "Data06", Balance);
		Table(folder, "Data07", Monsters);
		Table(folder, "Data08", Npcs);
		Table(folder, "Data09", Events);
		Table(folder, "Data10", ActiveItems);
		Table(folder, "Data11", PassiveItems);
		Table(folder, "Data12", WeaponSpecs);
		Table(folder, "Data13", WeaponItems);
		Table(folder, "Data14", SpellAndPrayerItems);
		Table(folder, "Data15", Armors);
		Table(folder, "Data16", Strings);
		Table(folder, "Data17", StatusEffects);
		Table(folder, "Data18", Achievements);
		Console.WriteLine("wrote 18 tables to " + Path.GetFullPath(folder));
		return 0;
	}

	static void Table(string folder, string name, System.Action write)
	{
		w = new EncryptedFileWriter(Path.Combine(folder, name + ".bytes"));
		write();
		w.Close();
	}

	#region Primitives
	static void S(string s) { w.Write2(s); }
	static void I(int i) { w.Write(i); }
	static void F(float f) { w.Write(f); }
	static void B(bool b) { w.Write(b); }
	static void E(Enum e) { w.Write(e); }
	static void IL(params int[] list) { w.WriteList(new List<int>(list)); }

	static void SL(params string[] list)
	{
		I(list.Length);
		foreach (string s in list)
			S(s);
	}

	/// <summary>A localized string: English, then German as "$" (use the English text).</summary>
	static void LS(string english)
	{
		S(english);
		S("$");
	}

	static void LSL(params string[] english)
	{
		SL(english);
		string[] german = new string[english.Length];
		for (int i = 0; i < german.Length; i++)
			german[i] = "$";
		SL(german);
	}

	static IEnumerable<T> Values<T>() where T : struct, Enum
	{
		foreach (T v in Enum.GetValues<T>())
			if (v.ToString() != "COUNT")
				yield return v;
	}
	#endregion

	#region Data01 heroes
	static void Heroes()
	{
		foreach (HeroDatabase.eHeroesClasses c in Values<HeroDatabase.eHeroesClasses>())
		{
			S(c.ToString());
			E(HeroDatabase.eRaces.Human);
			E(eGender.Male);
			// life, strength, dexterity, intelligence, faith: 90 health, so a failed chest hurts a fresh hero without killing him
			IL(7, 2, 2, 2, 2);
			// two actives, then body, head and trinket without their prefixes
			SL("Weapon_Sword", "0", "Leather", "Cap", "Ring");
			LS(c.ToString());
			SL(c.ToString());
			// TownIdle, BattleDeath, TavernIdle, TavernHired, TavernRejected, BattleOffensive,
			// BattleDefensive, BattleGettingAttacked, BattleGettingHealed, BattleIntro
			foreach (string section in new[] { "TownIdle", "BattleDeath", "TavernIdle", "TavernHired", "TavernRejected",
				"BattleOffensive", "BattleDefensive", "BattleGettingAttacked", "BattleGettingHealed", "BattleIntro" })
				LSL(section);
		}
	}
	#endregion

	#region Data02 dungeons
	static void Dungeons()
	{
		foreach (DungeonRegistry.eDungeons d in Values<DungeonRegistry.eDungeons>())
		{
			S(d.ToString());
			I(100);
			I(50);
			I(50);
			LS(d.ToString());
			SL();
			SL();
			SL();
			SL();
			LSL(d.ToString());
			if (d == DungeonRegistry.eDungeons.Overland)
				continue;
			List<string> monsters = new List<string>();
			foreach (MonsterDatabase.MonsterId m in Values<MonsterDatabase.MonsterId>())
			{
				string n = m.ToString();
				if (n.StartsWith(d + "_") && !n.Contains("_Boss_"))
					monsters.Add(n.Substring(d.ToString().Length + 1));
			}
			// 12 groups of three, the dungeon's monsters in turn
			for (int g = 0; g < 12; g++)
				SL(monsters[(3 * g) % monsters.Count], monsters[(3 * g + 1) % monsters.Count], monsters[(3 * g + 2) % monsters.Count]);
		}
	}
	#endregion

	#region Data03 treasures
	static void Treasures()
	{
		I(4);
		foreach (TreasureTable.eTreasureTypes t in Values<TreasureTable.eTreasureTypes>())
		{
			I((int)t);
			I(1);
			LS(t.ToString());
			LS(t.ToString());
			LS(t.ToString());
		}
	}
	#endregion

	#region Data04 nouns
	static void Nouns()
	{
		I(0);
		// heroes and villains: one attribute entry each per attribute
		for (int list = 0; list < 2; list++)
		{
			I(5);
			foreach (eHeroAttributes a in Values<eHeroAttributes>())
			{
				E(a);
				LS(a.ToString());
			}
		}
		I(1);
		LS("Template");
		// noun forms for Food, Animal, Abstract, Place, Object: only Object is needed (shapeshifter names)
		for (int g = 0; g < 5; g++)
		{
			if (g == (int)NounData.eNounGroups.NounObject)
			{
				I(1);
				LSL("n", ((NounData.eNounGroups)g).ToString());
			}
			else
				I(0);
		}
		// adjectives for Food, Animal, Place, Object
		for (int g = 0; g < 4; g++)
			I(0);
	}
	#endregion

	#region Data05 drop tables
	static void DropTables()
	{
		foreach (DungeonRegistry.eDungeons d in Values<DungeonRegistry.eDungeons>())
		{
			S(d.ToString());
			IL4(1, 1, 1, 1);     // None, Weapon, Spell, Prayer
			IL4(1, 0);           // no bonus, bonus
			IL4(0, 0, 0, 0, 1);  // weapon elements: Neutral
			IL4(1, 1, 1, 1, 1);  // spell elements
			IL4(1, 1, 1, 1);     // None, Body, Head, Trinket
			IL4(1, 1, 1, 1);     // passive elements
		}
	}

	static void IL4(params int[] weights)
	{
		foreach (int weight in weights)
			I(weight);
	}
	#endregion

	#region Data06 balance
	static void Balance()
	{
		F(100f); F(2f); F(10f);                          // power (percent)
		F(0.25f);                                        // campaign bonus: +25 % in campaign 2, +50 % in campaign 3
		F(100f); F(2f);                                  // secondary output (percent)
		I(10); I(1); I(10); I(10); I(2);                 // loot exp base and step, exp factor, level base and step
		F(0.25f); F(0.25f); F(0.25f); F(0.25f);          // resistance weights
		F(0.5f); F(0.25f);                               // normal attack weights
		F(1f); F(0.25f);                                 // health weights
		F(1f);                                           // resist base
	}
	#endregion

	#region Data07 monsters
	static void Monsters()
	{
		foreach (MonsterDatabase.MonsterId m in Values<MonsterDatabase.MonsterId>())
		{
			if (m == MonsterDatabase.MonsterId.None)
				continue;
			// four in five monsters have an element, and strike with it
			eElements element = (eElements)((int)m % 5);
			LS(m.ToString());
			E(element);
			I(20);
			I(0);
			I(0);
			I(0);
			SL();
			// every monster strikes one hero; a priest also heals one of his own side
			bool priest = m.ToString().Contains("Priest");
			I(priest ? 2 : 1);
			Attack(m, DamageCategory.SingleTarget, element, InflictedBy((int)m));
			if (priest)
				Attack(m, DamageCategory.RandomAlly, element, eStatusEffects.None);
		}
	}

	static void Attack(MonsterDatabase.MonsterId m, DamageCategory range, eElements element, eStatusEffects effect)
	{
		LS(m.ToString());
		E(range);
		E(eDamageTypes.Physical);
		E(element);
		if (effect == eStatusEffects.None)
			I(0);
		else
		{
			I(1);
			I(50);  // percent chance, then the effect
			E(effect);
		}
		I(5);
		I(8);
		S("None"); S("None"); S("None"); S("None");
	}

	static readonly eStatusEffects[] Inflicted = { eStatusEffects.Poisoned, eStatusEffects.Burning, eStatusEffects.Bleeding,
		eStatusEffects.Stunned, eStatusEffects.Confused, eStatusEffects.Cursed };

	/// <summary>Every third monster's strike, spell, unique and skill inflicts a harmful status effect, each in turn.</summary>
	static eStatusEffects InflictedBy(int index)
	{
		return index % 3 == 0 ? Inflicted[index / 3 % Inflicted.Length] : eStatusEffects.None;
	}
	#endregion

	#region Data08 npcs
	static readonly Dictionary<NpcRegistry.NpcKind, string> Places = new Dictionary<NpcRegistry.NpcKind, string>
	{
		{ NpcRegistry.NpcKind.TemplePriest, NpcRegistry.TemplePlace },
		{ NpcRegistry.NpcKind.LibraryLibrarian, NpcRegistry.LibraryPlace },
		{ NpcRegistry.NpcKind.TavernBarkeeper, NpcRegistry.TavernPlace },
		{ NpcRegistry.NpcKind.Blacksmith, NpcRegistry.BlacksmithPlace },
		{ NpcRegistry.NpcKind.NakedSignMan, NpcRegistry.CampaignPlace + "1" },
		{ NpcRegistry.NpcKind.WiseMan, NpcRegistry.CampaignPlace + "2" },
		{ NpcRegistry.NpcKind.CatHead, NpcRegistry.CampaignPlace + "3" },
	};

	static void Npcs()
	{
		List<string> dungeons = new List<string>();
		foreach (DungeonRegistry.eDungeons d in Values<DungeonRegistry.eDungeons>())
			if (d != DungeonRegistry.eDungeons.Overland && !DungeonRegistry.IsSpecialDungeon(d))
				dungeons.Add(d.ToString());
		foreach (NpcRegistry.NpcKind k in Values<NpcRegistry.NpcKind>())
		{
			string name = k.ToString();
			string place;
			if (!Places.TryGetValue(k, out place))
				place = string.Empty;
			S(name);
			S(name);
			E(eGender.Male);
			S(place);
			LSL(name);
			LSL(name);
			I(1);
			LSL(name);
			bool questGiver = place == string.Empty || place.StartsWith(NpcRegistry.CampaignPlace);
			// a townsman's quest is picked by his rank, which each finished quest raises up to MaxRank
			int quests = !questGiver ? 0 : place == string.Empty ? NpcRank.MaxRank : 1;
			I(quests);
			for (int q = 0; q < quests; q++)
			{
				LS(name);
				SL();
				if (q == 0)  // the later quests reuse the first one's dungeons
					SL(place == string.Empty ? dungeons.ToArray() : new[] { "CyclopeanPyramid" });
				LSL("Trinket_Ring");  // rewards: item class names
				LSL(name);            // encounters
				LSL(name);            // events
				LSL(name);            // hazards
				LSL(name);            // notes
			}
		}
	}
	#endregion

	#region Data09 events
	static void Events()
	{
		foreach (EventCatalog.eEvents e in Values<EventCatalog.eEvents>())
		{
			string name = e.ToString();
			S(name);
			E(eGender.Male);
			S(name + "_1");  // the first frame of its animation
			LS(name);
			LSL(name);
			// two options: the first finds loot, the second a fight
			I(2);
			LSL(name);
			LSL(name);
			I(2);
			LSL(name);
			LSL(name);
			E(EventCatalog.StepKind.Ranged);
			I(100);
			I(10);
			SL();
			E(EventCatalog.StepKind.Summon);
			S("Overland_BeeSwarm");
			S("Overland_BeeSwarm");
			S("None");
		}
	}
	#endregion

	#region Data10 active items
	static void ActiveItems()
	{
		int spell = 0;
		foreach (ItemActiveDatabase.eItemActiveClasses c in Values<ItemActiveDatabase.eItemActiveClasses>())
		{
			eItemActiveTypes type = ItemActiveDatabase.GetActiveType(c);
			S(c.ToString());
			// ranges the files agree on (not Self or AllHeroes, which they use for other ranges): prayers heal any hero and the dispel clears one, the rest strike any enemy
			E(type == eItemActiveTypes.Prayer || c == ItemActiveDatabase.eItemActiveClasses.Skill_Enchantress_2_Dispel ? DamageCategory.AnyHero : DamageCategory.AnyEnemy);
			I(10);
			I(0); I(0); I(0); I(0);
			switch (type)
			{
				case eItemActiveTypes.Spell:
					// every element has spells, so the magic shop finds one of each
					E((eElements)(spell++ % 5));
					ItemEffects(InflictedBy((int)c));
					break;
				case eItemActiveTypes.Prayer:
					I(0);
					break;
				case eItemActiveTypes.Unique:
					E(eDamageTypes.Physical);
					E(eElements.Neutral);
					ItemEffects(InflictedBy((int)c));
					break;
				case eItemActiveTypes.Skill:
					E(eDamageTypes.Physical);
					I(3);
					ItemEffects(InflictedBy((int)c));
					break;
			}
			S("None"); S("None"); S("None"); S("None");
			if (type == eItemActiveTypes.Weapon)
				LSL(c.ToString());
			else
				LS(c.ToString());
			LS(c.ToString());
		}
	}

	/// <summary>An item's effects as ReadEffects reads them: none, or the status effect at half chance.</summary>
	static void ItemEffects(eStatusEffects effect)
	{
		if (effect == eStatusEffects.None)
		{
			I(0);
			return;
		}
		I(1);
		I(0);  // a status effect, then its percent chance
		E(effect);
		I(50);
	}
	#endregion

	#region Data11 passive items
	static void PassiveItems()
	{
		foreach (ItemPassiveCatalog.eItemPassiveClasses c in Values<ItemPassiveCatalog.eItemPassiveClasses>())
		{
			S(c.ToString());
			LSL(c.ToString());
			LS(c.ToString());
			I(1);
			I(1);
			for (int a = 0; a < 5; a++)
				I(0);
			for (int e = 0; e < 5; e++)
				I(0);
			I(0);
			B(false);
		}
	}
	#endregion

	#region Data12-15 item records
	static void WeaponSpecs()
	{
		// two lists of (id, rank, label); entry 0 is the starting pick, entry 1 the shop's
		int id = 1;
		foreach (string list in new[] { "WeaponSpec", "MagicSpec" })
		{
			I(2);
			for (int i = 0; i < 2; i++)
			{
				I(id++);
				I(1);
				LS(list + i);
			}
		}
	}

	static void WeaponItems()
	{
		I(2);
		for (int i = 0; i < 2; i++)
		{
			I(1 + i);
			LS("WeaponItem" + i);
			I(0); I(0); I(0); I(0);
			E(eStatusEffects.None);
			I(0);
		}
	}

	static void SpellAndPrayerItems()
	{
		int id = 3;
		foreach (string list in new[] { "SpellItem", "PrayerItem" })
		{
			I(2);
			for (int i = 0; i < 2; i++)
			{
				I(id++);
				LS(list + i);
			}
		}
	}

	static void Armors()
	{
		int id = 1;
		foreach (string list in new[] { "BodyArmor", "BodyTransitionArmor", "HeadArmor", "HeadTransitionArmor", "TrinketTransitionArmor" })
		{
			I(2);
			for (int i = 0; i < 2; i++)
			{
				I(id++);
				LS(list + i);
				I(100);
				I(0); I(0); I(0); I(0); I(0);
				E(eElements.Neutral);
				I(0);
				E(eStatusEffects.None);
				I(0);
			}
		}
	}
	#endregion

	#region Data16-18
	static void Strings()
	{
		foreach (TextKey k in Values<TextKey>())
			LS(k.ToString());
	}

	static void StatusEffects()
	{
		foreach (eStatusEffects s in Values<eStatusEffects>())
		{
			if (s == eStatusEffects.None)
				continue;
			I(3);
			LS(s.ToString());
			LS(s.ToString());
		}
	}

	static void Achievements()
	{
		AchievementDatabase.eAchievementTypes[] types = Values<AchievementDatabase.eAchievementTypes>().ToArrayList();
		I(types.Length);
		for (int i = 0; i < types.Length; i++)
		{
			AchievementDatabase.eAchievementTypes t = types[i];
			// renaming a hero needs achievement 53
			I(t == AchievementDatabase.eAchievementTypes.Barkeeper ? 53 : i + 1);
			S(t.ToString());
			E(t);
			HeroDatabase.eHeroesClasses reward = HeroDatabase.eHeroesClasses.COUNT;
			switch (t)
			{
				case AchievementDatabase.eAchievementTypes.KillEnemy:
					E(MonsterDatabase.MonsterId.GoblinOutpost_Boss_M_CT_GobArmy);
					break;
				case AchievementDatabase.eAchievementTypes.NPCHappy:
					E(NpcRegistry.NpcKind.Ranger);
					I(3);
					break;
				case AchievementDatabase.eAchievementTypes.OverlandEventOption:
					S(EventCatalog.eEvents.CatLonely.ToString());
					I(0);
					break;
				case AchievementDatabase.eAchievementTypes.DungeonsCountSession:
					I(3);
					reward = HeroDatabase.eHeroesClasses.Lich;
					break;
				case AchievementDatabase.eAchievementTypes.PotionsUsedCountSession:
				case AchievementDatabase.eAchievementTypes.DefeatCountPersistent:
					I(3);
					break;
				case AchievementDatabase.eAchievementTypes.RevivesCountSession:
					I(1);
					break;
				case AchievementDatabase.eAchievementTypes.HeroHPValue:
					I(100);
					reward = HeroDatabase.eHeroesClasses.Undying;
					break;
				case AchievementDatabase.eAchievementTypes.HeroCountBoss:
					I(3);
					break;
				case AchievementDatabase.eAchievementTypes.HeroesUnlocked:
					I(30);
					break;
				case AchievementDatabase.eAchievementTypes.TreasureChest:
					I(10);
					reward = HeroDatabase.eHeroesClasses.Psionic;
					break;
				case AchievementDatabase.eAchievementTypes.DeathsCountSession:
					I(0);
					I(1);
					break;
				case AchievementDatabase.eAchievementTypes.DrinkCountSession:
					I(1);
					I(5);
					break;
				case AchievementDatabase.eAchievementTypes.Party:
					E(HeroDatabase.eRaces.Human);
					break;
				case AchievementDatabase.eAchievementTypes.Heroes:
					E(HeroDatabase.eHeroesClasses.Alchemist);
					E(HeroDatabase.eHeroesClasses.Rogue);
					E(HeroDatabase.eHeroesClasses.Barbarian);
					break;
				default:
					S(string.Empty);
					break;
			}
			E(reward);
			LS(t.ToString());
			LS(t.ToString());
		}
	}

	static T[] ToArrayList<T>(this IEnumerable<T> values)
	{
		return new List<T>(values).ToArray();
	}
	#endregion
}
