/*
 * Holds a hero's class, three stats, a skill list and one int list per skill. Everything is saved
 * through the encrypted writer in a fixed field order, and the reading constructor takes the
 * fields back in that same order.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroRecord {

  public HeroDatabase.eHeroesClasses ClassKind;
  public int Strength;
  public int Agility;
  public int Intellect;
  public List<int> Skills;
  public List<List<int>> SkillGroups;

  public HeroRecord(HeroDatabase.eHeroesClasses p_class) {
    this.ClassKind = p_class;
    this.Skills = new List<int>();
    this.SkillGroups = new List<List<int>>();
  }

  public HeroRecord(EncryptedBinaryReader decoder) {
    this.ClassKind = decoder.ReadEnum<HeroDatabase.eHeroesClasses>();
    this.Strength = decoder.ReadInt();
    this.Agility = decoder.ReadInt();
    this.Intellect = decoder.ReadInt();
    this.Skills = decoder.ReadIntList();
    this.SkillGroups = new List<List<int>>();
    // Reads exactly one group for each entry in Skills. Serialize writes every entry of
    // SkillGroups, so both lists must have the same length for a save to read back in step.
    for (int i = 0; i < this.Skills.Count; i++) {
      this.SkillGroups.Add(decoder.ReadIntList());
    }
  }

  public void Serialize(EncryptedFileWriter encoder) {
    encoder.Write(this.ClassKind);
    encoder.Write(this.Strength);
    encoder.Write(this.Agility);
    encoder.Write(this.Intellect);
    encoder.WriteList(this.Skills);
    foreach (var ability in this.SkillGroups) {
      encoder.WriteList(ability);
    }
  }
}
