/*
 * String helpers that cut text at a marker, count characters, parse the number after the last
 * underscore and turn string lists into text. The Trim methods return the input unchanged when the
 * marker is absent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Extensions
{ 
    public static partial class GeneralExtensions
    {
		public static string ReplaceSubstring(this string instance, int startIndex, int length, string value)
		{
			return instance.Remove(startIndex, length).Insert(startIndex, value);
		}
		
		public static int CountChar(this string instance, char value)
		{
			int count = 0;
			foreach (char c in instance)
			{
				if (c == value)
				{
					count++;
				}
			}
			return count;
		}
		
		public static string TrimBeforeLast(this string instance, string value)
		{
			if (instance.Contains(value))
			{
				// Keeps the marker itself and drops only what precedes it, then trims whitespace:
				// "a/b/c" with "/" gives "/c".
				instance = instance.Substring(instance.LastIndexOf(value)).Trim();
			}
			return instance;
		}
		
		public static string TrimBeforeFirst(this string instance, string value)
		{
			if (instance.Contains(value))
			{
				instance = instance.Substring(instance.IndexOf(value)).Trim();
			}
			return instance;
		}
		
		public static string TrimAfterFirst(this string instance, string value)
		{
			if (instance.Contains(value))
			{
				// Unlike the two methods above, this drops the marker along with everything after
				// it.
				instance = instance.Substring(0, instance.IndexOf(value)).Trim();
			}
			return instance;
		}
		
		public static int ParseTrailingInt(this string instance)
		{
			// Parses the text after the last '_'. With no underscore, LastIndexOf gives -1, so the
			// whole string is parsed; int.Parse throws on non-numeric text.
			return int.Parse(instance.Substring(instance.LastIndexOf('_') + 1).Trim());
		}
		
		public static bool AllEmpty(this List<string> instance)
		{
			if (instance.IsEmpty())
			{
				return true;
			}
			foreach (string command in instance)
			{
				// Only exactly empty entries pass; whitespace or null entries count as non-empty.
				if (command != string.Empty)
				{
					return false;
				}
			}
			return true;
		}
		
		public static string JoinIndexed(this List<string> instance)
		{
			if (instance.IsEmpty())
			{
				// An empty list yields "0"; otherwise lines like "0=a\n1=b" with no trailing
				// newline.
				return "0";
			}
			string allProperties = string.Empty;
			for (int i = 0; i < instance.Count; i++)
			{
				allProperties += i.ToString() + "=" + instance[i];
				if (i < instance.Count - 1)
				{
					allProperties += "\n";
				}
			}
			return allProperties;
		}
		
		public static string FormatValue(this object instance, TextKey key)
		{
			return StringTable.Get(key);
		}
	}
}
