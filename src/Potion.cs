/*
 * Stacks potions of one size as a single item whose count is Quantity. Names, descriptions and
 * value lines come from size-specific text keys formatted through FormatValue. Only the type tag,
 * size and quantity are saved, so the size constructor resets the other base fields on load.
 */
using System;

public class Potion : Item2
{
    #region Fields
    public ItemPotion.PotionSize Size;
    public int Quantity;
    #endregion


    #region CONSTRUCTOR
    public Potion(ItemPotion.PotionSize size)
        : base()
    {
        this.itemType = eItemTypes.Potion;
        this.activeItem = null;
        this.passiveItem = null;
        this.potion = this;
        this.parameters = new int[3] { -1, -1, -1 };
        this.value = 1;
        this.possessionState = Item.eItemPossessionStates.OwnedByPlayer;

        this.Size = size;
        this.Quantity = 0;
    }

    /// <summary>
    /// Size is read before the chained constructor runs, and that constructor sets Quantity to 0;
    /// the saved quantity is read next and replaces it.
    /// </summary>
    public Potion(EncryptedBinaryReader saveData)
        : this(saveData.ReadEnum<ItemPotion.PotionSize>())
    {
        this.Quantity = saveData.ReadInt();
    }

    #endregion

    #region Methods

    public override void Serialize(EncryptedFileWriter op)
    {
        op.Write(this.itemType);
        op.Write(this.Size);
        op.Write(this.Quantity);
    }

    public override bool IsUnique() { return false; }

    public override string GetText(bool withGrammar = false)
    {
        string name = string.Empty;

        if (Size == ItemPotion.PotionSize.Small)
            name = Extensions.GeneralExtensions.FormatValue(this, TextKey.Potion_Name_Small);
        else
            name = Extensions.GeneralExtensions.FormatValue(this, TextKey.Potion_Name_Big);

        // Appends the count: a quantity of 3 adds " x 3" after the name.
        name += " x " + Quantity.ToString();

        return (name);
    }


    public string GetDescription()
    {
        if (Size == ItemPotion.PotionSize.Small)
            return (Extensions.GeneralExtensions.FormatValue(this, TextKey.Potion_Description_Small));
        else
            return (Extensions.GeneralExtensions.FormatValue(this, TextKey.Potion_Description_Big));
    }

    public string GetValues()
    {
        string description = string.Empty;

        if (Size == ItemPotion.PotionSize.Small)
            description = Extensions.GeneralExtensions.FormatValue(this, TextKey.Potion_Values_Small);
        else
            description = Extensions.GeneralExtensions.FormatValue(this, TextKey.Potion_Values_Big);

        // Each * in the template becomes the potion's percentage, converted by FloatToPercent and
        // followed by %.
        description = description.Replace("*", Globals.FloatToPercent(GetPercentage()).ToString() + "%");

        return (description);
    }


    public float GetPercentage()
    {
        // The size's enum value is used as the index, so each size needs an entry in this table.
        return (GameBalance.CritChances[(int)Size]);
    }

    #endregion
}
