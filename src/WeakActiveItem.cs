/// <summary>
/// An active item with a charge counter, always built with durability 1 at the Weak graphical
/// level.
/// </summary>
public class WeakActiveItem : ActiveItem
{
    #region Fields
    public int Charges;
    #endregion


    #region CONSTRUCTOR
    public WeakActiveItem(ItemActiveDatabase.eItemActiveClasses classItemActive)
        : base(classItemActive, 1f, ItemActive.eItemActiveGraphicalLevels.Weak)
    {
        this.Charges = 0;
    }

    /// <summary>
    /// The class comes from the caller. Saves of format version 12 or later store Charges obscured,
    /// and older saves store it plain.
    /// </summary>
    public WeakActiveItem(ItemActiveDatabase.eItemActiveClasses classItemActive, EncryptedBinaryReader saveData)
        : this(classItemActive)
    {
        if (saveData.formatVersion >= 12)
            this.Charges = saveData.ReadObscuredInt();
        else
            this.Charges = saveData.ReadInt();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Writes only Charges, which is all the loading constructor reads.
    /// </summary>
    public override void Serialize(EncryptedFileWriter op)
    {
        op.Write(this.Charges);
    }

    #endregion
}
