/*
 * Counts how often each integer type is added and reports the most common one. The table is saved
 * as an entry count followed by key and count pairs, and the reading constructor takes them back
 * in that same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class FrequencyTable {
  private Dictionary<int, int> counts; // type, count

  public FrequencyTable() {
    this.counts = new Dictionary<int, int>();
  }

  public FrequencyTable(EncryptedBinaryReader decoder):this() {
    // Dictionary
    int length = decoder.ReadInt();
    for (int i = 0; i < length; i++) {
      this.counts.Add(decoder.ReadInt(), decoder.ReadInt());
    }
  }

  public void Serialize(EncryptedFileWriter encoder) {
    // Dictionary
    encoder.Write(this.counts.Count);
    foreach (var key in this.counts.Keys){
      encoder.Write(key);
      encoder.Write(this.counts[key]);
    }
  }

  public void Add(int type) {
    if (this.counts.ContainsKey(type)){
      this.counts[type]++;
    } else {
      this.counts.Add(type, 1);
    }
  }

  /// <summary>
  /// A later key wins a tie because the check uses &gt;=. On an empty table, count ends at -1 and
  /// type keeps whatever value the caller passed in.
  /// </summary>
  public void FindMostFrequent(ref int type, ref int count) {
    count = -1;
    foreach (var key in this.counts.Keys){
      int c = this.counts[key];
      if (c >= count){
        count = c;
        type = key;
      }
    }
  }
}
