/*
 * Loads status-effect definitions (level, localized name and description) from an encrypted
 * initialisation stream into a static list indexed by the eStatusEffects value, and serves lookups
 * from it. LoadStatusEffects must run before any lookup, since the list starts null.
 */
using System.Collections.Generic;

public class StatusEffectData
{
    public eStatusEffects Effect;
    public int Level;
    public string Name;
    public string Description;

    public StatusEffectData( eStatusEffects agStatusEffect )
    {
        Effect = agStatusEffect;
    }
}

public static class StatusEffectRegistry
{
    /// <summary>
    /// Null until LoadStatusEffects runs; after that it holds 17 slots, with slot 0 left null.
    /// </summary>
    static List<StatusEffectData> gvStatusEffects = null;

    public static StatusEffectData GetStatusEffect( eStatusEffects agStatusEffect )
    {
        return gvStatusEffects[ (int)agStatusEffect ];
    }

    public static string GetStatusEffectName( eStatusEffects agStatusEffect )
    {
        return GetStatusEffect( agStatusEffect ).Name;
    }

    public static void LoadStatusEffects( EncryptedBinaryReader Initialisation )
    {
        gvStatusEffects = new List<StatusEffectData>();

        for( int ii = 0; ii < 17; ++ii )
        {
            gvStatusEffects.Add( null );
        }

        // Records are read in fixed order for values 1 to 16, each as an int level followed by two
        // localized strings, so the stream must match that layout exactly.
        for( int ii = 1; ii < 17; ++ii )
        {
            StatusEffectData lvStatusEffectDesc = new StatusEffectData( (eStatusEffects)ii );

            lvStatusEffectDesc.Level = Initialisation.ReadInt();
            lvStatusEffectDesc.Name = SaveManager.ReadLocalizedString( Initialisation );
            lvStatusEffectDesc.Description = SaveManager.ReadLocalizedString( Initialisation );

            gvStatusEffects[ ii ] = lvStatusEffectDesc;
        }
    }
}
