/*
 * List helpers for comparing, shuffling, random picking and end access. Shuffle and
 * ShuffleWithUnityRandom run the same in-place swap loop and differ only in their random source.
 * FillShuffled builds on Shuffle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Extensions
{ 
	public static partial class GeneralExtensions
	{
		public static bool ContentEquals<T>(this IList<T> listA, IList<T> listB)
		{
			if (listA.Count != listB.Count)
			{
				return false;
			}
			for (int i = 0; i < listA.Count; i++)
			{
				// Calls Equals on listA's element, so a null element there throws.
				if (! listA[i].Equals(listB[i]))
				{
					return false;
				}
			}
			return true;
		}
		
		public static void Shuffle<T>(this IList<T> list)
		{
			int n = list.Count;
			// Fisher–Yates: n walks down from the end, and slot n swaps with a random index in
			// 0..n inclusive; for 3 items, slot 2 draws from 0–2, then slot 1 from 0–1.
			while (n > 1)
			{
				n--;
				int k = RandomUtil.RandomIntInclusive(0, n);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}
		
		public static void ShuffleWithUnityRandom<T>(this IList<T> list)
		{
			int n = list.Count;
			while (n > 1)
			{
				n--;
				// Unity's int Range excludes its upper bound, so n + 1 gives the inclusive 0..n
				// draw.
				int k = UnityEngine.Random.Range(0, n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}
		
		public static T PickRandom<T>(this IList<T> list)
		{
			return list[RandomUtil.RandomIntInRange(0, list.Count)];
		}

		public static int RandomIndex<T>(this IList<T> list)
		{
			return RandomUtil.RandomIntInRange(0, list.Count);
		}

		public static void FillShuffled(this IList<int> list, int count)
		{
			// Fills only an empty list; a non-empty list is left as it is, so later calls keep the
			// first order.
			if (list.IsEmpty())
			{
				for (int i = 0; i < count; i++)
				{
					list.Add(i);
				}
				list.Shuffle();
			}
		}
		
		public static T GetFirst<T>(this IList<T> list)
		{
			return list[0];
		}
		
		public static T Last<T>(this IList<T> list)
		{
			return list[list.Count - 1];
		}
		
		public static T PopLast<T>(this IList<T> list)
		{
			T last = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return last;
		}
		
		public static bool IsEmpty<T>(this IList<T> list)
		{
			return list.Count <= 0;
		}
	}
}
