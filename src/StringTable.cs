/// <summary>
/// Holds all localized UI strings in a list indexed by TextKey, filled by Load from one data
/// stream. RaceName maps each race to its TextKey.
/// </summary>
public static class StringTable {
  private static System.Collections.Generic.List<string> strings = null;
  public static string Get(TextKey key) {
    // Only valid after Load has run, because the list is null until then.
    return strings[(int)key];
  }
  public static string RaceName(HeroDatabase.eRaces race) {
    switch (race) {
      case HeroDatabase.eRaces.Human: {
        return Get(TextKey.Race_Human);
      }
      case HeroDatabase.eRaces.Dwarf: {
        return Get(TextKey.Race_Dwarf);
      }
      case HeroDatabase.eRaces.Halfling: {
        return Get(TextKey.Race_Halfling);
      }
      case HeroDatabase.eRaces.Skyborn: {
        return Get(TextKey.Race_Skyborn);
      }
      case HeroDatabase.eRaces.Xinix: {
        return Get(TextKey.Race_Xinix);
      }
      case HeroDatabase.eRaces.Randoom: {
        return Get(TextKey.Race_Randoom);
      }
    }
    // A race with no matching case, such as an out-of-range value, returns "?" instead of a string
    // lookup.
    return "?";
  }
  public static void Load(EncryptedBinaryReader reader) {
    strings = new System.Collections.Generic.List<string>();
    // Fills one slot per TextKey, so the file must hold that many strings in TextKey order.
    for (int i = 0; i < (int)TextKey.COUNT; i++) {
      strings.Add(string.Empty);
    }
    for (int j = 0; j < (int)TextKey.COUNT; j++) {
      strings[j] = SaveManager.ReadLocalizedString(reader);
    }
  }
}
