/*
 * Keeps one static table of NPC profiles indexed by NpcKind, filled by LoadProfiles from an
 * EncryptedBinaryReader and then looked up by kind or by place. Each profile carries a name,
 * gender and place, localized greeting, farewell and response lists, and a list of quest records
 * numbered from 1 with dungeons, rewards and other text lists. LoadProfiles must run before
 * GetProfile or FindProfileByPlace, since both read the static list it creates.
 */
using System.Collections.Generic;

public class NpcProfile
{
    public NpcRegistry.NpcKind Kind;
    public string Name;
    public string Place;
    public eGender Gender;
    public List<string> Greetings;
    public List<string> Farewells;
    public List<List<string>> Responses;
    private List<DungeonInfo2> quests;

    public NpcProfile(NpcRegistry.NpcKind kindArgument, string nameArgument, eGender genderArgument, string placeArgument)
    {
        Kind = kindArgument;
        Place = placeArgument;
        Name = nameArgument;
        Gender = genderArgument;
        quests = new List<DungeonInfo2>();
    }

    /// <summary>
    /// With a specific campaign, the place must equal the campaign prefix followed by the enum's
    /// int value plus one, so a campaign whose value is 1 needs "Campaign2". With the default
    /// COUNT, any place starting with "Campaign" matches.
    /// </summary>
    public bool IsInCampaign(CampaignSave.eCampaigns campaign = CampaignSave.eCampaigns.COUNT)
    {
        if (campaign < CampaignSave.eCampaigns.COUNT)
        {
            int campaignNum = (int)campaign;
            return Place == NpcRegistry.CampaignPlace + (campaignNum + 1);
        }
        return Place.StartsWith(NpcRegistry.CampaignPlace);
    }
    public void AddQuest(DungeonInfo2 questArgument)
    {
        quests.Add(questArgument);
    }
    /// <summary>
    /// Returns true when the quest list is not empty.
    /// </summary>
    public bool HasQuests()
    {
        return !Extensions.GeneralExtensions.IsEmpty<DungeonInfo2>(quests);
    }
    /// <summary>
    /// The index is 1-based, matching the numbers LoadProfiles gives quests: GetQuest(1) returns
    /// the first stored quest.
    /// </summary>
    public DungeonInfo2 GetQuest(int index)
    {
        return quests[index - 1];
    }
}

public static class NpcRegistry
{
    private static List<NpcProfile> profiles;

    public static readonly string CampaignPlace = "Campaign";
    public static readonly string TemplePlace = "Temple";
    public static readonly string LibraryPlace = "Library";
    public static readonly string TavernPlace = "Tavern";
    public static readonly string BlacksmithPlace = "Blacksmith";

    public static NpcProfile GetProfile(NpcKind kindArgument)
    {
        return profiles[(int)kindArgument];
    }
    /// <summary>
    /// Linear scan that returns the first profile whose place matches exactly, or null when none
    /// does.
    /// </summary>
    public static NpcProfile FindProfileByPlace(string place)
    {
        foreach (NpcProfile profile in profiles)
        {
            if (profile.Place == place) return profile;
        }
        return null;
    }
    /// <summary>
    /// Pre-fills COUNT null slots so each profile lands at its kind's index, whatever order the
    /// records arrive in. A kind read twice keeps the later record, and a kind never read stays
    /// null. Exactly 19 records are read, the same as NpcKind.COUNT.
    /// </summary>
    public static void LoadProfiles(EncryptedBinaryReader dataStream)
    {
        profiles = new List<NpcProfile>();
        for (int i = 0; i < (int)NpcKind.COUNT; i++)
        {
            profiles.Add(null);
        }

        for (int count = 0; count < 19; count++)
        {
            NpcKind kind = Globals.ParseEnum<NpcKind>(dataStream.ReadString());
            // Arguments are evaluated left to right, so the stream order is name, then gender,
            // then place.
            NpcProfile profile = new NpcProfile(kind,
                dataStream.ReadString(), dataStream.ReadEnum<eGender>(), dataStream.ReadString());

            profile.Greetings = SaveManager.ReadLocalizedStrings(dataStream);
            profile.Farewells = SaveManager.ReadLocalizedStrings(dataStream);

            //Reads two dimensional lists of strings (List<List<string>>)
            profile.Responses = new List<List<string>>();
            // A count comes first, then that many localized string lists, one per response group.
            for (int count2 = dataStream.ReadInt(), count3 = 0; count3 < count2; count3++)
            {
                profile.Responses.Add(SaveManager.ReadLocalizedStrings(dataStream));
            }

            // Only the first quest record carries a dungeon name list, and every later quest of
            // the same profile is given those same names. With a quest count of zero nothing is
            // read here.
            List<string> dungeonsForQuest = null;
            for (int count4 = dataStream.ReadInt(), loopControlVar = 0; loopControlVar < count4; loopControlVar++)
            {
                // Quests are numbered from 1 in read order. The number is followed in the stream
                // by a localized string and a string list.
                DungeonInfo2 quest = new DungeonInfo2(
                    loopControlVar + 1,
                    SaveManager.ReadLocalizedString(dataStream),
                    dataStream.ReadStringList());

                if (loopControlVar == 0) dungeonsForQuest = dataStream.ReadStringList();

                quest.Dungeons = new List<DungeonRegistry.eDungeons>();
                foreach (string dungeon in dungeonsForQuest)
                {
                    quest.Dungeons.Add(Globals.ParseEnum<DungeonRegistry.eDungeons>(dungeon));
                }

                // The five localized lists are read in this fixed order after the dungeon names.
                quest.Rewards = SaveManager.ReadLocalizedStrings(dataStream);
                quest.Encounters = SaveManager.ReadLocalizedStrings(dataStream);
                quest.Events = SaveManager.ReadLocalizedStrings(dataStream);
                quest.Hazards = SaveManager.ReadLocalizedStrings(dataStream);
                quest.Notes = SaveManager.ReadLocalizedStrings(dataStream);

                profile.AddQuest(quest);
            }

            profiles[(int)kind] = profile;
        }
    }

    public enum NpcKind
    {
        TemplePriest = 0,
        LibraryLibrarian = 1,
        TavernBarkeeper = 2,
        Blacksmith = 3,
        NakedSignMan = 4,
        WiseMan = 5,
        CatHead = 6,
        OldPirate = 7,
        Elephant = 8,
        LittleGirl = 9,
        OldHag = 10,
        Ranger = 11,
        SapphireLady = 12,
        ShroomDwarf = 13,
        AngelGirl = 14,
        ComicGuy = 15,
        CrazyDwarf = 16,
        FireMage = 17,
        GreyWoman = 18,
        COUNT = 19,
    }
}
