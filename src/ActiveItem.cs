/*
 * Represents an active item whose static data is looked up by ActiveClass in ItemActiveDatabase.
 * Per-instance state lives on the object: durability in value, possession state, three parameters,
 * a stored level, a ranged flag, a weapon element and two optional references. One constructor
 * builds a fresh item, and the other rebuilds it from a save stream in the order Serialize writes
 * it, after the type tag. The typed Get...Data accessors cast the shared database entry. GetText,
 * GetDamageType and GetElement branch on GetActiveType to choose between that entry and the stored
 * weapon fields.
 */
using System;

public class ActiveItem : Item2
{
    #region Fields
    public ItemActiveDatabase.eItemActiveClasses ActiveClass;
    public ItemActive.eItemActiveGraphicalLevels GraphicalLevel;
    /// <summary>
    /// Index into the weapon's Notes list that GetText uses; GetText clamps it in place before
    /// reading.
    /// </summary>
    private int _Level_Stored;
    private bool _IsRanged;
    /// <summary>
    /// GetElement reports this only for weapons; every other type takes its element from database
    /// data or uses Neutral.
    /// </summary>
    private eElements _Element_Type_Weapon;
    public ItemRecord PrimaryDungeon;
    public Monster SecondaryDungeon;
    #endregion


    #region CONSTRUCTOR
    /// <summary>
    /// Creates a player-owned item with all parameters at -1; the level, ranged flag and element
    /// keep their default values until SetState is called.
    /// </summary>
    public ActiveItem(ItemActiveDatabase.eItemActiveClasses classItemActive, float durability, ItemActive.eItemActiveGraphicalLevels graphicsLevel)
        : base()
    {
        this.itemType = eItemTypes.Active;
        this.activeItem = this;
        this.passiveItem = null;
        this.potion = null;
        this.parameters = new int[3] { -1, -1, -1 };
        this.value = durability;
        this.possessionState = Item.eItemPossessionStates.OwnedByPlayer;

        this.ActiveClass = classItemActive;

        this.GraphicalLevel = graphicsLevel;
    }

    /// <summary>
    /// Field order here must mirror Serialize after its leading itemType, which this constructor
    /// does not read.
    /// </summary>
    public ActiveItem(EncryptedBinaryReader saveData)
        : base()
    {
        this.itemType = eItemTypes.Active;
        this.activeItem = this;
        this.passiveItem = null;
        this.potion = null;
        this.value = saveData.ReadObscuredFloat();
        this.possessionState = saveData.ReadEnum<Item.eItemPossessionStates>();
        this.parameters = new int[3] { -1, -1, -1 };

        for (int i = 0; i < this.parameters.Length; i++)
        {
            this.parameters[i] = saveData.ReadInt();
        }

        this.ActiveClass = saveData.ReadEnum<ItemActiveDatabase.eItemActiveClasses>();

        this.GraphicalLevel = saveData.ReadEnum<ItemActive.eItemActiveGraphicalLevels>();

        this._Level_Stored = saveData.ReadInt();
        this._IsRanged = saveData.ReadBool();
        this._Element_Type_Weapon = saveData.ReadEnum<eElements>();

        // A negative id restores a null reference; any non-negative id is resolved through
        // ItemCatalog.
        int primaryIndex = saveData.ReadInt();
        if (primaryIndex >= 0)
            this.PrimaryDungeon = ItemCatalog.FindWeaponSpec(primaryIndex);
        else
            this.PrimaryDungeon = null;

        int secondaryIndex = saveData.ReadInt();
        if (secondaryIndex >= 0)
            this.SecondaryDungeon = ItemCatalog.FindWeaponItem(secondaryIndex);
        else
            this.SecondaryDungeon = null;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Writes the type tag first, then the fields in the same order the loading constructor reads
    /// them; reordering either side shifts every later field.
    /// </summary>
    public override void Serialize(EncryptedFileWriter op)
    {
        op.Write(this.itemType);
        op.Write(this.value);
        op.Write(this.possessionState);

        for (int i = 0; i < this.parameters.Length; i++)
        {
            op.Write(parameters[i]);
        }

        op.Write(this.ActiveClass);

        op.Write(this.GraphicalLevel);

        op.Write(this._Level_Stored);
        op.Write(this._IsRanged);
        op.Write(this._Element_Type_Weapon);

        // A missing reference is written as NullValue, so the loader can turn it back into
        // null.
        op.Write((PrimaryDungeon != null) ? PrimaryDungeon.Id : Item2.NullValue);
        op.Write((SecondaryDungeon != null) ? SecondaryDungeon.Id : Item2.NullValue);
    }

    /// <summary>
    /// Values are stored unchecked; GetText clamps the level later when it is used.
    /// </summary>
    public void SetState(int level, bool isRanged, eElements element)
    {
        this._Level_Stored = level;
        this._IsRanged = isRanged;
        this._Element_Type_Weapon = element;
    }

    /// <summary>
    /// Every typed accessor below casts this shared entry, so calling one that does not match the
    /// class's data type throws InvalidCastException.
    /// </summary>
    public ItemBase GetData()
    {
        return (ItemActiveDatabase.GetActive(ActiveClass));
    }

    public ItemWithDescriptions GetTextData()
    {
        return ((ItemWithDescriptions)GetData());
    }

    public ElementalItem GetSpellData()
    {
        return ((ElementalItem)GetData());
    }

    public EffectItem GetPrayerData()
    {
        return ((EffectItem)GetData());
    }

    public ElementalDamageItem GetUniqueData()
    {
        return ((ElementalDamageItem)GetData());
    }

    public DamageItem GetSkillData()
    {
        return ((DamageItem)GetData());
    }

    public override string GetText(bool withGrammar = false)
    {
        // Weapons are named by level: with three Notes and a stored level of 5, the clamp sets the
        // level to 2 and Notes[2] is returned.
        if (GetActiveType() == eItemActiveTypes.Weapon)
        {
            try
            {
                _Level_Stored = Globals.ClampInt(_Level_Stored, 0, GetTextData().Notes.Count - 1);

                // Empty Notes yields "?", and any exception from the lookup or cast yields "Error"
                // instead of propagating.
                if (Extensions.GeneralExtensions.IsEmpty<string>(GetTextData().Notes))
                    return "?";
                else
                    return GetTextData().Notes[_Level_Stored];
            }
            catch (Exception)
            {
                return "Error";
            }
        }
        else
        {
            // Non-weapons must carry EffectItemBase data; unless grammar is requested, every
            // paragraph marker character is removed from the name.
            string name = ((EffectItemBase)GetData()).Text;
            if (!withGrammar)
                name = name.Replace(Globals.pCHAR_PARAGRAPH.ToString(), string.Empty);
            return (name);
        }
    }


    public eItemActiveTypes GetActiveType()
    {
        return (ItemActiveDatabase.GetActiveType(ActiveClass));
    }

    #endregion

    /// <summary>
    /// Ranged weapons count as magical and melee weapons as physical. Spells and prayers are
    /// magical, uniques and skills read their damage type from data, and any other type falls back
    /// to physical.
    /// </summary>
    public eDamageTypes GetDamageType()
    {
        switch (GetActiveType())
        {
            case eItemActiveTypes.Weapon:
                if (_IsRanged)
                    return eDamageTypes.Magical;
                else
                    return (eDamageTypes.Physical);

            case eItemActiveTypes.Spell:
            case eItemActiveTypes.Prayer:
                return (eDamageTypes.Magical);

            case eItemActiveTypes.Unique:
                return (GetUniqueData().DamageType);

            case eItemActiveTypes.Skill:
                return (GetSkillData().DamageType);

        }

        return (eDamageTypes.Physical);
    }

    /// <summary>
    /// Weapons use the element set by SetState or loaded from the save. Prayers and skills are
    /// neutral, and unlisted types default to neutral.
    /// </summary>
    public eElements GetElement()
    {
        switch (GetActiveType())
        {
            case eItemActiveTypes.Weapon:
                return (_Element_Type_Weapon);

            case eItemActiveTypes.Spell:
                return (GetSpellData().Element);

            case eItemActiveTypes.Prayer:
            case eItemActiveTypes.Skill:
                return (eElements.Neutral);

            case eItemActiveTypes.Unique:
                return (GetUniqueData().Element);

        }

        return (eElements.Neutral);
    }

    public override bool IsUnique() { return GetActiveType() == eItemActiveTypes.Unique; }
}
