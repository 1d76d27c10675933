/*
 * Loads a fixed table of event definitions from an encrypted binary stream and serves them by enum
 * value. It also holds hard-coded point paths per dungeon and plain data classes for events, event
 * steps, dungeons and enemy groups. EventCatalog.Load must run before GetEntry, because the static
 * list stays null until then. Load reads each entry field by field in a fixed order, builds an
 * EventEntry with its tags, choice lists, result lists and one EventStep per result, and stores it
 * in the slot that matches its parsed ID. DungeonInfo fills its three-slot boss group by scanning
 * monster ID names for the dungeon's name.
 */
using System.Collections.Generic;
using Extensions;

public static class EventCatalog 
{
    /// <summary>
    /// COUNT is not a real event: as the last member its integer value equals the number of members
    /// before it, and Load uses it both to size the list and as the number of entries to read.
    /// </summary>
    public enum eEvents { CatLonely, CatAggressive, DragonEgg, SerpentEgg, FamiliarGuy, ZombieHand, ZombieHordeHand, UnholyGallows, HolyGallows, GreenPipeM, GreenPipeL,
        CruelSacrifice, EvilSacrifice, GoblinTotem, EvilGoblinTotem, Layment, NormalBeehive, GoldenBeehive, FlySwarmFire, FlySwarmRun, FlySwarmLure,
        SkybornHelp, SkybornBad, SkybornCart, SkybornTrap, DogA, DogB, DogC, ShroomA, ShroomB, CultistA, CultistB, MinerA, Error, ScorpionA,
        ScorpionB, NinjaA, NinjaB, AdventurerA, AnthillA, AnthillB, CarrotA, CarrotB, WyrmSnail, PhoenixSnail, LeviaSnail, Death, Nerd, Burgerbob, StormGiantA,
        StormGiantB, PuppyA, PuppyB, BlackPlague, WellA, WellB, Orpheus, Fellowship, GriffSnail, GreenBanditsA, GreenBanditsB, FearLoath, RedTentacleA,
        RedTentacleB, RedTentacleC, OldHero, EnigmusA, EnigmusB, EnigmusC, EnigmusD, PolypA, PolypB, StormGiantC, PuppyC, BlackPlagueB, WellC, DeathB, CarrotC, ErrorB, ThreeMonkeysA, ThreeMonkeysB, Doctor,
        COUNT};

    /// <summary>
    /// The kind read from the stream decides which EventStep fields Load fills: Ranged fills
    /// MinAmount, MaxAmount and Items, while Summon fills Monsters.
    /// </summary>
    public enum StepKind { Ranged, Summon };

    /// <summary>
    /// Indexed by (int)eEvents and stays null until Load has run.
    /// </summary>
    private static List<EventEntry> charList = null;

    /// <summary>
    /// Does no checks: before Load it throws on the null list, COUNT or a larger value is out of
    /// range, and an ID that never appeared in the stream returns null.
    /// </summary>
    public static EventEntry GetEntry(EventCatalog.eEvents enumValue)
    {
        return charList[(int)enumValue];
    }

    public static void Load(EncryptedBinaryReader bs)
    {
        // Each call builds a new list, so calling Load again discards every entry from the
        // previous load.
        charList = new List<EventEntry>();

        // Pre-filling with nulls lets the assignment at the end of the loop place entries by ID in
        // any stream order. IDs that are absent stay null, and a repeated ID overwrites the
        // earlier entry.
        for (int i = 0; i < (int)eEvents.COUNT; i++)
        {
            charList.Add(null);
        }

        for (int i = 0; i < (int)eEvents.COUNT; i++)//82 entries
        {
            // Entry layout in the stream: ID name, gender, name, localized text, tags, choice
            // count, choice lists, result count, result lists, then one step per result.
            var eventID = Globals.ParseEnum<EventCatalog.eEvents>(bs.ReadString());
            // The constructor takes the name before the localized text, which matches the order in
            // which they are read here.
            var newChar = new EventEntry(eventID, bs.ReadEnum<eGender>(), bs.ReadString(), SaveManager.ReadLocalizedString(bs));

            newChar.Tags = SaveManager.ReadLocalizedStrings(bs);

            // Each choice is itself a list of localized strings, so Choices is a list of lists.
            var countA = bs.ReadInt();
            newChar.Choices = new List<List<string>>();
            for (int a = 0; a < countA; a++)
            {
                newChar.Choices.Add(SaveManager.ReadLocalizedStrings(bs));

                // Placeholders are expanded in place in the list just added. The string is passed
                // by ref and written back because the method may replace it. Result strings read
                // below are stored without this expansion.
                for (int o = 0; o < newChar.Choices.Last().Count; o++)
                {
                    var nextString = newChar.Choices.Last()[o];
                    GameDataLoader.ExpandPlaceholders(ref nextString, null, null);
                    newChar.Choices.Last()[o] = nextString;
                }
            }

            // countB is used twice, for the number of result lists and for the number of steps.
            // Step a therefore pairs with result list a, and all steps follow all result lists in
            // the stream.
            var countB = bs.ReadInt();
            newChar.Results = new List<List<string>>();
            for (int a = 0; a < countB; a++)
            {
                newChar.Results.Add(SaveManager.ReadLocalizedStrings(bs));
            }

            newChar.Steps = new List<EventStep>();
            for (int a = 0; a < countB; a++)
            {
                // The kind determines how many further values belong to this step, so the read
                // order in each case must match the stream exactly or every later entry is
                // misread.
                EventCatalog.StepKind nextType = bs.ReadEnum<EventCatalog.StepKind>();
                var nextEffect = new EventStep(nextType);

                switch (nextType)
                {
                    case EventCatalog.StepKind.Ranged:
                        // Two ints are read, first the minimum and then the maximum, and each is
                        // converted through Globals.PercentToFloat.
                        nextEffect.MinAmount = Globals.PercentToFloat(bs.ReadInt());
                        nextEffect.MaxAmount = Globals.PercentToFloat(bs.ReadInt());
                        // Items already exists as an empty list from the EventStep constructor,
                        // and ParseWeightedItems receives it by ref.
                        WeightedItem.ParseWeightedItems(bs.ReadStringList(), ref nextEffect.Items);

                        break;
                    case EventCatalog.StepKind.Summon:
                        // Replaces the null Monsters set by the constructor. Exactly three monster
                        // IDs follow in the stream and become members 0, 1 and 2 in read order.
                        nextEffect.Monsters = new EnemyGroup();
                        nextEffect.Monsters.Members.Add(Globals.ParseEnum<MonsterDatabase.MonsterId>(bs.ReadString()));
                        nextEffect.Monsters.Members.Add(Globals.ParseEnum<MonsterDatabase.MonsterId>(bs.ReadString()));
                        nextEffect.Monsters.Members.Add(Globals.ParseEnum<MonsterDatabase.MonsterId>(bs.ReadString()));

                        break;
                }

                newChar.Steps.Add(nextEffect);
            }

            charList[(int)eventID] = newChar;
        }
    }

    /// <summary>
    /// Builds a new collection on each call, so callers may change the result freely. Points are
    /// added in path order, and a dungeon without a case here gets an empty collection.
    /// </summary>
    public static PointCollection GetDungeonPath(DungeonRegistry.eDungeons dungeon)
    {
        var nextMap = new PointCollection();

        switch (dungeon)
        {
            case DungeonRegistry.eDungeons.AncientTemple:
                nextMap.Add(158, 24); nextMap.Add(162, 18); nextMap.Add(165, 21); nextMap.Add(169, 23);
                nextMap.Add(172, 27); nextMap.Add(169, 31); nextMap.Add(165, 35); nextMap.Add(164, 39);
                nextMap.Add(163, 43); nextMap.Add(161, 47); nextMap.Add(160, 51); nextMap.Add(159, 55);
                break;

            case DungeonRegistry.eDungeons.ArcaneArmory:
                nextMap.Add(64, 76); nextMap.Add(72,72); nextMap.Add(76,71); nextMap.Add(80,70);
                nextMap.Add(84,69); nextMap.Add(88,68); nextMap.Add(92,69); nextMap.Add(96,69);
                nextMap.Add(100,70); nextMap.Add(104,71); nextMap.Add(108,73); nextMap.Add(112,75);
                nextMap.Add(116,75); nextMap.Add(120,76); nextMap.Add(124,74); nextMap.Add(128,73);
                nextMap.Add(132,71); nextMap.Add(136,70); nextMap.Add(140,67);
                break;

            case DungeonRegistry.eDungeons.BytingWoods:
                nextMap.Add(195,34); nextMap.Add(187,31); nextMap.Add(183,29); nextMap.Add(180,25); 
                nextMap.Add(176,24); nextMap.Add(172,23); nextMap.Add(168,23); nextMap.Add(164,26);
                nextMap.Add(161,29); nextMap.Add(159,33); nextMap.Add(157,37); nextMap.Add(156,41);
                nextMap.Add(156,45); nextMap.Add(157,49); nextMap.Add(157,53);
                break;

            case DungeonRegistry.eDungeons.CyclopeanPyramid:
                nextMap.Add(194, 68); nextMap.Add(187, 73); nextMap.Add(189, 77); nextMap.Add(192, 79);
                nextMap.Add(196, 79); nextMap.Add(199, 76); nextMap.Add(200, 72); nextMap.Add(200, 68);
                nextMap.Add(200, 64); nextMap.Add(197, 60); nextMap.Add(193, 60); nextMap.Add(189, 60);
                nextMap.Add(185, 62); nextMap.Add(181, 64); nextMap.Add(177, 67); nextMap.Add(173, 69);
                nextMap.Add(169, 68); nextMap.Add(165, 64);
                break;

            case DungeonRegistry.eDungeons.DevilsReef:
                nextMap.Add(90,44); nextMap.Add(92,52); nextMap.Add(96,55); nextMap.Add(100,57); 
                nextMap.Add(104,59); nextMap.Add(108,61); nextMap.Add(112,63); nextMap.Add(116,64); 
                nextMap.Add(120,65); nextMap.Add(124,64); nextMap.Add(128,63); nextMap.Add(132,62); 
                nextMap.Add(136,61); nextMap.Add(140,59); 
                break;

            case DungeonRegistry.eDungeons.GoblinOutpost:
                nextMap.Add(35,43); nextMap.Add(43,41); nextMap.Add(47,41); nextMap.Add(51,43); 
                nextMap.Add(55,46); nextMap.Add(59,49); nextMap.Add(62,53); nextMap.Add(65,57); 
                nextMap.Add(69,61); nextMap.Add(72,65); nextMap.Add(76,69); nextMap.Add(80,71); 
                nextMap.Add(84,73); nextMap.Add(88,74); nextMap.Add(92,73); nextMap.Add(96,73); 
                nextMap.Add(100,72); nextMap.Add(104,71); nextMap.Add(108,72); nextMap.Add(112,72); 
                nextMap.Add(116,72); nextMap.Add(120,71); nextMap.Add(124,71); nextMap.Add(128,70); 
                nextMap.Add(132,69); nextMap.Add(136,67); nextMap.Add(140,65); 
                break;

            case DungeonRegistry.eDungeons.HauntedMansion:
                nextMap.Add(263,100); nextMap.Add(255,97); nextMap.Add(251,97); nextMap.Add(247,97); 
                nextMap.Add(243,95); nextMap.Add(239,93); nextMap.Add(235,92); nextMap.Add(231,91); 
                nextMap.Add(227,92); nextMap.Add(223,93); nextMap.Add(219,93); nextMap.Add(215,93); 
                nextMap.Add(211,92); nextMap.Add(207,92); nextMap.Add(203,92); nextMap.Add(199,91); 
                nextMap.Add(195,91); nextMap.Add(191,91); nextMap.Add(187,90); nextMap.Add(183,89); 
                nextMap.Add(179,87); nextMap.Add(175,84); nextMap.Add(173,80); nextMap.Add(172,76); 
                nextMap.Add(169,72); nextMap.Add(165,68); 
                break;

            case DungeonRegistry.eDungeons.Meteorite:
                nextMap.Add(220,33); nextMap.Add(212,38); nextMap.Add(209,42); nextMap.Add(205,45); 
                nextMap.Add(201,47); nextMap.Add(197,49); nextMap.Add(193,46); nextMap.Add(189,44); 
                nextMap.Add(185,43); nextMap.Add(181,42); nextMap.Add(177,42); nextMap.Add(173,41); 
                nextMap.Add(169,41); nextMap.Add(165,43); nextMap.Add(162,46); nextMap.Add(160,50); 
                nextMap.Add(159,54); 
                break;

            case DungeonRegistry.eDungeons.OldVolcano:
                nextMap.Add(131,21); nextMap.Add(138,22); nextMap.Add(139,26); nextMap.Add(135,29); 
                nextMap.Add(134,33); nextMap.Add(138,35); nextMap.Add(142,37); nextMap.Add(146,40);
                nextMap.Add(148,44); nextMap.Add(150,48); nextMap.Add(150,52); nextMap.Add(150,56);
                break;

            case DungeonRegistry.eDungeons.Space:
                nextMap.Add(278, 107); nextMap.Add(278, 99); nextMap.Add(278, 95); nextMap.Add(278, 91);
                nextMap.Add(278, 87); nextMap.Add(278, 83); nextMap.Add(278, 79); nextMap.Add(278, 75);
                nextMap.Add(278, 71); nextMap.Add(278, 67); nextMap.Add(278, 63); nextMap.Add(278, 59);
                nextMap.Add(278, 55);   nextMap.Add(274, 54); nextMap.Add(270, 54); nextMap.Add(266, 54); 
                nextMap.Add(262, 54); nextMap.Add(258, 54); nextMap.Add(254, 54); nextMap.Add(250, 54);
                nextMap.Add(246, 54); nextMap.Add(242, 54); nextMap.Add(238, 57);   nextMap.Add(236, 60);
                nextMap.Add(233, 64); nextMap.Add(231, 68); nextMap.Add(227, 70); nextMap.Add(223, 70);
                nextMap.Add(219, 68); nextMap.Add(215, 64); nextMap.Add(212, 60); nextMap.Add(208, 57);
                nextMap.Add(204, 57); nextMap.Add(200, 58); nextMap.Add(196, 60); nextMap.Add(192, 59);
                nextMap.Add(188, 60); nextMap.Add(184, 62); nextMap.Add(180, 63); nextMap.Add(176, 64);
                nextMap.Add(172, 63); nextMap.Add(168, 62); 
                break;

            case DungeonRegistry.eDungeons.StormyPeaks:
                nextMap.Add(38, 96); nextMap.Add(46, 96); nextMap.Add(50, 96); nextMap.Add(54, 97);
                nextMap.Add(58, 97); nextMap.Add(62, 97); nextMap.Add(66, 96); nextMap.Add(70, 96);
                nextMap.Add(74, 95); nextMap.Add(78, 94); nextMap.Add(82, 90); nextMap.Add(86, 86);
                nextMap.Add(90, 82); nextMap.Add(94, 78); nextMap.Add(98, 76); nextMap.Add(102, 74);
                nextMap.Add(106, 73); nextMap.Add(110, 71); nextMap.Add(114, 70); nextMap.Add(118, 71);
                nextMap.Add(122, 72); nextMap.Add(126, 71); nextMap.Add(130, 69); nextMap.Add(134, 67);
                nextMap.Add(138, 66); nextMap.Add(142, 64); 
                break;

            case DungeonRegistry.eDungeons.SunkenCity:
                nextMap.Add(99, 84); nextMap.Add(91, 87); nextMap.Add(91, 91); nextMap.Add(95, 92);
                nextMap.Add(99, 91); nextMap.Add(103, 89); nextMap.Add(107, 88); nextMap.Add(111, 87);
                nextMap.Add(115, 86); nextMap.Add(119, 85); nextMap.Add(123, 84); nextMap.Add(127, 83);
                nextMap.Add(131, 81); nextMap.Add(135, 78); nextMap.Add(139, 76); nextMap.Add(143, 73);
                nextMap.Add(147, 71); nextMap.Add(151, 68); 
                break;

            case DungeonRegistry.eDungeons.TheBoneyard:
                nextMap.Add(247, 38); nextMap.Add(239, 36); nextMap.Add(235, 38); nextMap.Add(231, 40);
                nextMap.Add(227, 43); nextMap.Add(223, 46); nextMap.Add(219, 48); nextMap.Add(215, 49);
                nextMap.Add(211, 52); nextMap.Add(207, 56); nextMap.Add(203, 58); nextMap.Add(199, 59);
                nextMap.Add(195, 59); nextMap.Add(191, 59); nextMap.Add(187, 60); nextMap.Add(183, 62);
                nextMap.Add(179, 63); nextMap.Add(175, 64); nextMap.Add(171, 63); nextMap.Add(167, 62);
                break;
        }
        
        return nextMap;
    }
}

/// <summary>
/// Plain container for one event. The constructor sets only the ID, gender, name and text, so Tags,
/// Choices, Results and Steps stay null until Load assigns them.
/// </summary>
public class EventEntry
{
    public EventCatalog.eEvents Id;
    public string Text, Name;
    public eGender Gender;
    public List<string> Tags;
    public List<List<string>> Choices, Results;
    public List<EventStep> Steps;

	public EventEntry(EventCatalog.eEvents evt, eGender gdr, string nme, string blrb){ 
		Id = evt;
		Gender = gdr;
		Name = nme;
		Text = blrb;
	}
};

/// <summary>
/// One step of an event. Which fields matter depends on Kind, as set by Load.
/// </summary>
public class EventStep
{
    public EventCatalog.StepKind Kind;

    public float MinAmount, MaxAmount;
    public List<WeightedItem> Items;

    public EnemyGroup Monsters;

    /// <summary>
    /// Amounts start at zero and Items starts as an empty list. Monsters stays null unless Load
    /// reads a Summon step.
    /// </summary>
    public EventStep(EventCatalog.StepKind inType)
    {
        Kind = inType;
        MinAmount = 0f;
        MaxAmount = 0f;
        Items = new List<WeightedItem>();
        Monsters = null;
    }
}

/// <summary>
/// Describes a dungeon: scaled placement values, label lists, enemy groups and a boss group with
/// three slots that the constructor fills from monster ID names.
/// </summary>
public class DungeonInfo
{
    public DungeonRegistry.eDungeons Dungeon;
    public string Label;
    public List<string> PrimaryLabels, SecondaryLabels, TertiaryLabels, QuaternaryLabels;
    public float Scale;
    public List<EnemyGroup> Groups;
    public EnemyGroup BossGroup;
    public List<string> ExtraNames;
    /// <summary>
    /// The field initializer allocates this array before the constructor body runs, which lets the
    /// constructor write both offsets by index.
    /// </summary>
    public float[] Offsets = new float[2];

    public DungeonInfo(DungeonRegistry.eDungeons inName, int scale, int xPos, int yPos)
    {
        Dungeon = inName;
        Label = string.Empty;
        // Scale and both offsets pass through PercentToClampedFloat, so the raw ints are stored
        // only in converted, clamped form.
        Scale = Globals.PercentToClampedFloat(scale);
        Offsets[0] = Globals.PercentToClampedFloat(xPos);
        Offsets[1] = Globals.PercentToClampedFloat(yPos);

        Groups = new List<EnemyGroup>();
        PrimaryLabels = new List<string>();
        SecondaryLabels = new List<string>();
        TertiaryLabels = new List<string>();
        QuaternaryLabels = new List<string>();

        BossGroup = new EnemyGroup();

        // The three None slots exist so that the index assignment in the scan below can write any
        // slot. A slot with no matching boss stays None.
        for (int x = 0; x < 3; x++){ BossGroup.Members.Add(MonsterDatabase.MonsterId.None); }
  
        // Walks monster ID values 0 through 136 and checks each one by its enum name, not by its
        // numeric value.
        for (int enumLoop = 0; enumLoop < 137; enumLoop++)
        {
            string nextEt = ((MonsterDatabase.MonsterId)enumLoop).ToString();
            // A name matches if it starts with the dungeon's enum name and contains "_Boss_". The
            // dungeon name alone chooses the candidates, so the order of bosses in MonsterId does
            // not matter except for ties.
            if (nextEt.StartsWith(Dungeon.ToString()) && nextEt.Contains("_Boss_"))
            {
                // Slot choice: a plain boss name goes to slot 0, a name with "_CT_" to slot 1, and
                // a name with "_BK_" to slot 2. The "_BK_" test runs last, so a name containing
                // both tags lands in slot 2.
                int socketIndex = 0;
                if (nextEt.Contains("_CT_"))
                    socketIndex = 1;
                if (nextEt.Contains("_BK_"))
                    socketIndex = 2;

                // If two names map to the same slot, the one with the higher enum value wins,
                // because the later assignment overwrites the earlier one.
                BossGroup.Members[socketIndex] = (MonsterDatabase.MonsterId)enumLoop;
            }
        }
    }
}

/// <summary>
/// Holds monster IDs in order. Index positions carry meaning where callers rely on them, such as
/// the three boss slots and the three summoned members.
/// </summary>
public class EnemyGroup
{
    public List<MonsterDatabase.MonsterId> Members;
    public EnemyGroup() { Members = new List<MonsterDatabase.MonsterId>(); }
    /// <summary>
    /// Copies the array's elements into a new list in order, so later changes to the array do not
    /// affect Members. Passing null throws when foreach reaches it.
    /// </summary>
    public EnemyGroup(MonsterDatabase.MonsterId[] inHead) 
    { 
        Members = new List<MonsterDatabase.MonsterId>();
        foreach (var item in inHead) { Members.Add(item); }
    }
};
