/// <summary>
/// Groups treasure entries into one list per stat type (STR, DEX, INT, FAI), loaded from a
/// count-prefixed stream of records.
/// </summary>
public class TreasureTable {
  public enum eTreasureTypes {
    STR,
    DEX,
    INT,
    FAI,
    COUNT
  }
  private static System.Collections.Generic.List<System.Collections.Generic.List<TreasureEntry>> treasures = null;
  public static TreasureEntry GetTreasure(TreasureTable.eTreasureTypes type, int level) {
    // Looks up by position, so level 1 maps to index 0. This works only if the file lists each
    // type's entries in level order with no gaps.
    return treasures[(int)type][level - 1];
  }
  public static TreasureEntry GetRandomTreasure(TreasureTable.eTreasureTypes type) {
    return Extensions.GeneralExtensions.PickRandom<TreasureEntry>(treasures[(int)type]);
  }
  public static void Load(EncryptedBinaryReader reader) {
    treasures = new System.Collections.Generic.List<System.Collections.Generic.List<TreasureEntry>>();
    // Four lists, one for each type before COUNT. A type value read outside 0–3 would have no
    // list.
    for (int i = 0; i < 4; i++) {
      treasures.Add(new System.Collections.Generic.List<TreasureEntry>());
    }
    int count = reader.ReadInt();
    for (int j = 0; j < count; j++) {
      TreasureTable.eTreasureTypes type = (TreasureTable.eTreasureTypes)reader.ReadInt();
      int level = reader.ReadInt();
      TreasureEntry item = new TreasureEntry(type, level);
      item.Name = SaveManager.ReadLocalizedString(reader);
      item.Description = SaveManager.ReadLocalizedString(reader);
      item.Icon = SaveManager.ReadLocalizedString(reader);
      // Entries are appended in file order within their type's list.
      treasures[(int)type].Add(item);
    }
  }
}
