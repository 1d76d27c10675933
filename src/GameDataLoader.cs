/// <summary>
/// Builds the game's static data once: LoadAll resets the save counter and initializes the accent
/// tables, then feeds each named data asset to its registry's loader through LoadFile. Each handler
/// reads from an EncryptedBinaryReader over the asset's bytes, and the reader is disposed as soon
/// as that handler returns. Save progress is loaded after the dungeon, NPC and achievement files
/// and before all the others. The loaded flag turns repeat LoadAll calls into no-ops until Reset
/// clears it. ExpandPlaceholders separately rewrites *KEY* tokens in text using dungeon names, NPC
/// names and an optional caller resolver.
/// </summary>
public static class GameDataLoader {
  public delegate void ReadHandler(EncryptedBinaryReader reader);
  public delegate void VariableResolver(string key, ref string value, object context);
  private static bool loaded;
  private static readonly string dungeonPrefix = "D";
  private static readonly string npcPrefix = "N";
  public static void LoadAll() {
    if (loaded) {
      return;
    }
    SaveManager.SaveCounter = 0;
    AccentTable.InitializeTables();
    LoadFile("Data02", DungeonRegistry.LoadDungeons);
    LoadFile("Data08", NpcRegistry.LoadProfiles);
    LoadFile("Data18", AchievementDatabase.Load);
    SaveManager.LoadProgress();
    LoadFile("Data01", HeroDatabase.Load);
    LoadFile("Data03", TreasureTable.Load);
    LoadFile("Data04", NounData.Load);
    LoadFile("Data05", DropTableRegistry.LoadDropTables);
    LoadFile("Data06", GameBalance.LoadBalanceData);
    LoadFile("Data07", MonsterDatabase.Load);
    LoadFile("Data09", EventCatalog.Load);
    LoadFile("Data10", ItemActiveDatabase.Load);
    LoadFile("Data11", ItemPassiveCatalog.Load);
    LoadFile("Data12", ItemCatalog.LoadWeaponSpecs);
    LoadFile("Data13", ItemCatalog.LoadWeaponItems);
    LoadFile("Data14", ItemCatalog.LoadSpellAndPrayerItems);
    LoadFile("Data15", ItemCatalog.LoadPassiveItems);
    LoadFile("Data16", StringTable.Load);
    LoadFile("Data17", StatusEffectRegistry.LoadStatusEffects);
    UnityEngine.Resources.UnloadUnusedAssets();
    loaded = true;
  }
  public static bool IsLoaded() {
    return loaded;
  }
  public static void Reset() {
    loaded = false;
  }
  private static void LoadFile(string fileName, GameDataLoader.ReadHandler handler) {
    // The asset is looked up under the Data/ resources folder, and its raw bytes are handed to the
    // reader.
    using (EncryptedBinaryReader reader = new EncryptedBinaryReader((UnityEngine.Resources.Load("Data/" + fileName) as UnityEngine.TextAsset).bytes, 999999)) {
      handler(reader);
    }
  }
  public static void ExpandPlaceholders(ref string text, object context, GameDataLoader.VariableResolver resolver) {
    // Each pass rescans from the start of the text, so any '*' inside an inserted replacement is
    // processed again.
    while (text.Contains("*")) {
      string replacement = string.Empty;
      int start = text.IndexOf("*");
      string key = text.Substring(start + 1);
      // An opening '*' with no closing '*' becomes '#', which removes it from the scan so the loop
      // can finish.
      if (!key.Contains("*")) {
        text = Extensions.GeneralExtensions.ReplaceSubstring(text, start, 1, "#");
        continue;
      }
      key = key.Substring(0, key.IndexOf("*"));
      key = key.ToUpper();
      replacement = "*Unknown Var!";
      // For example, "*d[crypt]*" gives the key "D[CRYPT]", which matches the "D" prefix and
      // parses "CRYPT" as a dungeon.
      if (key.StartsWith(dungeonPrefix)) {
        string dungeonKey = key.Substring(key.IndexOf("[") + 1).Replace("]", string.Empty);
        DungeonRegistry.eDungeons dungeon = Globals.ParseEnum<DungeonRegistry.eDungeons>(dungeonKey);
        replacement = DungeonRegistry.GetDungeonName(dungeon);
      }
      if (key.StartsWith(npcPrefix)) {
        string npcKey = key.Substring(key.IndexOf("[") + 1).Replace("]", string.Empty);
        NpcRegistry.NpcKind npc = Globals.ParseEnum<NpcRegistry.NpcKind>(npcKey);
        replacement = NpcRegistry.GetProfile(npc).Name;
      }
      // The resolver runs after the built-in prefixes, so it can override their result. It sees
      // the uppercased key.
      if (resolver != null) {
        resolver(key, ref replacement, context);
      }
      // Replaces the key plus its two '*' delimiters, so "*D[CRYPT]*" (10 characters) is replaced
      // as a whole.
      text = Extensions.GeneralExtensions.ReplaceSubstring(text, start, key.Length + 2, replacement);
    }
  }
}
