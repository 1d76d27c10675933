/*
 * Checks that the table files loaded by TestGame.Start fill every registry, and that
 * GameDataLoader.LoadAll does nothing a second time until Reset. In the shipped tables, most names
 * and texts equal the name of their enum member or key, which is what most assertions compare.
 */
using Xunit;

public class DataTablesTests
{
	[Fact]
	public void LoadAllFillsEveryRegistryFromTheShippedTables()
	{
		TestGame.Start();

		Assert.Equal(eHeroesClass("Shapeshifter"), HeroDatabase.GetHero(HeroDatabase.eHeroesClasses.Shapeshifter).HeroClass);
		Assert.Equal("GoblinOutpost", DungeonRegistry.GetDungeonName(DungeonRegistry.eDungeons.GoblinOutpost));
		Assert.Equal(12, DungeonRegistry.GetDungeon(DungeonRegistry.eDungeons.GoblinOutpost).Groups.Count);
		Assert.Equal("Campaign1", NpcRegistry.FindProfileByPlace("Campaign1").Place);
		Assert.NotNull(AchievementDatabase.FindById(53));
		Assert.Equal(1, TreasureTable.GetTreasure(TreasureTable.eTreasureTypes.FAI, 1).Level);
		Assert.Single(NounData.Templates);
		Assert.NotNull(DropTableRegistry.GetDropTable(DungeonRegistry.eDungeons.SunkenCity));
		// ExpTable must hold 27 entries: 25 plus two more.
		Assert.Equal(25, GameBalance.ExpTable.Length - 2);
		Assert.Equal("SunkenCity_Boss_M_CT_Geisha", MonsterDatabase.GetMonster(MonsterDatabase.MonsterId.SunkenCity_Boss_M_CT_Geisha).Name);
		Assert.Equal(2, EventCatalog.GetEntry(EventCatalog.eEvents.Doctor).Steps.Count);
		Assert.Equal(ItemActiveDatabase.eItemActiveClasses.Skill_Witch_2_Hex, ItemActiveDatabase.GetActive(ItemActiveDatabase.eItemActiveClasses.Skill_Witch_2_Hex).ItemClass);
		Assert.Equal(eItemPassiveTypes.Trinket, ItemPassiveCatalog.GetPassiveType(ItemPassiveCatalog.eItemPassiveClasses.Trinket_Relic));
		Assert.Equal("Trinket_Relic", ItemPassiveCatalog.GetPassive(ItemPassiveCatalog.eItemPassiveClasses.Trinket_Relic).Texts[0]);
		Assert.NotNull(ItemCatalog.FindWeaponSpec(4));
		Assert.NotNull(ItemCatalog.FindPassiveAccessory(10));
		Assert.Equal("Credits_Closing", StringTable.Get(TextKey.Credits_Closing));
		Assert.Equal("GUI_TM_B_Campaign3", StringTable.Get(TextKey.GUI_TM_B_Campaign3));
		Assert.Equal("Witty", StatusEffectRegistry.GetStatusEffectName(eStatusEffects.Witty));
	}

	[Fact]
	public void LoadAllRunsOnceUntilReset()
	{
		TestGame.Start();
		// The string table is overwritten with empty strings. LoadAll leaves them empty because it
		// already ran during Start; after Reset, it loads the real texts again.
		StringTable.Load(new EncryptedBinaryReader(Empty(), 0));

		GameDataLoader.LoadAll();
		Assert.Equal(string.Empty, StringTable.Get(TextKey.Credits_Closing));

		GameDataLoader.Reset();
		GameDataLoader.LoadAll();
		Assert.Equal("Credits_Closing", StringTable.Get(TextKey.Credits_Closing));
	}

	static HeroDatabase.eHeroesClasses eHeroesClass(string name)
	{
		// Parses through the game's own enum parser, so the check covers that parser as well as
		// the hero table.
		return Globals.ParseEnum<HeroDatabase.eHeroesClasses>(name);
	}

	/// <summary>An encrypted table whose strings are all empty.</summary>
	static byte[] Empty()
	{
		// Writes two strings for each TextKey below COUNT into a file in the test save folder,
		// then returns the file's bytes for the reader.
		string path = System.IO.Path.Combine(TestGame.SaveFolder, "empty.bytes");
		EncryptedFileWriter writer = new EncryptedFileWriter(path);
		for (int i = 0; i < 2 * (int)TextKey.COUNT; i++)
			writer.Write2("µ");
		writer.Close();
		return System.IO.File.ReadAllBytes(path);
	}
}
