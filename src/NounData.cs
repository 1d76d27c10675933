/*
 * Loads the word tables for generated phrases from an encrypted binary stream into static lists
 * shared program-wide. The stream is read strictly in sequence, each section preceded by an int
 * count: raw rows, heroes, villains, templates, then noun forms and names per group.
 * PhraseTemplate indexes the noun lists directly, so Load must finish before any expansion.
 */
using System.Collections.Generic;

public class NounData {
    /// <summary>
    /// Group values double as indices into the per-group lists, and COUNT is only the loop bound,
    /// so any new group must sit before it.
    /// </summary>
    public enum eNounGroups {
        NounFood = 0,
        NounAnimal = 1,
        NounAbstract = 2,
        NounPlace = 3,
        NounObject = 4,
        COUNT = 5
    }

    public static List<List<string>> RawRows;
    public static List<HeroAttributeEntry> Heroes;
    public static List<HeroAttributeEntry> Villains;
    public static List<PhraseTemplate> Templates;
    public static List<List<NounForms>> NounFormsByGroup;
    public static List<List<string>> NounNamesByGroup;
    public static readonly int FormatVersion = 1;

    /// <summary>
    /// Each call builds fresh lists, so data from an earlier load is replaced, not merged.
    /// </summary>
    public static void Load( EncryptedBinaryReader reader ) {
        RawRows = new List<List<string>>();
        int count = reader.ReadInt();

        for ( int index = 0; index < count; index++ ) {
            RawRows.Add( SaveManager.ReadLocalizedStrings( reader ) );
        }

        Heroes = new List<HeroAttributeEntry>();
        count = reader.ReadInt();

        for ( int index = 0; index < count; index++ ) {
            Heroes.Add( 
                new HeroAttributeEntry( 
                    reader.ReadEnum<eHeroAttributes>(), 
                    SaveManager.ReadLocalizedString( reader ) ) );
        }

        Villains = new List<HeroAttributeEntry>();
        count = reader.ReadInt();

        for ( int index = 0; index < count; index++ ) {
            Villains.Add(
                new HeroAttributeEntry(
                    reader.ReadEnum<eHeroAttributes>(),
                    SaveManager.ReadLocalizedString( reader ) ) );
        }

        Templates = new List<PhraseTemplate>();
        count = reader.ReadInt();

        for ( int index = 0; index < count; index++ ) {
            Templates.Add( new PhraseTemplate( SaveManager.ReadLocalizedString( reader ) ) );
        }

        NounFormsByGroup = new List<List<NounForms>>();

        // Noun forms come as one counted block per group, in enum order from NounFood to
        // NounObject.
        for ( eNounGroups group = eNounGroups.NounFood; group < eNounGroups.COUNT; group++ ) {
            NounFormsByGroup.Add( new List<NounForms>() );
            count = reader.ReadInt();

            for ( int index = 0; index < count; index++ ) {
                NounFormsByGroup[ ( int )group ].Add( new NounForms( SaveManager.ReadLocalizedStrings( reader ) ) );
            }
        }

        NounNamesByGroup = new List<List<string>>();

        for ( eNounGroups group = eNounGroups.NounFood; group < eNounGroups.COUNT; group++ ) {
            NounNamesByGroup.Add( new List<string>() );

            // NounAbstract has no stored count, so its list stays empty. It is still added so that
            // list positions keep matching enum values.
            if ( group != eNounGroups.NounAbstract ) {
                count = reader.ReadInt();

                for ( int index = 0; index < count; index++ ) {
                    NounNamesByGroup[ ( int )group ].Add( SaveManager.ReadLocalizedString( reader ) );
                }
            }
        }
    }
}
