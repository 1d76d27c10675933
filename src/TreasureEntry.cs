/// <summary>
/// Stores a treasure's type and level, with text fields filled later by the loader.
/// </summary>
public class TreasureEntry {
  public TreasureTable.eTreasureTypes Type;
  public int Level;
  public string Name;
  public string Description;
  public string Icon;
  public TreasureEntry(TreasureTable.eTreasureTypes type, int level) {
    Type = type;
    Level = level;
  }
}
