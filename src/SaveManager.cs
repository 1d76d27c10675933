/*
 * Keeps game data in the platform's persistent data folder: one plain-text settings file and five
 * encrypted binary files for high scores, achievement progress and three parts of the current
 * campaign. Every binary save goes through WriteFile, which opens the shared static writer, writes
 * a version and build-number header, then runs a WriteAction callback that writes its body through
 * that same writer. ReadFile does the reverse with the shared reader, skipping the header before a
 * ReadAction callback parses the body. Because reader, writer and highScores are shared static
 * fields, each open disposes the previous handle. Initialize must run first so that savePath is
 * set.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class SaveManager
{
  private static readonly int InternalVersion = 30;
  /// <summary>
  /// Besides tagging high-score files, this value is the threshold in ReadFile and ReadStats for
  /// the header layout with a build-number int, so changing it changes how older files are read.
  /// </summary>
  private static readonly int HighScoresVersion = 30;
  private static readonly int ProgressVersion = 31;
  private static readonly int StatsVersion = 32;
  private static readonly int ScoresVersion = 32;
  private static readonly int CollectionVersion = 32;
  private static readonly string SettingsFileName = "settings.txt";
  private static readonly string HighScoresFileName = "pixelheroesTO.dat";
  private static readonly string ProgressFileName = "pixelheroesPR.dat";
  private static readonly string StatsFileName = "pixelheroesST.dat";
  private static readonly string ScoresFileName = "pixelheroesSR.dat";
  private static readonly string CollectionFileName = "pixelheroesSC.dat";
  /// <summary>
  /// These three markers are tested by ResolveLocalizedText: defer to the first language's text,
  /// force an empty result, and stand for a line break inside one stored string.
  /// </summary>
  private static readonly string FallbackPrefix = Globals.pCHAR_DOLLAR.ToString();
  private static readonly string EmptyPrefix = Globals.pCHAR_MUE.ToString();
  private static readonly string MissingText = "*MISSING!";
  private static readonly string LineBreakToken = Globals.pCHAR_TILDE.ToString();
  public static readonly string ProgressMarker = "*P* ";
  private static readonly string VersionKey = "Version";
  private static readonly string InternalKey = "Internal";
  private static readonly string LanguageKey = "Language";
  private static readonly string MusicKey = "Music";
  private static readonly string SfxKey = "SFX";
  private static readonly string FullscreenKey = "ModeFullscreen";
  private static readonly string WindowWidthKey = "WindowWidth";
  private static readonly string WindowHeightKey = "WindowHeight";
  private static readonly string PlayServiceKey = "PlayService";
  private static readonly string EnglishValue = "ENGLISH";
  private static readonly string GermanValue = "GERMAN";
  private static readonly string OnValue = "ON";
  private static readonly string OffValue = "OFF";
  /// <summary>
  /// Stays empty until Initialize runs, and Initialize uses that emptiness as its already-done
  /// test; every file path is savePath plus a file name, so it ends in a separator.
  /// </summary>
  private static string savePath = string.Empty;
  private static List<GameState> highScores = null;
  private static EncryptedBinaryReader reader = null;
  private static EncryptedFileWriter writer = null;
  /// <summary>
  /// COUNT serves as the no-scene value; LoadAll resets it and ReadScores sets it from the scores
  /// file.
  /// </summary>
  private static eScenes currentScene = eScenes.COUNT;
  public static int SaveCounter = 0;

  public static eScenes GetCurrentScene()
  {
    return currentScene;
  }

  public static string GetSavePath()
  {
    return savePath;
  }

  /// <summary>
  /// FileLogger.Initialize runs on every call, but the crypto keys and the path are set only the
  /// first time, while savePath is still empty.
  /// </summary>
  public static void Initialize()
  {
    FileLogger.Initialize();
    if (!(savePath == string.Empty))
      return;
    SaveManager.SetCryptoKeys();
    // If the persistent path has no forward slash, the backslash literal is appended instead.
    string separator = "/";
    if (!Application.persistentDataPath.Contains(separator))
      separator = "\\\\";
    SaveManager.savePath = Application.persistentDataPath + separator;
    FileLogger.Initialize();
  }

  private static void SetCryptoKeys()
  {
    // Sets the obscured-type keys once, from Initialize, before this class touches any file.
    ObscuredInt.SetNewCryptoKey(35491);
    ObscuredFloat.SetNewCryptoKey(80572);
    ObscuredString.SetNewCryptoKey("42856");
  }

  /// <summary>
  /// A null argument does nothing, and an exception thrown while disposing is swallowed, so a
  /// failing close never interrupts a save or load.
  /// </summary>
  public static void Dispose(IDisposable disposable)
  {
    if (disposable == null)
      return;
    try
    {
      disposable.Dispose();
    }
    catch (Exception ex)
    {
    }
    disposable = null;
  }

  /// <summary>
  /// Disposes both shared handles first so that no earlier file stays open. The body callback must
  /// write only through SaveManager.writer, after the version and build-number ints. Any exception,
  /// including one from the callback, is caught and ignored, so callers get no error signal.
  /// </summary>
  private static void WriteFile(string path, int version, SaveManager.WriteAction action)
  {
    SaveManager.Dispose(SaveManager.reader);
    SaveManager.Dispose(SaveManager.writer);
    try
    {
      SaveManager.writer = new EncryptedFileWriter(path);
      SaveManager.writer.Write(version);
      SaveManager.writer.Write(GameSession.BuildNumber);
      action();
      SaveManager.writer.Close();
    }
    catch (Exception ex)
    {
    }
    SaveManager.Dispose(SaveManager.writer);
  }

  /// <summary>
  /// Returns false when the file is missing or anything throws, otherwise the callback's result.
  /// Header example: a file with version 27 reads the version, then one ObscuredInt, then the body;
  /// version 30 or higher skips a plain int instead; below 25 nothing is skipped. keepOpen leaves
  /// the reader open for the caller.
  /// </summary>
  private static bool ReadFile(string path, int version, SaveManager.ReadAction action, bool keepOpen)
  {
    if (!SaveManager.FileExists(path))
      return false;
    SaveManager.Dispose(SaveManager.reader);
    SaveManager.Dispose(SaveManager.writer);
    bool flag = false;
    try
    {
      SaveManager.reader = new EncryptedBinaryReader(path);
      // The file's own version is stored on the reader so the body callbacks branch on what was
      // written, not on the current constants.
      SaveManager.reader.formatVersion = SaveManager.reader.ReadInt();
      if (SaveManager.reader.formatVersion >= SaveManager.HighScoresVersion)
        SaveManager.reader.ReadInt();
      if (SaveManager.reader.formatVersion >= 25 && SaveManager.reader.formatVersion < SaveManager.HighScoresVersion)
        SaveManager.reader.ReadObscuredInt();
      flag = action();
    }
    catch (Exception ex)
    {
      flag = false;
    }
    if (!keepOpen)
      SaveManager.Dispose(SaveManager.reader);
    return flag;
  }

  /// <summary>
  /// Overwrites an existing target; a missing source does nothing and copy failures are ignored.
  /// </summary>
  public static void CopyFile(string sourcePath, string targetPath)
  {
    if (!File.Exists(sourcePath))
      return;
    try
    {
      File.Copy(sourcePath, targetPath, true);
    }
    catch
    {
    }
  }

  /// <summary>
  /// Paths are built by plain concatenation, so both folders must end with a separator; with
  /// deleteMissing, a missing source causes the target copy to be deleted.
  /// </summary>
  public static void CopyFileIfExists(string sourceFolder, string targetFolder, string fileName, bool deleteMissing = false)
  {
    string sourcePath = sourceFolder + fileName;
    string targetPath = targetFolder + fileName;
    try
    {
      if (File.Exists(sourcePath))
        SaveManager.CopyFile(sourcePath, targetPath);
      else if (deleteMissing && File.Exists(targetPath))
        File.Delete(targetPath);
    }
    catch (Exception ex)
    {
    }
  }

  /// <summary>
  /// Copies only the five binary files; the settings file is not included.
  /// </summary>
  public static void BackupAllFiles(string targetFolder)
  {
    SaveManager.CopyFileIfExists(SaveManager.savePath, targetFolder, SaveManager.HighScoresFileName);
    SaveManager.CopyFileIfExists(SaveManager.savePath, targetFolder, SaveManager.ProgressFileName);
    SaveManager.CopyFileIfExists(SaveManager.savePath, targetFolder, SaveManager.StatsFileName);
    SaveManager.CopyFileIfExists(SaveManager.savePath, targetFolder, SaveManager.ScoresFileName);
    SaveManager.CopyFileIfExists(SaveManager.savePath, targetFolder, SaveManager.CollectionFileName);
  }

  /// <summary>
  /// Both language strings are always read, so the stream stays aligned. CurrentLanguage is cast to
  /// an int index into this two-entry list, and entry 0 supplies the fallback text.
  /// </summary>
  public static string ReadLocalizedString(EncryptedBinaryReader source)
  {
    List<string> stringList = new List<string>();
    for (int index = 0; index < 2; ++index)
      stringList.Add(source.ReadString());
    stringList[(int) GameSettings.CurrentLanguage] = SaveManager.ResolveLocalizedText(stringList[(int) GameSettings.CurrentLanguage], stringList[0]);
    return stringList[(int) GameSettings.CurrentLanguage];
  }

  public static List<string> ReadLocalizedStrings(EncryptedBinaryReader source)
  {
    List<List<string>> stringListList = new List<List<string>>();
    for (int index = 0; index < 2; ++index)
      stringListList.Add(source.ReadStringList());
    // stringListList[0][index] is read on every pass, so the first language's list must have at
    // least as many entries as the current one.
    for (int index = 0; index < stringListList[(int) GameSettings.CurrentLanguage].Count; ++index)
      stringListList[(int) GameSettings.CurrentLanguage][index] = SaveManager.ResolveLocalizedText(stringListList[(int) GameSettings.CurrentLanguage][index], stringListList[0][index]);
    return stringListList[(int) GameSettings.CurrentLanguage];
  }

  /// <summary>
  /// The order of checks matters. An empty text becomes MissingText. A text with the fallback
  /// prefix is replaced by the fallback, and that fallback still goes through the empty-prefix and
  /// line-break checks. An empty fallback is returned as-is, because the empty test has already
  /// run.
  /// </summary>
  private static string ResolveLocalizedText(
    string text,
    string fallback)
  {
    if (text == string.Empty)
      return SaveManager.MissingText;
    if (text.StartsWith(SaveManager.FallbackPrefix))
      text = fallback;
    if (text.StartsWith(SaveManager.EmptyPrefix))
      return string.Empty;
    if (text.Contains(SaveManager.LineBreakToken))
      text = text.Replace(SaveManager.LineBreakToken, "\n");
    return text;
  }

  private static bool FileExists(string path)
  {
    return File.Exists(path);
  }

  private static string ToOnOff(bool value)
  {
    return value ? SaveManager.OnValue : SaveManager.OffValue;
  }

  /// <summary>
  /// Writes a title line, key=value lines and an EndOfFile line, overwriting the file as UTF-8. The
  /// Music line holds GameSettings.EnableHints and the SFX line holds EnableSound; LoadSettings
  /// reads them back under the same keys.
  /// </summary>
  public static void WriteSettings()
  {
    StreamWriter streamWriter = null;
    try
    {
      string str = "=";
      streamWriter = new StreamWriter(SaveManager.savePath + SaveManager.SettingsFileName, false, Encoding.UTF8);
      streamWriter.WriteLine(GameSession.GameTitle);
      streamWriter.WriteLine(SaveManager.VersionKey + str + GameSession.BuildNumber.ToString());
      streamWriter.WriteLine(SaveManager.InternalKey + str + SaveManager.InternalVersion.ToString());
      streamWriter.WriteLine(SaveManager.LanguageKey + str + (GameSettings.CurrentLanguage == GameSettings.eLanguages.German ? SaveManager.GermanValue : SaveManager.EnglishValue));
      streamWriter.WriteLine(SaveManager.MusicKey + str + SaveManager.ToOnOff(GameSettings.EnableHints));
      streamWriter.WriteLine(SaveManager.SfxKey + str + SaveManager.ToOnOff(GameSettings.EnableSound));
      streamWriter.WriteLine(SaveManager.FullscreenKey + str + SaveManager.ToOnOff(tk2dCamera.pOptionsResolutionFullscreen));
      streamWriter.WriteLine(SaveManager.WindowWidthKey + str + GameSettings.DesignWidth.ToString());
      streamWriter.WriteLine(SaveManager.WindowHeightKey + str + GameSettings.DesignHeight.ToString());
      streamWriter.WriteLine(SaveManager.PlayServiceKey + str + AndroidGooglePlayServicesController.PlayServiceSetting.ToString());
      streamWriter.WriteLine("EndOfFile");
      streamWriter.Flush();
      streamWriter.Close();
    }
    catch (Exception ex)
    {
    }
    SaveManager.Dispose(streamWriter);
  }

  /// <summary>
  /// Matching is by substring, so the first line containing the key text and an "=" wins. It
  /// returns the lowercased text after the first "=", so "WindowWidth=1280" gives "1280". Returns
  /// "0" when no line matches.
  /// </summary>
  private static string GetSettingValue(
    List<string> lines,
    string key)
  {
    try
    {
      foreach (string str in lines)
      {
        if (str.Contains(key) && str.Contains("="))
        {
          string value = str.Substring(str.IndexOf("=") + 1);
          return value.ToLowerInvariant();
        }
      }
    }
    catch (Exception ex)
    {
    }
    return "0";
  }

  /// <summary>
  /// Comparisons are against lowercased constants. German applies only for "german", Music and SFX
  /// stay on unless the value is exactly "off", and fullscreen is set only for "on". A non-numeric
  /// size throws, is caught and returns false, after the earlier fields have already been assigned.
  /// </summary>
  public static bool LoadSettings()
  {
    bool flag = false;
    if (File.Exists(SaveManager.savePath + SaveManager.SettingsFileName))
    {
      StreamReader streamReader = null;
      try
      {
        streamReader = new StreamReader(SaveManager.savePath + SaveManager.SettingsFileName, Encoding.UTF8);
        List<string> stringList = new List<string>();
        // At most 20 lines are read; keys placed further down are treated as missing.
        while (!streamReader.EndOfStream && stringList.Count < 20)
          stringList.Add(streamReader.ReadLine());
        GameSettings.CurrentLanguage = SaveManager.GetSettingValue(stringList, SaveManager.LanguageKey) == SaveManager.GermanValue.ToLowerInvariant() ? GameSettings.eLanguages.German : GameSettings.eLanguages.English;
        GameSettings.EnableHints = SaveManager.GetSettingValue(stringList, SaveManager.MusicKey) != SaveManager.OffValue.ToLowerInvariant();
        GameSettings.EnableSound = SaveManager.GetSettingValue(stringList, SaveManager.SfxKey) != SaveManager.OffValue.ToLowerInvariant();
        tk2dCamera.pOptionsResolutionFullscreen = SaveManager.GetSettingValue(stringList, SaveManager.FullscreenKey) == SaveManager.OnValue.ToLowerInvariant();
        // A missing key yields "0", which is clamped to the minimum, so the width becomes 320 and
        // the height 240.
        GameSettings.DesignWidth = Globals.ClampInt(int.Parse(SaveManager.GetSettingValue(stringList, SaveManager.WindowWidthKey)), 320, 9999999);
        GameSettings.DesignHeight = Globals.ClampInt(int.Parse(SaveManager.GetSettingValue(stringList, SaveManager.WindowHeightKey)), 240, 9999999);
        AndroidGooglePlayServicesController.PlayServiceSetting = Globals.ClampInt(int.Parse(SaveManager.GetSettingValue(stringList, SaveManager.PlayServiceKey)), 0, 100);
        flag = true;
        streamReader.Close();
      }
      catch (Exception ex)
      {
      }
      SaveManager.Dispose(streamReader);
    }
    // A missing file or any parse failure ends with GameSettings.Initialize restoring defaults.
    if (!flag)
      GameSettings.Initialize();
    return flag;
  }

  /// <summary>
  /// Reloads the whole list from disk, appends one entry and rewrites the file, so each call adds
  /// exactly one record with no limit or duplicate check. highScores must be filled before
  /// WriteFile because WriteHighScores reads the static list.
  /// </summary>
  public static void SaveHighScore(GameState gameState)
  {
    SaveManager.highScores = null;
    SaveManager.LoadHighScores(ref SaveManager.highScores);
    SaveManager.highScores.Add(gameState);
    SaveManager.WriteFile(SaveManager.savePath + SaveManager.HighScoresFileName, SaveManager.HighScoresVersion, new SaveManager.WriteAction(SaveManager.WriteHighScores));
    SaveManager.highScores.Clear();
    SaveManager.highScores = null;
  }

  public static void DeleteHighScores()
  {
    File.Delete(SaveManager.savePath + SaveManager.HighScoresFileName);
  }

  /// <summary>
  /// ReadHighScores adds straight into the static list. A missing file gives an empty list, and
  /// entries read before a failure stay in it.
  /// </summary>
  public static void LoadHighScores(
    ref List<GameState> result)
  {
    SaveManager.highScores = new List<GameState>();
    SaveManager.ReadFile(SaveManager.savePath + SaveManager.HighScoresFileName, SaveManager.HighScoresVersion, new SaveManager.ReadAction(SaveManager.ReadHighScores), false);
    result = SaveManager.highScores;
  }

  private static void WriteHighScores()
  {
    SaveManager.writer.Write(SaveManager.highScores.Count);
    for (int index = 0; index < SaveManager.highScores.Count; ++index)
      SaveManager.highScores[index].WriteTo(SaveManager.writer);
  }

  private static bool ReadHighScores()
  {
    // Only format 16 and formats 20 and above are accepted; the body is a count followed by that
    // many GameState records.
    if (SaveManager.reader.formatVersion < 20 && SaveManager.reader.formatVersion != 16)
      return false;
    int num = SaveManager.reader.ReadInt();
    for (int index = 0; index < num; ++index)
    {
      GameState gameState = new GameState();
      gameState.Load(SaveManager.reader);
      SaveManager.highScores.Add(gameState);
    }
    return true;
  }

  public static void SaveProgress()
  {
    SaveManager.WriteFile(SaveManager.savePath + SaveManager.ProgressFileName, SaveManager.ProgressVersion, new SaveManager.WriteAction(SaveManager.WriteProgress));
  }

  /// <summary>
  /// Saves right after loading, so the file is rewritten at the current ProgressVersion; if no file
  /// exists, one is written from the cleared achievement state.
  /// </summary>
  public static void LoadProgress()
  {
    AchievementManager.Clear();
    SaveManager.ReadFile(SaveManager.savePath + SaveManager.ProgressFileName, SaveManager.ProgressVersion, new SaveManager.ReadAction(SaveManager.ReadProgress), false);
    AchievementManager.RefreshAchievements();
    SaveManager.SaveProgress();
  }

  private static void WriteProgress()
  {
    // The version appears twice, once in WriteFile's header and again here; ReadProgress reads
    // this inner copy because ReadFile has already consumed the header.
    SaveManager.writer.Write(SaveManager.ProgressVersion);
    AchievementManager.SaveState(SaveManager.writer);
  }

  private static bool ReadProgress()
  {
    int num = SaveManager.reader.ReadInt();
    // Inner versions 6, 7 and 11 or higher are accepted; 11 and higher use the full Load, and 6
    // and 7 use the older LoadAchievements.
    if (num < 11 && num != 6 && num != 7)
      return false;
    if (num >= 11)
      AchievementManager.Load(SaveManager.reader);
    else
      AchievementManager.LoadAchievements(SaveManager.reader);
    return true;
  }

  public static bool HasStatsFiles()
  {
    return SaveManager.FileExists(SaveManager.savePath + SaveManager.StatsFileName) && SaveManager.FileExists(SaveManager.savePath + SaveManager.ScoresFileName) && SaveManager.FileExists(SaveManager.savePath + SaveManager.CollectionFileName);
  }

  public static void DeleteStatsFiles()
  {
    File.Delete(SaveManager.savePath + SaveManager.StatsFileName);
    File.Delete(SaveManager.savePath + SaveManager.ScoresFileName);
    File.Delete(SaveManager.savePath + SaveManager.CollectionFileName);
  }

  /// <summary>
  /// SaveStats chains to SaveScores, which chains to SaveCollection, each guarded by HasValidParty,
  /// so one call writes all three campaign files.
  /// </summary>
  public static void SaveStats()
  {
    if (!GameSession.HasValidParty())
      return;
    SaveManager.WriteFile(SaveManager.savePath + SaveManager.StatsFileName, SaveManager.StatsVersion, new SaveManager.WriteAction(SaveManager.WriteStats));
    SaveManager.SaveScores();
  }

  public static void SaveScores()
  {
    if (!GameSession.HasValidParty())
      return;
    SaveManager.WriteFile(SaveManager.savePath + SaveManager.ScoresFileName, SaveManager.ScoresVersion, new SaveManager.WriteAction(SaveManager.WriteScores));
    SaveManager.SaveCollection();
  }

  public static void SaveCollection()
  {
    if (!GameSession.HasValidParty())
      return;
    SaveManager.WriteFile(SaveManager.savePath + SaveManager.CollectionFileName, SaveManager.CollectionVersion, new SaveManager.WriteAction(SaveManager.WriteCollection));
  }

  private static void WriteStats()
  {
    GameSession.CurrentSave.WriteCampaignSummary(SaveManager.writer);
  }

  private static void WriteScores()
  {
    // The scene enum comes first so that ReadScores can restore currentScene before the state.
    SaveManager.writer.Write((Enum) ScreenBase.CurrentScene);
    GameSession.CurrentSave.WriteState(SaveManager.writer);
  }

  private static void WriteCollection()
  {
    // ReadCollection reads the samples and logs in this same order; the town data written last is
    // left unread for the caller of OpenCollectionReader.
    RandomUtil.SaveSamples(SaveManager.writer);
    GameSession.CurrentSave.WriteLogs(SaveManager.writer);
    ScreenBase.Current.SyncTownState(SaveManager.writer);
  }

  /// <summary>
  /// Short-circuiting means scores are read only after stats succeed. This order is required
  /// because ReadStats creates the CurrentSave that ReadScores fills. The collection file is not
  /// read here.
  /// </summary>
  public static bool LoadAll()
  {
    GameSession.ClearSave();
    SaveManager.currentScene = eScenes.COUNT;
    bool flag = SaveManager.ReadFile(SaveManager.savePath + SaveManager.StatsFileName, SaveManager.StatsVersion, new SaveManager.ReadAction(SaveManager.ReadStats), false) && SaveManager.ReadFile(SaveManager.savePath + SaveManager.ScoresFileName, SaveManager.ScoresVersion, new SaveManager.ReadAction(SaveManager.ReadScores), false);
    flag = flag && GameSession.HasValidParty();
    if (!flag)
      GameSession.ClearSave();
    return flag;
  }

  /// <summary>
  /// Keeps the file open and returns the shared reader, positioned after the samples and logs, for
  /// the caller to read the town data. CloseReader ends it, and any later ReadFile or WriteFile
  /// disposes it too.
  /// </summary>
  public static EncryptedBinaryReader OpenCollectionReader()
  {
    SaveManager.ReadFile(SaveManager.savePath + SaveManager.CollectionFileName, SaveManager.CollectionVersion, new SaveManager.ReadAction(SaveManager.ReadCollection), true);
    return SaveManager.reader;
  }

  public static void CloseReader()
  {
    SaveManager.Dispose(SaveManager.reader);
  }

  private static bool ReadStats()
  {
    if (SaveManager.reader.formatVersion < 11 && SaveManager.reader.formatVersion != 7)
      return false;
    // Stats files older than HighScoresVersion carry an extra int before the summary, which is
    // skipped.
    if (SaveManager.reader.formatVersion < SaveManager.HighScoresVersion)
      SaveManager.reader.ReadInt();
    GameSession.CurrentSave = new CampaignSave();
    GameSession.CurrentSave.ReadCampaignSummary(SaveManager.reader);
    return true;
  }

  private static bool ReadScores()
  {
    if (SaveManager.reader.formatVersion < 11 && SaveManager.reader.formatVersion != 7)
      return false;
    SaveManager.currentScene = SaveManager.reader.ReadEnum<eScenes>();
    GameSession.CurrentSave.ReadState(SaveManager.reader);
    return true;
  }

  private static bool ReadCollection()
  {
    // Relies on GameSession.CurrentSave already existing from LoadAll.
    if (SaveManager.reader.formatVersion < 11 && SaveManager.reader.formatVersion != 7)
      return false;
    RandomUtil.LoadSamples(SaveManager.reader);
    GameSession.CurrentSave.ReadLogs(SaveManager.reader);
    return true;
  }

  /// <summary>
  /// ReadAction's bool becomes ReadFile's return value; WriteAction has no result, because
  /// WriteFile reports nothing.
  /// </summary>
  private delegate void WriteAction();

  private delegate bool ReadAction();
}
