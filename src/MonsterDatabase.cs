/// <summary>
/// Holds every monster as a CombatAction, indexed by MonsterId. Load reads the monsters one after
/// another from a single data stream, and each record carries a name, element, three integers,
/// status effects, buffs and a list of attacks. GetMonster only works after Load has filled the
/// list, so it depends on GameDataLoader.LoadAll having run first. Because ids come from the loop
/// position rather than from the file, the file must list monsters in enum order starting at value
/// 1.
/// </summary>
public class MonsterDatabase {
  /// <summary>
  /// Stays null until Load runs. After that it holds one slot per MonsterId.
  /// </summary>
  private static System.Collections.Generic.List<CombatAction> monsters = null;
  public static CombatAction GetMonster(MonsterDatabase.MonsterId id) {
    // Indexes by the enum's integer value, so None (0) returns the empty slot 0 and COUNT (137) is
    // past the end.
    return monsters[(int)id];
  }
  public static void Load(EncryptedBinaryReader reader) {
    monsters = new System.Collections.Generic.List<CombatAction>();
    // 137 is the value of MonsterId.COUNT, so there is one slot for each id from None to the last
    // monster. Slot 0 is never filled.
    for (int slot = 0; slot < 137; slot++) {
      monsters.Add(null);
    }
    // Starts at 1 to skip None and reads 136 records, one for each real monster.
    for (int i = 1; i < 137; i++) {
      MonsterDatabase.MonsterId id = (MonsterDatabase.MonsterId)i;
      // The constructor arguments are evaluated left to right, so the file order is localized
      // name, element, then three integers.
      CombatAction monster = new CombatAction(id, SaveManager.ReadLocalizedString(reader), reader.ReadEnum<eElements>(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt());
      int statusCount = reader.ReadInt();
      for (int j = 0; j < statusCount; j++) {
        monster.StatusEffects.Add(reader.ReadEnum<eStatusEffects>());
      }
      // Buffs come as one string list read right after the status effects.
      monster.ApplyBuffs(reader.ReadStringList());
      // Each attack is read as a name, category, damage type, element, timed effects, a min and
      // max damage pair, then four effect strings.
      int attackCount = reader.ReadInt();
      for (int k = 0; k < attackCount; k++) {
        AttackInfo attack = new AttackInfo(SaveManager.ReadLocalizedString(reader));
        attack.Category = reader.ReadEnum<DamageCategory>();
        attack.DamageType = reader.ReadEnum<eDamageTypes>();
        attack.Element = reader.ReadEnum<eElements>();
        int effectCount = reader.ReadInt();
        for (int l = 0; l < effectCount; l++) {
          // The duration in seconds comes before the effect in the file, although
          // StatusEffectEntry takes the effect first.
          int seconds = reader.ReadInt();
          eStatusEffects effect = reader.ReadEnum<eStatusEffects>();
          attack.Effects.Add(new StatusEffectEntry(effect, seconds));
        }
        attack.MinDamage = reader.ReadInt();
        attack.MaxDamage = reader.ReadInt();
        // Four strings are read in order and parsed as impact type, impact sound, projectile type
        // and projectile sound.
        attack.Profile = new EffectProfile(Globals.ParseEnum<EffectTypes.eEffectTypesImpact>(reader.ReadString()), Globals.ParseEnum<EffectTypes.eEffectSounds>(reader.ReadString()), Globals.ParseEnum<EffectTypes.eEffectTypesProjectile>(reader.ReadString()), Globals.ParseEnum<EffectTypes.eEffectSounds>(reader.ReadString()), -1f);
        monster.Hits.Add(attack);
      }
      monsters[(int)id] = monster;
    }
  }
  /// <summary>
  /// Values run from None = 0 to COUNT = 137. The order must match the monster records in the data
  /// file, because Load assigns ids by position.
  /// </summary>
  public enum MonsterId {
    None,
    ArcaneArmory_DrillGolem,
    ArcaneArmory_CatBox,
    ArcaneArmory_SteamGolem,
    ArcaneArmory_Mutilator,
    ArcaneArmory_FleshGolem,
    ArcaneArmory_InsaneAlchemist,
    ArcaneArmory_MechaBat,
    ArcaneArmory_SteamTank,
    ArcaneArmory_ArcaneBattleSuit,
    ArcaneArmory_Boss_M_CT_BigTank,
    HauntedMansion_Ghost,
    HauntedMansion_Banshee,
    HauntedMansion_FlyingEye,
    HauntedMansion_Gargoyle,
    HauntedMansion_Grimoire,
    HauntedMansion_PossessedHero,
    HauntedMansion_Twins,
    HauntedMansion_WereBat,
    HauntedMansion_Slender,
    HauntedMansion_Boss_M_CT_Necrobook,
    HauntedMansion_Boss_H_FR_HandOff,
    HauntedMansion_Boss_H_BK_HandDef,
    TheBoneyard_BloodBat,
    TheBoneyard_BoneSerpent,
    TheBoneyard_Zombie,
    TheBoneyard_FlySwarm,
    TheBoneyard_Lich,
    TheBoneyard_ZomBee,
    TheBoneyard_SkeletonWarrior,
    TheBoneyard_Boss_M_CT_Nargal,
    CyclopeanPyramid_Guardian,
    CyclopeanPyramid_Scarab,
    CyclopeanPyramid_Sphinx,
    CyclopeanPyramid_HighPriest,
    CyclopeanPyramid_Mask,
    CyclopeanPyramid_Boss_M_CT_Nyarl,
    GoblinOutpost_SpearGob,
    GoblinOutpost_SwordGob,
    GoblinOutpost_PriestGob,
    GoblinOutpost_WolfGob,
    GoblinOutpost_MageGob,
    GoblinOutpost_Troll,
    GoblinOutpost_Boss_M_CT_GobArmy,
    OldVolcano_CrystalImp,
    OldVolcano_FireElemental,
    OldVolcano_FireLizard,
    OldVolcano_FireSnake,
    OldVolcano_FlyingImp,
    OldVolcano_MagicImp,
    OldVolcano_StoneMan,
    OldVolcano_Boss_M_CT_Crystal,
    OldVolcano_Boss_H_FR_Crystalguard1,
    OldVolcano_Boss_H_BK_Crystalguard2,
    AncientTemple_WitheredHusk,
    AncientTemple_EvilIdol,
    AncientTemple_CrossSacrifice,
    AncientTemple_HollowArmor,
    AncientTemple_ShinySymbol,
    AncientTemple_VaseGhost,
    AncientTemple_CoffinGate,
    AncientTemple_Boss_M_CT_LivingStones,
    DevilsReef_BlueSquid,
    DevilsReef_EyeUrchin,
    DevilsReef_BlueJelly,
    DevilsReef_GreenJelly,
    DevilsReef_RedJelly,
    DevilsReef_Hydra,
    DevilsReef_TridentFrog,
    DevilsReef_PriestFrog,
    DevilsReef_Landshark,
    DevilsReef_Boss_M_CT_GiantCrab,
    Overland_BeeSwarm,
    Overland_CatBunch,
    Overland_GreenSnake,
    Overland_HalfZombie,
    Overland_RedPriestGob,
    Overland_TinyBeetle,
    Overland_TrollPriest,
    Overland_ZombieHand,
    Overland_TinyShroom,
    Overland_SkybornBandit,
    Overland_SkybornWarrior,
    Overland_Cultist,
    Overland_Scorpion,
    Overland_Death,
    Overland_Chili,
    Overland_Puppyangler,
    Overland_Plaguey,
    Overland_GreenBandit,
    Overland_TwoFace,
    Overland_Polyp,
    Overland_Carrot,
    Overland_RingGhost,
    Overland_Necromancer,
    BytingWoods_Lesovik,
    BytingWoods_WaterGhost,
    BytingWoods_Frogling,
    BytingWoods_CyclopsTree,
    BytingWoods_BeeWitch,
    BytingWoods_EvilWitch,
    BytingWoods_RottenWitch,
    BytingWoods_Boss_M_CT_Baba,
    Meteorite_ElderHive,
    Meteorite_Eyebot,
    Meteorite_SlimPink,
    Meteorite_Tentacles,
    Meteorite_TriEye,
    Meteorite_Hatchling,
    Meteorite_Boss_M_CT_BigHeart,
    Meteorite_Boss_H_BK_Kodos,
    Meteorite_Boss_H_FR_Kang,
    Space_ScaleAngel,
    Space_SnakeStone,
    Space_SwordAngel,
    Space_PortalGuy,
    Space_ColorBall,
    Space_BabyGod,
    Space_Boss_M_CT_RedGod,
    Space_Boss_H_BK_YellowGod,
    Space_Boss_H_FR_GreenGod,
    StormyPeaks_Goat,
    StormyPeaks_BigCyclops,
    StormyPeaks_ArmourGiant,
    StormyPeaks_AngryCloud,
    StormyPeaks_DarkGiant,
    StormyPeaks_Eagle,
    StormyPeaks_Tornado,
    StormyPeaks_Boss_M_CT_Ratatosk,
    SunkenCity_Firebird,
    SunkenCity_JumpVamp,
    SunkenCity_Frogman,
    SunkenCity_GhostGirl,
    SunkenCity_Terracotta,
    SunkenCity_LionAdept,
    SunkenCity_LionMaster,
    SunkenCity_Boss_M_CT_Geisha,
    COUNT
  }
}
