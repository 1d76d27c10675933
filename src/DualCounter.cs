/*
 * Keeps two tallies that are driven by tier results, and saves them as a pair of ints. The reading
 * constructor must take them back in the same order, first then second.
 */
using UnityEngine;

public class DualCounter {
  private int heads;
  private int tails;

  public DualCounter() {
    this.heads = 0;
    this.tails = 0;
  }

  public DualCounter(EncryptedBinaryReader decoder) {
    this.heads = Globals.ClampNonNegative(decoder.ReadInt());
    this.tails = Globals.ClampNonNegative(decoder.ReadInt());
  }

  public void Serialize(EncryptedFileWriter encoder) {
    encoder.Write(this.heads);
    encoder.Write(this.tails);
  }

  public int GetFirstCount(){
    return this.heads;
  }

  public int GetSecondCount(){
    return this.tails;
  }

  /// <summary>
  /// Medium raises the first count and Low raises the second. Any other tier leaves both counts
  /// unchanged.
  /// </summary>
  public void Increment(CampaignSave.Tier result) {
    switch (result) {
    case CampaignSave.Tier.Medium:
      this.heads++;break;
    case CampaignSave.Tier.Low:
      this.tails++;break;
    }
  }

}
