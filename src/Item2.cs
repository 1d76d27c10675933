/// <summary>
/// Base class for stored items. Each concrete kind writes itself through Serialize, and Load reads
/// a leading type tag and hands the rest of the stream to the matching subclass constructor.
/// </summary>
public abstract class Item2
{
    public ActiveItem activeItem;
    public PassiveItem passiveItem;
    public Potion potion;
    public eItemTypes itemType;
    public float value;
	public Item.eItemPossessionStates possessionState;
	public int[] parameters;

    public abstract string GetText(bool showHeroClassIfShapeShifter = false);

    public abstract void Serialize(EncryptedFileWriter endOfYearData);

	public abstract bool IsUnique();

	protected static readonly int NullValue = -1;

	public static Item2 Load(EncryptedBinaryReader endOfYearData)
    {
        eItemTypes itemType = endOfYearData.ReadEnum<eItemTypes>();

        switch (itemType)
        {
            case eItemTypes.Active:
                return new ActiveItem(endOfYearData);
            case eItemTypes.Passive:
                return new PassiveItem(endOfYearData);
            case eItemTypes.Potion:
                return new Potion(endOfYearData);
        }

        // Any tag other than Active, Passive or Potion returns null.
        return null;
    }
}
