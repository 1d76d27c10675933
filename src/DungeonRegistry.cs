/*
 * Keeps dungeon definitions, loaded once from an encrypted initialisation stream, in a static list
 * indexed by eDungeons, and answers lookups by enum value. LoadDungeons must run before GetDungeon
 * or GetDungeonName, because the list is null until then. The eDungeons enum also sizes and
 * indexes the drop tables in DropTableRegistry.
 */
using Extensions;
using System.Collections.Generic;
using System.Linq;

public class DungeonRegistry
{
    public enum eDungeons
    {
        AncientTemple,
        ArcaneArmory,
        CyclopeanPyramid,
        GoblinOutpost,
        HauntedMansion,
        OldVolcano,
        TheBoneyard,
        DevilsReef,
        Overland,
        BytingWoods, 
        Meteorite,
        Space,
        StormyPeaks,
        SunkenCity,
        COUNT
    }

    static List<DungeonInfo> gvDungeons = null;
    public static DungeonInfo GetDungeon( eDungeons agDungeons )
    {
        return gvDungeons[ (int)agDungeons ];
    }

    /// <summary>
    /// Searches the entries in order instead of indexing, and returns "Unknown" when no entry has a
    /// matching Dungeon.
    /// </summary>
    public static string GetDungeonName( eDungeons agDungeons )
    {
        foreach( DungeonInfo lvDungeonDesc in gvDungeons )
        {
            if( lvDungeonDesc.Dungeon == agDungeons )
            {
                return lvDungeonDesc.Label;
            }
        }

        return "Unknown";
    }

    public static bool IsSpecialDungeon( eDungeons agDungeons )
    {
        return ( agDungeons == eDungeons.CyclopeanPyramid
                || agDungeons == eDungeons.Meteorite
                || agDungeons == eDungeons.Space );
    }

    public static void LoadDungeons( EncryptedBinaryReader Initialisation )
    {
        gvDungeons = new List<DungeonInfo>();

        for( int ii = 0; ii < (int)eDungeons.COUNT; ++ii )
        {
            gvDungeons.Add( null );
        }

        for( int ii = 0; ii < (int)eDungeons.COUNT; ++ii )
        {
            eDungeons lvDungeon = Globals.ParseEnum<eDungeons>( Initialisation.ReadString() );
            // Each record is laid out as a dungeon name, three ints passed to the DungeonInfo
            // constructor, a localized label, four string lists and localized extra names.
            DungeonInfo lvDungeonDesc = new DungeonInfo( lvDungeon, Initialisation.ReadInt(), Initialisation.ReadInt(), Initialisation.ReadInt() ); 
            lvDungeonDesc.Label = SaveManager.ReadLocalizedString( Initialisation );
            lvDungeonDesc.PrimaryLabels = Initialisation.ReadStringList();
            lvDungeonDesc.SecondaryLabels = Initialisation.ReadStringList();
            lvDungeonDesc.TertiaryLabels = Initialisation.ReadStringList();
            lvDungeonDesc.QuaternaryLabels = Initialisation.ReadStringList();
            lvDungeonDesc.ExtraNames = SaveManager.ReadLocalizedStrings( Initialisation );
            
            // Overland records end at that point; every other dungeon also carries 12 monster
            // groups of three names each.
            if( lvDungeon != eDungeons.Overland )
            {
                // Names in the stream are relative: for SunkenCity, an entry X is parsed as the
                // MonsterId SunkenCity_X.
                string lvMonsterPrefix = lvDungeon.ToString() + "_";

                for( int jj = 0; jj < 12; ++jj )
                {
                    // Only the first three entries of each list are used, so a list with fewer
                    // than three entries makes the indexer throw.
                    List<string> lvMonsterGroup = Initialisation.ReadStringList();

                    lvDungeonDesc.Groups.Add( new EnemyGroup() );

                    GeneralExtensions.Last( lvDungeonDesc.Groups ).Members.Add( Globals.ParseEnum<MonsterDatabase.MonsterId>( lvMonsterPrefix + lvMonsterGroup[ 0 ] ) );
                    GeneralExtensions.Last( lvDungeonDesc.Groups ).Members.Add( Globals.ParseEnum<MonsterDatabase.MonsterId>( lvMonsterPrefix + lvMonsterGroup[ 1 ] ) );
                    GeneralExtensions.Last( lvDungeonDesc.Groups ).Members.Add( Globals.ParseEnum<MonsterDatabase.MonsterId>( lvMonsterPrefix + lvMonsterGroup[ 2 ] ) );
                }
            }

            gvDungeons[ (int)lvDungeon ] = lvDungeonDesc;
        }

        // A missing or repeated dungeon name leaves a slot null, and this check reports it through
        // Debug.Assert, which only acts in builds with DEBUG defined.
        for( int ii = 0; ii < (int)eDungeons.COUNT; ++ii )
        {
            if( gvDungeons[ ii ] == null )
            {
                System.Diagnostics.Debug.Assert( false );
            }
        }
    }
}
