/*
 * Copies Unity log messages into a text file in the save folder. Initialize opens the file once
 * and registers LogCallback. From then on, LogCallback writes and flushes one line per message for
 * as long as the writer exists.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

public static class FileLogger
{
    static bool s_bIsInitialized;
    static StreamWriter s_writer;

    private static readonly string LogName = "PixelHeroesLOG";
    private static readonly string LogExtension = ".txt";

    public static void Initialize()
    {
        if (s_bIsInitialized == true)
            return;

        try
        {
            string filePath = SaveManager.GetSavePath();
            // If the save folder is missing, it returns before the flag is set, so a later call
            // tries again.
            if (Directory.Exists(filePath) == false)
                return;
            // The name carries the build number, and FileMode.Create replaces any earlier file
            // with that name.
            filePath = filePath + LogName + GameSession.BuildNumber + LogExtension;
            s_writer = new StreamWriter(File.Open(filePath, FileMode.Create));
            s_bIsInitialized = true;

            Application.RegisterLogCallback(LogCallback);
        }
        catch (Exception)
        {
        }
        // The flag is also set after a caught exception, so a failed open is never retried, and
        // LogCallback then finds a null writer and writes nothing.
        s_bIsInitialized = true;
    }
    public static void LogCallback(string condition, string stackTrace, LogType type)
    {
        string logEntry = type.ToString() + ": " + condition + " [" + stackTrace + "]";

        if (s_writer != null)
        {
            s_writer.WriteLine(logEntry);
            // Flushing after each line keeps the file current without waiting for the writer to
            // close.
            s_writer.Flush();
        }
    }

    public static void Log(List<string> list)
    {
        string message = "Log List: " + list.Count;
        for (int i1 = 0; i1 < list.Count; i1++)
        {
            message = message + "\n" + list[i1];
        }
    }
    public static void Log(List<int> list)
    {
        string message = "Log List: " + list.Count;
        for (int i1 = 0; i1 < list.Count; i1++)
        {
            message = message + "\n" + list[i1];
        }
    }
    public static void Log(float[] list)
    {
        string message = "Log List: " + list.Length;
        for (int i1 = 0; i1 < list.Length; i1++)
        {
            message = message + "\n" + list[i1];
        }
    }
    public static void Empty()
    {
    }
}
