/*
 * Integer aggregates over lists, plus a helper that nulls every array slot. Min, Max and Average
 * return 0 for an empty list, so a caller cannot tell an empty list from one whose result is 0.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Extensions
{ 
	public static partial class GeneralExtensions
	{				
		public static void ClearArray(this object[] array)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = null;
			}
		}
		
		public static int Min(this IList<int> list)
		{
			if (list.IsEmpty())
			{
				return 0;
			}
			int ret = int.MaxValue;
			foreach (int i in list)
			{
				if (i < ret) ret = i;
			}
			return ret;
		}
		
		public static int Max(this IList<int> list)
		{
			if (list.IsEmpty())
			{
				return 0;
			}
			int ret = int.MinValue;
			foreach (int i in list)
			{
				if (i > ret) ret = i;
			}
			return ret;
		}
		
		public static int Sum(this IList<int> list)
		{
			int ret = 0;
			foreach (int i in list)
			{
				// In C#'s default unchecked context, a total beyond int range wraps silently.
				ret += i;
			}
			return ret;
		}
		
		public static int Average(this IList<int> list)
		{
			if (list.IsEmpty())
			{
				return 0;
			}
			int sum = list.Sum();
			// Divides as floats before rounding, so a sum of 7 over 2 items gives 3.5 before
			// Globals.RoundToInt, where integer division would give 3.
			sum = Globals.RoundToInt((float)sum / (float)list.Count);
			return sum;
		}
	}
}
