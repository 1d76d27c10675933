/*
 * Reads per-dungeon item-drop weight tables from an encrypted initialisation stream and stores
 * them in a static list indexed by eDungeons, which GetDropTable returns directly. The enums below
 * set each weight array's length and meaning: entry i of an array belongs to enum value i, because
 * DungeonDropTable casts picked indices straight to these enums. LoadDropTables must run before
 * GetDropTable.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropTableRegistry
{
    static List<DungeonDropTable> gUAchievements;

    public static DungeonDropTable GetDropTable(
        DungeonRegistry.eDungeons agDungeons )
    {
        return gUAchievements[ (int)agDungeons ];
    }

    public static void LoadDropTables( EncryptedBinaryReader Initialisation )
    {
        gUAchievements =
            new List<DungeonDropTable>();

        // Filling every slot with null first lets each record be assigned by its parsed dungeon
        // rather than by its read order.
        for( int ii = 0; ii < (int)DungeonRegistry.eDungeons.COUNT; ii++ )
        {
            gUAchievements.Add( null );
        }

        for( int ii = 0; ii < (int)DungeonRegistry.eDungeons.COUNT; ii++ )
        {
            // Each record starts with a dungeon name, and the entry lands at that dungeon's index,
            // so a repeated name overwrites the earlier record and leaves another slot null.
            DungeonRegistry.eDungeons lvDungeon =
                Globals.ParseEnum<DungeonRegistry.eDungeons>( Initialisation.ReadString() );
            DungeonDropTable lvUAchievements =
                new DungeonDropTable( lvDungeon );

            // Six arrays follow in this fixed order, with lengths 4, 2, 5, 5, 4 and 4, for 24 ints
            // per record, so changing an enum's member count changes the stream layout.
            lvUAchievements.ActiveTypeChances = ReadChances(
                Initialisation,
                (int)
                ActiveItemType
                .COUNT );
            lvUAchievements.ActiveBonusChances =
                ReadChances( Initialisation, 2 );
            lvUAchievements.ActiveElementChances =
                ReadChances( Initialisation,
                    (int)
                    ActiveElement.COUNT );
            lvUAchievements.SpellElementChances =
                ReadChances( Initialisation,
                    (int)
                    ActiveElement.COUNT );
            lvUAchievements.PassiveTypeChances = ReadChances(
                Initialisation,
                (int)
                PassiveItemType.COUNT
                );
            lvUAchievements.PassiveElementChances =
                ReadChances( Initialisation,
                    (int)
                    PassiveElement.COUNT
                    );
            gUAchievements[ (int)lvDungeon ] = lvUAchievements;
        }
    }

    private static int[] ReadChances(
        EncryptedBinaryReader Initialisation,
        int count )
    {
        int[] a = new int[ count ];
        for( int b = 0; b < count; b++ )
        {
            a[ b ] = Initialisation.ReadInt();
        }
        return a;
    }

    public enum ActiveItemType
    {
        None,
        Weapon,
        Spell,
        Prayer,
        COUNT
    }

    public enum PassiveElement
    {
        Phoenix,
        Griffon,
        Wyrm,
        Leviathan,
        COUNT
    }

    public enum ActiveElement
    {
        Phoenix,
        Griffon,
        Wyrm,
        Leviathan,
        Neutral,
        COUNT
    }

    public enum eDropOptionsWeaponType
    {
        eDropPhysical,
        eDropMagical,
        COUNT
    }

    public enum PassiveItemType
    {
        None,
        Body,
        Head,
        Trinket,
        COUNT
    }
}
