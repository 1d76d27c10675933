/// <summary>
/// One passive item with a single slot. Its display text is one entry, picked at random, from its
/// catalog texts.
/// </summary>
public class PassiveItem : Item2
{
    #region Fields
    public ItemPassiveCatalog.eItemPassiveClasses PassiveClass;
    private int _Text_Randomized;
    public Hero2 PrimaryDungeon;
    public Enemy SecondaryDungeon;
    private PassiveItemData _Class_Passive;
    #endregion

    #region CONSTRUCTOR
    public PassiveItem(ItemPassiveCatalog.eItemPassiveClasses classPassiveItem, float durability)
        : base()
    {
        this._Item_Type = eItemTypes.Passive;
        this._Belongs_To_Actor = null;
        this._Belongs_To_Recipient = this;
        this._Item_Root = null;
        this.PassiveClass = classPassiveItem;
        // The catalog data is cached here, so GetData does not look it up on every call.
        this._Class_Passive = ItemPassiveCatalog.GetPassive(PassiveClass);
        this._Item_Durability = durability;
        this._Item_Possession_State = Item.eItemPossessionStates.OwnedByPlayer;

        // The random text index is chosen once at creation and saved, so the name stays the same
        // across loads.
        this._Text_Randomized = Extensions.GeneralExtensions.RandomIndex<string>(this.GetData().Texts);

        this._Item_Slots = new int[1]{
            -1
        };
    }

    /// <summary>
    /// This reads fields in the same order Serialize writes them, after the type tag.
    /// </summary>
    public PassiveItem(EncryptedBinaryReader saveData)
        : base()
    {
        this._Item_Type = eItemTypes.Passive;
        this._Belongs_To_Actor = null;
        this._Belongs_To_Recipient = this;
        this._Item_Root = null;

        _Item_Durability = saveData.ReadObscuredFloat();
        _Item_Possession_State = saveData.ReadEnum<Item.eItemPossessionStates>();
        this._Item_Slots = new int[1]{
            -1
        };

        for (int i = 0; i < this._Item_Slots.Length; i++)
        {
            this._Item_Slots[i] = saveData.ReadInt();
        }

        PassiveClass = saveData.ReadEnum<ItemPassiveCatalog.eItemPassiveClasses>();
        _Class_Passive = ItemPassiveCatalog.GetPassive(PassiveClass);
        _Text_Randomized = saveData.ReadInt();

        // A negative index stands for a reference that was null when saved.
        int primaryIndex = saveData.ReadInt();
        if (primaryIndex >= 0)
            PrimaryDungeon = ItemCatalog.FindPassiveArmor(primaryIndex);
        else
            PrimaryDungeon = null;

        int secondaryIndex = saveData.ReadInt();
        if (secondaryIndex >= 0)
            SecondaryDungeon = ItemCatalog.FindPassiveAccessory(secondaryIndex);
        else
            SecondaryDungeon = null;
    }

    #endregion

    #region Methods

    public override void Serialize(EncryptedFileWriter op)
    {
        op.Write(this._Item_Type);
        op.Write(this._Item_Durability);
        op.Write(this._Item_Possession_State);

        for (int i = 0; i < this._Item_Slots.Length; i++)
        {
            op.Write(_Item_Slots[i]);
        }

        op.Write(this.PassiveClass);
        op.Write(this._Text_Randomized);
        op.Write((PrimaryDungeon != null) ? PrimaryDungeon.Id : Item2.ErrorSaveData);
        op.Write((SecondaryDungeon != null) ? SecondaryDungeon.Id : Item2.ErrorSaveData);
    }

    public PassiveItemData GetData()
    {
        return (_Class_Passive);
    }

    public override string GetText(bool withGrammar = false)
    {
        // The saved index is clamped so that a shorter text list after loading still gives a valid
        // entry.
        _Text_Randomized = Globals.ClampInt(_Text_Randomized, 0, GetData().Texts.Count - 1);

        if (Extensions.GeneralExtensions.IsEmpty<string>(GetData().Texts))
            return "?";

        return (GetData().Texts[_Text_Randomized]);
    }

    public eItemPassiveTypes GetPassiveType()
    {
        return (ItemPassiveCatalog.GetPassiveType(PassiveClass));
    }

    public override bool IsUnique() { return ItemPassiveCatalog.IsUnique(PassiveClass); }

    #endregion
}
