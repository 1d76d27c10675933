/*
 * Tracks an NPC kind together with its rank, which starts at 1. When it is loaded or promoted, the
 * rank goes through Globals.ClampInt with MinRank and MaxRank (1 and 6).
 */
using UnityEngine;

public class NpcRank {
  private NpcRegistry.NpcKind randType;
  private int statePos;

  public static readonly int MinRank = 1;
  public static readonly int MaxRank = 6;

  public NpcRank(NpcRegistry.NpcKind p_randType) {
    this.randType = p_randType;
    this.statePos = 1;
  }

  public NpcRank(EncryptedBinaryReader decoder) {
    // randType
    this.randType = decoder.ReadEnum<NpcRegistry.NpcKind>();
    this.statePos = decoder.ReadInt();

    // A stored rank goes through the same bounds that Promote uses.
    this.clampStatePos();
  }

  public void Serialize(EncryptedFileWriter encoder) {
    encoder.Write(this.randType);
    encoder.Write(this.statePos);
  }

  public void Promote(){
    this.statePos++;
    this.clampStatePos();
  }

  private void clampStatePos(){
    this.statePos = Globals.ClampInt(this.statePos, NpcRank.MinRank, NpcRank.MaxRank);
  }

  public NpcRegistry.NpcKind GetNPCID(){
    return this.randType;
  }

  public int GetRank() {
    return this.statePos;
  }

  /// <summary>
  /// Previews the value that Promote would compute, using the same ClampInt call on the rank plus
  /// one. It leaves statePos unchanged.
  /// </summary>
  public int GetNextRank() {
    return Globals.ClampInt(this.statePos+1, NpcRank.MinRank, NpcRank.MaxRank);
  }
}
