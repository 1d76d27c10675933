/// <summary>
/// Localized UI strings, indexed by TextKey.
/// </summary>
public static class StringTable {
  private static System.Collections.Generic.List<string> strings = null;
  public static string Get(TextKey key) {
    return strings[(int)key];
  }
  /// <summary>
  /// Any race not listed gives "?".
  /// </summary>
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
    return "?";
  }
  public static void Load(EncryptedBinaryReader reader) {
    strings = new System.Collections.Generic.List<string>();
    // Fills exactly 289 slots, so the file must hold 289 strings in TextKey order.
    for (int i = 0; i < 289; i++) {
      strings.Add(string.Empty);
    }
    for (int j = 0; j < 289; j++) {
      strings[j] = SaveManager.ReadLocalizedString(reader);
    }
  }
}
