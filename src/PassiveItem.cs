/// <summary>
/// Holds a passive item whose catalog entry for PassiveClass is cached in _Class_Passive. One of
/// its texts is chosen at random on creation and kept by index, so the name stays the same. The
/// loading constructor rebuilds the fields in the order Serialize writes them after the type tag.
/// It re-fetches the cached entry from the class rather than reading it from the save.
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
        this.itemType = eItemTypes.Passive;
        this.activeItem = null;
        this.passiveItem = this;
        this.potion = null;
        this.PassiveClass = classPassiveItem;
        this._Class_Passive = ItemPassiveCatalog.GetPassive(PassiveClass);
        this.value = durability;
        this.possessionState = Item.eItemPossessionStates.OwnedByPlayer;

        // A random index into Texts that is saved and restored, so the item keeps the same name
        // across loads.
        this._Text_Randomized = Extensions.GeneralExtensions.RandomIndex<string>(this.GetData().Texts);

        this.parameters = new int[1]{
            -1
        };
    }

    public PassiveItem(EncryptedBinaryReader saveData)
        : base()
    {
        this.itemType = eItemTypes.Passive;
        this.activeItem = null;
        this.passiveItem = this;
        this.potion = null;

        value = saveData.ReadObscuredFloat();
        possessionState = saveData.ReadEnum<Item.eItemPossessionStates>();
        this.parameters = new int[1]{
            -1
        };

        for (int i = 0; i < this.parameters.Length; i++)
        {
            this.parameters[i] = saveData.ReadInt();
        }

        PassiveClass = saveData.ReadEnum<ItemPassiveCatalog.eItemPassiveClasses>();
        // The cache must be filled here, since GetData and GetText read _Class_Passive without
        // looking it up again.
        _Class_Passive = ItemPassiveCatalog.GetPassive(PassiveClass);
        _Text_Randomized = saveData.ReadInt();

        // Negative ids mean no reference. Other ids resolve through ItemCatalog: armor for the
        // first reference, accessory for the second.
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
        op.Write(this.itemType);
        op.Write(this.value);
        op.Write(this.possessionState);

        for (int i = 0; i < this.parameters.Length; i++)
        {
            op.Write(parameters[i]);
        }

        op.Write(this.PassiveClass);
        op.Write(this._Text_Randomized);
        op.Write((PrimaryDungeon != null) ? PrimaryDungeon.Id : Item2.NullValue);
        op.Write((SecondaryDungeon != null) ? SecondaryDungeon.Id : Item2.NullValue);
    }

    public PassiveItemData GetData()
    {
        return (_Class_Passive);
    }

    public override string GetText(bool withGrammar = false)
    {
        // Clamps the stored index in place so it fits the current Texts list: index 4 with two
        // texts becomes 1. An empty list returns "?".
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
