/// <summary>
/// Holds one dungeon's drop weights and turns them into random item rolls. Each roll picks an index
/// from a weight array through RandomUtil.RandomWeightedIndex and casts it to a DropTableRegistry
/// enum, so array position i stands for enum value i. TryGetActiveItem first picks a type and then,
/// depending on that type, an element and a bonus flag; TryGetPassiveItem picks a type and then an
/// element. Both return false when no item drops and write their results only through the ref
/// arguments, and the two private converters map drop-table elements onto eElements.
/// </summary>
public class DungeonDropTable
{
    public DungeonRegistry.eDungeons Dungeon;

    public int[] ActiveTypeChances;

    public int[] ActiveBonusChances;

    public int[] ActiveElementChances;

    public int[] SpellElementChances;

    public int[] PassiveTypeChances;

    public int[] PassiveElementChances;

    public DungeonDropTable( DungeonRegistry.eDungeons agDungeon )
    {
        Dungeon = agDungeon;
    }

    public bool TryGetActiveItem(
        ref eItemActiveTypes agItemType,
        ref eElements agElement,
        ref bool agBonus )
    {
        // Index 0 means no drop, 1 a weapon, 2 a spell and 3 a prayer, matching the order of
        // ActiveItemType.
        DropTableRegistry.ActiveItemType InvType =
            (DropTableRegistry.ActiveItemType)RandomUtil.RandomWeightedIndex( ActiveTypeChances );

        switch( InvType )
        {
            case DropTableRegistry.ActiveItemType.None:
                // When nothing drops, the ref arguments keep whatever values the caller passed in.
                return false;

            case DropTableRegistry.ActiveItemType.Weapon:
                {
                    agItemType = eItemActiveTypes.Weapon;
                    agElement =
                        fActiveDropElementToElementType(
                            (DropTableRegistry.ActiveElement)RandomUtil.RandomWeightedIndex( ActiveElementChances ) );
                    // ActiveBonusChances has two entries, and the bonus is set only when index 1
                    // is picked.
                    agBonus =
                        ( RandomUtil.RandomWeightedIndex( ActiveBonusChances ) == 1 );
                }
                break;

            case DropTableRegistry.ActiveItemType.Spell:
                {
                    agItemType = eItemActiveTypes.Spell;
                    agElement =
                        fActiveDropElementToElementType(
                            (DropTableRegistry.ActiveElement)RandomUtil.RandomWeightedIndex( SpellElementChances ) );
                    // Spells draw their element from their own array and never carry a bonus.
                    agBonus = false;
                }
                break;

            case DropTableRegistry.ActiveItemType.Prayer:
                {
                    agItemType = eItemActiveTypes.Prayer;
                    // Prayers skip both the element and bonus arrays and are always Neutral.
                    agElement = eElements.Neutral;
                    agBonus = false;
                }
                break;
        }

        return true;
    }

    public bool TryGetPassiveItem(
        ref eItemPassiveTypes agItemType,
        ref eElements agElement )
    {
        DropTableRegistry.PassiveItemType InvType =
            (DropTableRegistry.PassiveItemType)RandomUtil.RandomWeightedIndex( PassiveTypeChances );

        switch( InvType )
        {
            case DropTableRegistry.PassiveItemType.None:
                return false;

            case DropTableRegistry.PassiveItemType.Body:
                agItemType = eItemPassiveTypes.Body;
                break;

            case DropTableRegistry.PassiveItemType.Head:
                agItemType = eItemPassiveTypes.Head;
                break;

            case DropTableRegistry.PassiveItemType.Trinket:
                agItemType = eItemPassiveTypes.Trinket;
                break;
        }

        // Every passive type that got past None draws its element from the same
        // PassiveElementChances array.
        agElement =
            fPassiveDropElementToElementType(
                (DropTableRegistry.PassiveElement)RandomUtil.RandomWeightedIndex( PassiveElementChances ) );

        return true;
    }

    eElements fActiveDropElementToElementType( DropTableRegistry.ActiveElement ElementType )
    {
        switch( ElementType )
        {
            case DropTableRegistry.ActiveElement.Phoenix:
                return eElements.Phoenix;

            case DropTableRegistry.ActiveElement.Griffon:
                return eElements.Griffon;

            case DropTableRegistry.ActiveElement.Wyrm:
                return eElements.Wyrm;

            case DropTableRegistry.ActiveElement.Leviathan:
                return eElements.Leviathan;

            case DropTableRegistry.ActiveElement.Neutral:
                return eElements.Neutral;
        }

        // Any value outside the five listed cases, such as COUNT, falls back to Neutral.
        return eElements.Neutral;
    }

    eElements fPassiveDropElementToElementType( DropTableRegistry.PassiveElement ElementType )
    {
        switch( ElementType )
        {
            case DropTableRegistry.PassiveElement.Phoenix:
                return eElements.Phoenix;

            case DropTableRegistry.PassiveElement.Griffon:
                return eElements.Griffon;

            case DropTableRegistry.PassiveElement.Wyrm:
                return eElements.Wyrm;

            case DropTableRegistry.PassiveElement.Leviathan:
                return eElements.Leviathan;
        }

        // PassiveElement has no Neutral member, so Neutral can come only from this fallback.
        return eElements.Neutral;
    }

    /// <summary>
    /// Reads all six arrays, so it needs a table filled by LoadDropTables; a null array would throw
    /// when its Length is read.
    /// </summary>
    public void ValidateChances()
    {
        fDebugAchievementList( ActiveTypeChances );
        fDebugAchievementList( ActiveBonusChances );
        fDebugAchievementList( ActiveElementChances );
        fDebugAchievementList( SpellElementChances );
        fDebugAchievementList( PassiveTypeChances );
        fDebugAchievementList( PassiveElementChances );
    }

    void fDebugAchievementList( int[] agChances )
    {
        int Total = 0;
        for( int i = 0; i < agChances.Length; i++ )
        {
            Total = Total + agChances[ i ];
        }
    }
}
