/*
 * Runs a treasure room as a per-frame state machine. Heroes walk in, then the player picks one
 * hero to try the obstacle, destroys the chest with the whole party, or leaves, and the choice
 * plays out as animations, damage, deaths and finally loot. BuildScreen either draws a new
 * treasure and difficulty from the save or reads them back through Setup_RestoreState, and
 * UpdateScreen then advances m_eState each frame. The Destroy_*, Update_AllHeroesDeath and
 * Finish_Outcome methods each move the room to its next state. m_Heroes_AssignedToObstacle is
 * shared by all steps and holds the heroes in the current attempt, with the chosen hero first in
 * SelectHero mode. SyncTownState writes a layout that Setup_RestoreState must read back field for
 * field in the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Extensions;

public class RoomTreasure : ScreenBase
{
    #region Public variables
    public DungeonDecoration v_DungeonDecoration;
    public LootScreen v_Lootscreen;
    public DeathAnimation v_DeathAnimation;

    /// <summary>
    /// Indexed by hero slot. The Entering state interpolates each hero from v_HeroXBeforeIntro[i]
    /// to v_HeroX[i], and retreating heroes walk back to v_HeroX at their Position.
    /// </summary>
    public float[] v_HeroXBeforeIntro;
    public float[] v_HeroX;
    public float[] v_HeroXAfterLeaving;

    public tk2dTextMesh v_Textmesh_Obstacle;
    public tk2dTextMesh v_Textmesh_Difficulty;
    public tk2dTextMesh v_Textmesh_Message;
    
    public GameObject v_Container_Decision;

    public tk2dSprite v_TreasureChest;
    public Animation2D v_Obstacle;

    public HeroDisplay[] v_HeroDisplays;
    public tk2dTextMesh[] v_HeroAttributes;
    /// <summary>
    /// One selection button per hero slot; in SelectingHero only the buttons of living heroes are
    /// made visible.
    /// </summary>
    public tk2dButton[] v_HeroButtons;
    #endregion


    #region Private variables
    /// <summary>
    /// Current step of the room; UpdateScreen switches on it every unpaused frame.
    /// </summary>
    private RoomState m_eState;
    /// <summary>
    /// Toggle timer whose IsForward picks between hero frames; paused once a decision is made and
    /// played again for the attack animations.
    /// </summary>
    private Timer m_Timer_Heroes;
    /// <summary>
    /// One-shot timer for the intro walk, the restore delay and the reward fade-out; its progress
    /// drives hero X during Entering and obstacle alpha during Rewarding.
    /// </summary>
    private Timer m_Timer_State;
    /// <summary>
    /// Drawn at random for a fresh room or looked up by saved type and level on restore; its Type
    /// selects the tested attribute, the attack animation, the shake profile and the obstacle
    /// sprite.
    /// </summary>
    private TreasureEntry m_TreasureBundle;
    /// <summary>
    /// The hero stat tested by this treasure, set from m_TreasureBundle.Type in BuildScreen; a type
    /// outside the four cases leaves it at its previous value.
    /// </summary>
    private eHeroAttributes m_Attribute;
    private PixelEffectSequence m_OneTimeEmitter_Success;
    private PixelEffectSequence m_OneTimeEmitter_Fail;
    private PixelEffect m_PixelEffect;
    private PixelEffectSequence m_Bulkemitter_DestroyShake;
    private EffectProfile m_Emitter_Success;
    private EffectProfile m_Emitter_Fail;
    /// <summary>
    /// Indexed by (int)m_TreasureBundle.Type in Destroy_Two_Process, so the four entries must
    /// follow the order of the treasure type values.
    /// </summary>
    private EffectProfile[] m_EmittersFail;
    /// <summary>
    /// Saved state read back on restore; the Idle case of UpdateScreen uses it to decide how to
    /// resume once m_Timer_State completes.
    /// </summary>
    private RoomState m_eStateBeforeDecision;
    /// <summary>
    /// Counts failed single-hero attempts; each one lowers the loot count in ShowLoot, and the
    /// value is saved and restored with the room.
    /// </summary>
    private int m_FailedAttempts;
    private eDifficulties m_Difficulty;
    /// <summary>
    /// Heroes in the current attempt: in SelectHero mode exactly the chosen hero, in DestroyAll
    /// mode every hero that was alive when the choice was made.
    /// </summary>
    private List<CharacterHero> m_Heroes_AssignedToObstacle;
    /// <summary>
    /// Queue of fallen heroes whose death animation has not started yet; filled once on entering
    /// HeroDeaths and drained by one per finished animation.
    /// </summary>
    private List<CharacterHero> m_Heroes_Dying;
    private ChestOutcome m_DestroyMode;
    /// <summary>
    /// Result of the luck roll for the chosen hero, where true means the obstacle is beaten. It is
    /// rolled once per selection and saved, so a restored attempt keeps the same result.
    /// </summary>
    private bool m_DestroyModeHasHammer;
    #endregion


    #region Static variables
    /// <summary>
    /// In the editor ResetRoom halves this, giving a 2.1 second intro.
    /// </summary>
    private readonly float m_TIME_INTRO_DURATION = 4.2f;
    private readonly float m_TIME_HERO_MOVEMENT = 1f;
    private readonly float m_TIME_HERO_MOVEMENT_TO_TREASURE = 2f;
    private readonly float m_TIME_HERO_MOVEMENT_TO_DOOR = 0.5f;
    /// <summary>
    /// Used both as the play count of the attack animation and as the count passed to the shake
    /// sequence.
    /// </summary>
    private readonly int m_POPUP_DELAY_DECISIONS = 2;

    /// <summary>
    /// Base damage for a single failed hero, varied by m_HP_SPREAD and scaled by
    /// GameBalance.SecondaryOutput in Destroy_Two_legacy.
    /// </summary>
    private readonly float m_DAMAGE_IN_PERCENT = 50;
    /// <summary>
    /// Destroy_One_Process deals this as damage to every hero when the whole party destroys the
    /// chest.
    /// </summary>
    private readonly float m_HEALING_IN_PERCENT = 25f;
    private readonly float m_HP_SPREAD = 0.05f;

    /// <summary>
    /// ShowLoot starts from this loot count and subtracts m_REDUCE_CHANCE_PER_DIFFICULTY per failed
    /// attempt; destroying the chest subtracts m_DESTROY_DAMAGE_BY more.
    /// </summary>
    private readonly int m_REDUCE_CHANCE_AFTER_ATTEMPT_BY = 8;
    private readonly int m_REDUCE_CHANCE_PER_DIFFICULTY = 2;
    private readonly int m_DESTROY_DAMAGE_BY = 4;

    /// <summary>
    /// The luck chance runs linearly from the minimum at the level base stat to the maximum at the
    /// level's stat value, then shifts by m_DIFF_SPREAD_BY for Easy or Hard.
    /// </summary>
    private readonly float m_MIN_SUCCESS_CHANCE = 0.20f;
    private readonly float m_MAX_SUCCESS_CHANCE = 0.80f;
    private readonly float m_DIFF_SPREAD_BY = 0.15f;

    /// <summary>
    /// Three entries indexed by hero slot in Destroy_DecisionMode_2, so the party must have at most
    /// three heroes; a single chosen hero uses the middle entry.
    /// </summary>
    private readonly static float[] m_HERO_Y_POSITIONS = new float[3] { 227f, 211f, 196f };
    public readonly static float RoomExpFactor = 1.1f;
    public readonly static float BossExpFactor = 0.3f;
    public readonly static float LootGoldVariance = 0.1f;
    #endregion


    #region Destructors, Constructors, Cleanup
    public RoomTreasure() {}
    #endregion


    #region Interface
    /// <summary>
    /// Writes, in order: heroes, treasure type and level, difficulty, a zero int, failed attempts
    /// and a state; any change here must be mirrored in Setup_RestoreState. When Heroes[0] tests
    /// false or the room is Idle, nothing is written.
    /// </summary>
    public override void SyncTownState(EncryptedFileWriter b_BinaryWriter)
    {
        if (!Heroes[0] || m_eState == RoomState.Idle)
            return;

        for (int i = 0; i < Heroes.Length; i++)
            Heroes[i].Serialize(b_BinaryWriter);

        b_BinaryWriter.Write((Enum)m_TreasureBundle.Type);
        b_BinaryWriter.Write(m_TreasureBundle.Level);
        b_BinaryWriter.Write((Enum)m_Difficulty);
        // Written as a plain zero; Setup_RestoreState reads and discards it so the fields after it
        // stay aligned.
        b_BinaryWriter.Write(0);
        b_BinaryWriter.Write(m_FailedAttempts);

        // Every state from Choosing through Rewarding is saved as Choosing, so a restored attempt
        // replays from the walk to the obstacle with the saved mode, hero and roll instead of
        // resuming mid-animation.
        if (m_eState == RoomState.Choosing ||
            m_eState == RoomState.Triggering ||
            m_eState == RoomState.ApplyingHits ||
            m_eState == RoomState.HeroDeaths ||
            m_eState == RoomState.Retreating ||
            m_eState == RoomState.Rewarding)
        {
            b_BinaryWriter.Write((Enum)RoomState.Choosing);
            b_BinaryWriter.Write((Enum)m_DestroyMode);

            if (m_DestroyMode == ChestOutcome.SelectHero)
            {
                // Position is the hero slot index; restore uses it to look the hero up in Heroes.
                b_BinaryWriter.Write(GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).Position);
                b_BinaryWriter.Write(m_DestroyModeHasHammer);
            }
        }
        else
            b_BinaryWriter.Write((Enum)m_eState);
    }


    /// <summary>
    /// Order matters here. The assigned list and hero events come first, and restore or fresh setup
    /// must fill m_TreasureBundle and m_Difficulty before the texts and the obstacle sprite use
    /// them. The timers must exist before ResetRoom or the restore delay plays them.
    /// </summary>
    protected override void BuildScreen()
    {
        m_Heroes_AssignedToObstacle = new List<CharacterHero>();
        HookHeroEvents();

        //Clean up state
        for(int i = 0; i < Heroes.Length; ++i)
        {
            CharacterHero hero = Heroes[i];

            hero.RecalculateStats();
            // Every hero starts at its pre-intro X; a restore afterwards moves heroes saved past
            // the intro to v_HeroX.
            GeneralExtensions.SetLocalPosition(hero, v_HeroXBeforeIntro[i], 170f, 50f);
            // Fallen heroes stay in the party arrays but are hidden.
            if (!hero.IsAlive())
                GeneralExtensions.Deactivate(hero);

            v_HeroDisplays[i].ShowHeroWithLabel(hero, string.Empty);
            hero.AttachAnimationBehavior();
            hero.AttachMoveBehavior();
            hero.DamageFlash.Setup(hero);
        }

        bool isRestored = PendingRequest != null;
        if (isRestored)
            Setup_RestoreState(PendingRequest);
        else
            Setup_SetTexts();

        string attributeText = string.Empty;
        switch (m_TreasureBundle.Type)
        {
            case TreasureTable.eTreasureTypes.STR:
                m_Attribute = eHeroAttributes.STR;
                attributeText = LocalizeKey(TextKey.TreasureRoom_Difficulty_STR);
                break;

            case TreasureTable.eTreasureTypes.DEX:
                m_Attribute = eHeroAttributes.DEX;
                attributeText = LocalizeKey(TextKey.TreasureRoom_Difficulty_DEX);
                break;

            case TreasureTable.eTreasureTypes.INT:
                m_Attribute = eHeroAttributes.INT;
                attributeText = LocalizeKey(TextKey.TreasureRoom_Difficulty_INT);
                break;

            case TreasureTable.eTreasureTypes.FAI:
                m_Attribute = eHeroAttributes.FAI;
                attributeText = LocalizeKey(TextKey.TreasureRoom_Difficulty_FAI);
                break;
        }

        // The result is the intro text, the difficulty word and the attribute word joined by
        // spaces, followed by a trailing "!".
        string difficultyText = LocalizeKey(TextKey.TreasureRoom_Difficulty_Intro) + " ";
        switch (m_Difficulty)
        {
            case eDifficulties.Easy:
                difficultyText += LocalizeKey(TextKey.TreasureRoom_Difficulty_Easy);
                break;
            case eDifficulties.Normal:
                difficultyText += LocalizeKey(TextKey.TreasureRoom_Difficulty_Medium);
                break;
            case eDifficulties.Hard:
                difficultyText += LocalizeKey(TextKey.TreasureRoom_Difficulty_Hard);
                break;
        }
        difficultyText = difficultyText + " " + attributeText + "!";
        v_Textmesh_Difficulty.SetText(difficultyText);

        //Minigame specifics
        v_TreasureChest.SetRandomFrame("Treasure_Chest_");
        // For a STR treasure of level 2 this requests the frame "Treasure_Obstacle_STR_2_1".
        v_Obstacle.Refresh(true, "Treasure_Obstacle_" + m_TreasureBundle.Type.ToString() + "_" + m_TreasureBundle.Level.ToString() + "_1", true);
        v_Obstacle.Play();
        v_DungeonDecoration.InitDungeonDecorations();
        v_Lootscreen.SetHeroes(Heroes);

        //Internal timers
        m_Timer_State = new Timer(Timer.eTimerModes.Once, 1f, false);
        // IsForward of this toggle timer is read by the Entering and SelectingHero steps to
        // alternate hero frames.
        m_Timer_Heroes = new Timer(Timer.eTimerModes.Toggle, LootScreen.ToggleInterval, false);

        v_DeathAnimation.InitializeDeath();
        SetupFinish();
        AudioControlInstance.PlayDungeonMusic();

        UpdateHeroInfo();
        // A restored room waits DefaultFadeTime in Idle, showing the resume message, before the
        // Idle case picks up from m_eStateBeforeDecision; UpdateHeroInfo leaves the obstacle text
        // alone while Idle.
        if (isRestored)
        {
            m_Timer_State.Play(DefaultFadeTime, 0f);
            v_Textmesh_Obstacle.SetText(LocalizeKey(TextKey.MessageBattleResume));
        }
        else
        {
            v_Textmesh_Message.SetText(string.Empty);
            // A fresh room starts the intro walk and saves at once, which persists the treasure
            // entry removed from the save's queue in Setup_SetTexts.
            ResetRoom();
            SaveManager.SaveScores();
        }
    }


    /// <summary>
    /// Takes the first queued treasure type from the save and removes it, so the save's Treasures
    /// list must not be empty here.
    /// </summary>
    private void Setup_SetTexts()
    {
        TreasureTable.eTreasureTypes treasureType = 
            GeneralExtensions.GetFirst<TreasureTable.eTreasureTypes>(GameSession.CurrentSave.Treasures);
        GameSession.CurrentSave.Treasures.RemoveAt(0);

        m_TreasureBundle = TreasureTable.GetRandomTreasure(treasureType);

        // Weights for Easy, Normal and Hard in that index order, roughly a third each.
        int[] percent = {34, 33, 33};
        m_Difficulty = (eDifficulties)RandomUtil.RandomWeightedIndex(percent);

        m_FailedAttempts = 0;
    }


    /// <summary>
    /// Reads fields in exactly the order SyncTownState writes them.
    /// </summary>
    private void Setup_RestoreState(EncryptedBinaryReader b_BinaryReader)
    {
        v_Textmesh_Message.SetText(LocalizeKey(TextKey.TreasureRoom_Intro));

        for (int i = 0; i < Heroes.Length; i++)
            Heroes[i].Deserialize(b_BinaryReader);

        TreasureTable.eTreasureTypes treasureType = b_BinaryReader.ReadEnum<TreasureTable.eTreasureTypes>();
        int treasureLevel = b_BinaryReader.ReadInt();

        m_Difficulty = b_BinaryReader.ReadEnum<eDifficulties>();

        // The zero written by SyncTownState, discarded.
        b_BinaryReader.ReadInt();

        m_FailedAttempts = b_BinaryReader.ReadInt();

        // Older save formats carry an extra string at this point; it is read and dropped to reach
        // the state field.
        if (b_BinaryReader.formatVersion < 11)
            b_BinaryReader.ReadString();

        m_TreasureBundle = TreasureTable.GetTreasure(treasureType, treasureLevel);

        m_eStateBeforeDecision = b_BinaryReader.ReadEnum<RoomState>();

        // Mode, hero slot and roll exist in the stream only when the saved state is Choosing,
        // matching the writer.
        if (m_eStateBeforeDecision == RoomState.Choosing)
        {
            m_DestroyMode = b_BinaryReader.ReadEnum<ChestOutcome>();

            if (m_DestroyMode == ChestOutcome.SelectHero)
            {
                m_Heroes_AssignedToObstacle = new List<CharacterHero>();
                m_Heroes_AssignedToObstacle.Add(Heroes[b_BinaryReader.ReadInt()]);
                m_DestroyModeHasHammer = b_BinaryReader.ReadBool();
            }
        }

        // Heroes saved after the intro go straight to their room X; an Entering save leaves them
        // at the pre-intro X so ResetRoom replays the walk.
        if (m_eStateBeforeDecision != RoomState.Entering)
            for (int i = 0; i < Heroes.Length; i++)
                GeneralExtensions.SetLocalX(Heroes[i], v_HeroX[i]);

        // Relies on RoomState declaration order. Entering through Rewarding resume via Idle, while
        // ShowingResult, LootingGoods, Leaving and Fleeing advance to the next dungeon step right
        // away.
        if (m_eStateBeforeDecision <= RoomState.Rewarding)
            m_eState = RoomState.Idle;
        else
            LeaveRoom();
    }


    /// <summary>
    /// Builds the effect profiles and pixel effect sequences once per screen.
    /// m_Bulkemitter_DestroyShake starts with the first fail profile and gets its actual profile
    /// from SetCurve before each play.
    /// </summary>
    private void SetupFinish()
    {
        m_Emitter_Success = new EffectProfile(EffectTypes.eEffectTypesImpact.IceNova, EffectTypes.eEffectSounds.Heal,
                                                EffectTypes.eEffectTypesProjectile.None, EffectTypes.eEffectSounds.None,
                                                -1f);
        m_Emitter_Fail = new EffectProfile(EffectTypes.eEffectTypesImpact.Explosion, EffectTypes.eEffectSounds.SpellExplosion_1,
                                                    EffectTypes.eEffectTypesProjectile.None, EffectTypes.eEffectSounds.None,
                                                    -1f);

        m_EmittersFail = new EffectProfile[4];
        m_EmittersFail[0] = new EffectProfile(EffectTypes.eEffectTypesImpact.Blunt, EffectTypes.eEffectSounds.Blunt,
                                                            EffectTypes.eEffectTypesProjectile.None, EffectTypes.eEffectSounds.None,
                                                            -1f);
        m_EmittersFail[1] = new EffectProfile(EffectTypes.eEffectTypesImpact.Pierce, EffectTypes.eEffectSounds.Arrow,
                                                            EffectTypes.eEffectTypesProjectile.None, EffectTypes.eEffectSounds.None,
                                                            -1f);
        m_EmittersFail[2] = new EffectProfile(EffectTypes.eEffectTypesImpact.MagicExplosion, EffectTypes.eEffectSounds.Electrocute,
                                                            EffectTypes.eEffectTypesProjectile.None, EffectTypes.eEffectSounds.None,
                                                            -1f);
        m_EmittersFail[3] = new EffectProfile(EffectTypes.eEffectTypesImpact.ThunderboltExplosion, EffectTypes.eEffectSounds.Wail,
                                                            EffectTypes.eEffectTypesProjectile.None, EffectTypes.eEffectSounds.None,
                                                            -1f);

        // One PixelEffect instance is spawned here and shared by every DamageFlash.ShowDamage call
        // in the room.
        m_PixelEffect = PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_Effect).GetComponent<PixelEffect>();
        m_PixelEffect.Finish();

        m_OneTimeEmitter_Success = new PixelEffectSequence();
        // The success and fail sequences use identical placement around the chest and differ only
        // in their effect profile.
        m_OneTimeEmitter_Success.Configure(m_Emitter_Success, 15, 0.2f, GeneralExtensions.GetLocalPosition(v_TreasureChest).x - 50f, GeneralExtensions.GetLocalPosition(v_TreasureChest).x + 50f, BattleGUI.HeroRowY + 5f, BattleGUI.HeroRowY + 45f, 9f);

        m_OneTimeEmitter_Fail = new PixelEffectSequence();
        m_OneTimeEmitter_Fail.Configure(m_Emitter_Fail, 15, 0.2f, GeneralExtensions.GetLocalPosition(v_TreasureChest).x - 50f, GeneralExtensions.GetLocalPosition(v_TreasureChest).x + 50f, BattleGUI.HeroRowY + 5f, BattleGUI.HeroRowY + 45f, 9f);

        m_Bulkemitter_DestroyShake = new PixelEffectSequence();
        m_Bulkemitter_DestroyShake.Configure(GeneralExtensions.GetFirst<EffectProfile>(m_EmittersFail), m_POPUP_DELAY_DECISIONS, m_TIME_HERO_MOVEMENT_TO_DOOR * 2f, GeneralExtensions.GetLocalPosition(v_TreasureChest).x, GeneralExtensions.GetLocalPosition(v_TreasureChest).x, BattleGUI.HeroRowY + 16f, BattleGUI.HeroRowY + 16f, 9f);
    }


    /// <summary>
    /// Each state waits on timers, movement or animations and then calls the method that sets the
    /// next state; nothing advances while Globals.pPause is set.
    /// </summary>
    protected override void UpdateScreen()
    {
        if (Globals.pPause)
            return;

        switch (m_eState)
        {
            // Idle is set only by a restore. Once the delay timer completes, it resumes the saved
            // step, and each method called here sets a new state.
            case RoomState.Idle:
                if (m_Timer_State.IsComplete())
                {
                    switch (m_eStateBeforeDecision)
                    {
                        case RoomState.Entering:
                            ResetRoom();
                            break;

                        case RoomState.SelectingHero:
                            Destroy_Two_Init();
                            break;

                        case RoomState.Choosing:
                            switch (m_DestroyMode)
                            {
                                case ChestOutcome.SelectHero:
                                    Destroy_DecisionMode_1(GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).Position, true);
                                    break;

                                case ChestOutcome.DestroyAll:
                                    Destroy_DecisionMode_2();
                                    break;
                            }
                            break;
                    }
                }

                UpdateHeroInfo();
                break;

            case RoomState.Entering:
                for (int i = 0; i < Heroes.Length; ++i)
                {
                    // Linear walk: at 25% progress with a start of 0 and a target of 100, the hero
                    // stands at 25.
                    GeneralExtensions.SetLocalX(Heroes[i], v_HeroXBeforeIntro[i] + m_Timer_State.GetProgress() * (v_HeroX[i] - v_HeroXBeforeIntro[i]));

                    if (m_Timer_Heroes.IsForward())
                        Heroes[i].PlayIdle(true);
                    else
                        Heroes[i].PlayFrame(Character.eAnimationFrames.Walking, false);
                }

                if (m_Timer_State.IsComplete())
                    Intro_Finish();

                break;

            case RoomState.SelectingHero:
                Update_DestroyMode_Two();
                break;

            case RoomState.Choosing:
                // Waits until every assigned hero has stopped moving. In DestroyAll the first
                // assigned hero then faces right and the others face left.
                bool __canDecide = true;
                for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
                    if (m_Heroes_AssignedToObstacle[i].moveBehavior.IsMoving())
                    {
                        __canDecide = false;
                        break;
                    }

                if (__canDecide)
                {
                    for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
                    {
                        if (m_DestroyMode == ChestOutcome.DestroyAll)
                            m_Heroes_AssignedToObstacle[i].animationBehavior.SetFacing(i > 0 ? eDirections.Left : eDirections.Right);
                    }

                    Destroy_Two_Process();
                }
                break;

            case RoomState.Triggering:
                // Waits for every assigned hero's attack animation to end, then resolves the roll
                // for a single hero or deals damage to the whole party.
                bool __checkRoutines = true;
                for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
                {
                    if (m_Heroes_AssignedToObstacle[i].animationBehavior.IsPlaying())
                    {
                        __checkRoutines = false;
                        break;
                    }
                }

                if (__checkRoutines)
                {
                    if (m_DestroyMode == ChestOutcome.SelectHero)
                    {
                        if (m_DestroyModeHasHammer)
                            Destroy_Two_UseHammer();

                        else
                            Destroy_Two_legacy();
                    }
                    else
                    {
                        Destroy_One_Process();
                        break;
                    }
                }
                break;

            case RoomState.ApplyingHits:
                // Steps each damage flash. A finished flash refreshes the hero panels once and has
                // its flag cleared so the refresh is not repeated.
                for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
                {
                    m_Heroes_AssignedToObstacle[i].DamageFlash.UpdateAnimation();

                    if (m_Heroes_AssignedToObstacle[i].DamageFlash.IsFinished)
                    {
                        UpdateHeroInfo();
                        m_Heroes_AssignedToObstacle[i].DamageFlash.IsFinished = false;
                    }
                }

                // Death handling begins only once no flash is still animating.
                bool allHeroesDead_Finished = true;
                for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
                {
                    if (m_Heroes_AssignedToObstacle[i].DamageFlash.IsAnimating())
                    {
                        allHeroesDead_Finished = false;
                        break;
                    }
                }

                if (allHeroesDead_Finished)
                    Update_AllHeroesDeath();

                break;

            case RoomState.HeroDeaths:
                // Each finished death animation calls Update_AllHeroesDeath again to start the
                // next one.
                v_DeathAnimation.UpdateDeath();

                if (v_DeathAnimation.IsFinished())
                    Update_AllHeroesDeath();

                break;

            case RoomState.Retreating:
                // Retreating heroes are released once all have stopped: animation stopped, facing
                // right, and then the outcome is settled.
                bool allHeroesFinished = true;
                for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
                {
                    if (m_Heroes_AssignedToObstacle[i].moveBehavior.IsMoving())
                    {
                        allHeroesFinished = false;
                        break;
                    }
                }

                if (allHeroesFinished)
                {
                    for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
                    {
                        m_Heroes_AssignedToObstacle[i].animationBehavior.Stop();
                        m_Heroes_AssignedToObstacle[i].animationBehavior.SetFacing(eDirections.Right);
                    }

                    Finish_Outcome();
                }
                break;

            case RoomState.Rewarding:
                // The obstacle fades out over the timer; the outcome waits for the timer and for
                // both one-time emitters to finish.
                v_Obstacle.SetAlpha(1f - m_Timer_State.GetProgress());

                if (m_Timer_State.IsComplete() && m_OneTimeEmitter_Success.IsFinished() && m_OneTimeEmitter_Fail.IsFinished())
                    Finish_Outcome();

                break;

            case RoomState.ShowingResult:

                // Waits until the achievement popup is no longer visible before opening the loot
                // screen.
                if (!v_Popup_Achievement.IsVisible())
                {
                    m_eState = RoomState.LootingGoods;
                    UpdateHeroInfo();
                    v_Lootscreen.Show(true);
                }

                break;

            case RoomState.LootingGoods:
                if (v_Lootscreen.IsFinished())
                    LeaveRoom();

                break;
        }
    }


    /// <summary>
    /// Starts a single-hero attempt for slot idx_Chosen, and does nothing for a fallen hero outside
    /// a restore. A fresh call rolls m_DestroyModeHasHammer from the hero's luck chance and saves,
    /// while a restored call keeps the saved roll. The hero then walks to the middle obstacle
    /// position, and Choosing waits for the walk to end.
    /// </summary>
    private void Destroy_DecisionMode_1(int idx_Chosen, bool isRestored = false)
    {
        if (!Heroes[idx_Chosen].IsAlive())
        {
            // A restored hero who already fell goes straight to the failed-attempt outcome.
            if (isRestored)
                Finish_Outcome();
            return;
        }

        m_eState = RoomState.Choosing;
        m_DestroyMode = ChestOutcome.SelectHero;
        m_Heroes_AssignedToObstacle.Clear();
        m_Heroes_AssignedToObstacle.Add(Heroes[idx_Chosen]);
        m_Timer_Heroes.Pause();

        v_Textmesh_Message.SetText(GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).GetName() + " " + LocalizeKey(TextKey.TreasureRoom_Try));

        if (!isRestored)
        {
            CharacterHero hero = GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle);
            float luckChance = CalculateHeroLuckEvaluation(hero);

            // With a luck chance of 0.5 this succeeds about half the time; the result is fixed
            // before any animation plays.
            m_DestroyModeHasHammer = RandomUtil.RollChance(luckChance);
            SaveManager.SaveCollection();
        }
        GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).moveBehavior.MoveTo(m_HERO_Y_POSITIONS[1], m_TIME_HERO_MOVEMENT);
        GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1f);
        UpdateHeroInfo();
    }


    /// <summary>
    /// Starts the whole-party attempt. Every living hero is assigned and walks to the position of
    /// its own slot, and fallen heroes are skipped. No roll is made: the outcome is damage to all
    /// assigned heroes.
    /// </summary>
    private void Destroy_DecisionMode_2()
    {
        m_eState = RoomState.Choosing;
        m_DestroyMode = ChestOutcome.DestroyAll;
        SaveManager.SaveCollection();

        m_Heroes_AssignedToObstacle.Clear();
        m_Timer_Heroes.Pause();
        v_Textmesh_Message.SetText(LocalizeKey(TextKey.TreasureRoom_Destroy_Intro));

        for (int i = 0; i < Heroes.Length; ++i)
        {
            var hero = Heroes[i];
            if (!hero.IsAlive())
                continue;
            hero.moveBehavior.MoveTo(m_HERO_Y_POSITIONS[i], m_TIME_HERO_MOVEMENT);
            hero.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1f);
            m_Heroes_AssignedToObstacle.Add(hero);
        }
        UpdateHeroInfo();
    }


    /// <summary>
    /// Returns to hero selection with no assigned heroes. Used after the intro, on restore, and
    /// after a failed attempt that left someone alive.
    /// </summary>
    private void Destroy_Two_Init()
    {
        m_Heroes_AssignedToObstacle.Clear();
        m_eState = RoomState.SelectingHero;
        UpdateHeroInfo();
        // Restarts the frame toggle with m_TIME_HERO_MOVEMENT_TO_DOOR as its duration for the
        // selection screen.
        m_Timer_Heroes.Play(m_TIME_HERO_MOVEMENT_TO_DOOR, 0f);
        SaveManager.SaveCollection();
    }


    /// <summary>
    /// Plays the attack. A single hero uses the animation and shake profile of the treasure type,
    /// while the whole party uses melee and the first fail profile; Triggering then waits for the
    /// animations to end.
    /// </summary>
    private void Destroy_Two_Process()
    {
        m_Timer_Heroes.Play(LootScreen.ToggleInterval, 0f);
        BehaviorAnimation.eAnimations animation = BehaviorAnimation.eAnimations.OnceMelee;

        if (m_DestroyMode == ChestOutcome.SelectHero)
        {
            switch (m_TreasureBundle.Type)
            {
                case TreasureTable.eTreasureTypes.STR:
                    animation = BehaviorAnimation.eAnimations.OnceMelee;
                    break;
                case TreasureTable.eTreasureTypes.DEX:
                    animation = BehaviorAnimation.eAnimations.OnceRanged;
                    break;
                case TreasureTable.eTreasureTypes.INT:
                    animation = BehaviorAnimation.eAnimations.OnceMagic;
                    break;
                case TreasureTable.eTreasureTypes.FAI:
                    animation = BehaviorAnimation.eAnimations.OncePray;
                    break;
            }
            // Casting the type to an index requires its value to be 0 to 3, matching the length of
            // m_EmittersFail.
            m_Bulkemitter_DestroyShake.SetCurve(m_EmittersFail[(int)m_TreasureBundle.Type]);
            m_Bulkemitter_DestroyShake.PlayAllStaggered();
        }
        else
        {
            m_Bulkemitter_DestroyShake.SetCurve(m_EmittersFail[0]);
            m_Bulkemitter_DestroyShake.PlayAllStaggered();
        }

        for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
            m_Heroes_AssignedToObstacle[i].animationBehavior.PlayAnimation(animation, m_POPUP_DELAY_DECISIONS, -1f);

        m_eState = RoomState.Triggering;
    }


    /// <summary>
    /// Successful roll: shows the treasure text for the hero and plays the success burst. Rewarding
    /// then fades out the obstacle over m_TIME_HERO_MOVEMENT_TO_TREASURE before Finish_Outcome.
    /// </summary>
    private void Destroy_Two_UseHammer()
    {
        SetHeroMessage(m_TreasureBundle.Icon);
        UpdateHeroInfo();
        m_OneTimeEmitter_Success.PlayAllStaggered();
        m_eState = RoomState.Rewarding;
        m_Timer_State.Play(m_TIME_HERO_MOVEMENT_TO_TREASURE, 0f);
    }


    /// <summary>
    /// Failed roll: the chosen hero takes damage, the flash is shown, and ApplyingHits waits for
    /// it.
    /// </summary>
    private void Destroy_Two_legacy()
    {
        EffectResult result = new EffectResult(GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle));
        result.DisplayMode = EffectResult.eNumberDisplayModes.Damage;
        // About 50, varied by the 0.05 spread, multiplied by GameBalance.SecondaryOutput and
        // rounded. If the varied value were exactly 50 and SecondaryOutput were 2, the hero would
        // take 100.
        result.Value = Globals.RoundToInt(RandomUtil.VaryFloat(m_DAMAGE_IN_PERCENT, m_HP_SPREAD) * GameBalance.SecondaryOutput);
        GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).TakeDamage(result.Value);
        GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).DamageFlash.ShowDamage(result, m_PixelEffect);
        m_eState = RoomState.ApplyingHits;
        SetHeroMessage(m_TreasureBundle.Description);
    }


    /// <summary>
    /// Whole-party outcome: every assigned hero takes damage based on m_HEALING_IN_PERCENT, then
    /// ApplyingHits plays the flashes. Unlike the single-hero path there is no roll.
    /// </summary>
    private void Destroy_One_Process()
    {
        for (int i = 0; i < m_Heroes_AssignedToObstacle.Count; i++)
        {
            EffectResult result = new EffectResult(m_Heroes_AssignedToObstacle[i]);
            result.DisplayMode = EffectResult.eNumberDisplayModes.Damage;
            result.Value = Globals.RoundToInt(RandomUtil.VaryFloat(m_HEALING_IN_PERCENT, m_HP_SPREAD) * GameBalance.SecondaryOutput);
            m_Heroes_AssignedToObstacle[i].TakeDamage(result.Value);
            m_Heroes_AssignedToObstacle[i].DamageFlash.ShowDamage(result, m_PixelEffect);
        }
        m_eState = RoomState.ApplyingHits;
        v_Textmesh_Message.SetText(LocalizeKey(TextKey.TreasureRoom_Destroy_Damage));
    }


    /// <summary>
    /// Maps the treasure's attribute linearly from GameBalance.GetLevelBase() (chance 0.2) to
    /// GetLevelExp at the hero's level (chance 0.8), shifts by 0.15 for Easy or Hard, and clamps to
    /// 0.01..0.9. Example: base 10, max 30 and stat 20 give percent 0.5 and chance 0.5; Hard makes
    /// it 0.35 and Easy 0.65. A stat well below the base falls to the 0.01 floor.
    /// </summary>
    private float CalculateHeroLuckEvaluation(CharacterHero hero)
    {
        int awarenessMIN = GameBalance.GetLevelBase();
        int awarenessMAX = GameBalance.GetLevelExp(hero.GetLevel());

        int currentAttribute = 0;
            switch (m_TreasureBundle.Type)
            {
                case TreasureTable.eTreasureTypes.STR:
                    currentAttribute = hero.GetBaseStat(eHeroAttributes.STR);
            break;

                case TreasureTable.eTreasureTypes.DEX:
                    currentAttribute = hero.GetBaseStat(eHeroAttributes.DEX);
            break;

                case TreasureTable.eTreasureTypes.INT:
                    currentAttribute = hero.GetBaseStat(eHeroAttributes.INT);
            break;

                case TreasureTable.eTreasureTypes.FAI:
                    currentAttribute = hero.GetBaseStat(eHeroAttributes.FAI);
            break;
        }
            // The float cast on awarenessMIN makes the division floating point; with ints alone,
            // 10/20 would truncate to 0.
            float percent = (currentAttribute - awarenessMIN) / (awarenessMAX - (float)awarenessMIN);
            float luckChance = m_MIN_SUCCESS_CHANCE + ((m_MAX_SUCCESS_CHANCE - m_MIN_SUCCESS_CHANCE) * percent);
            float chance = luckChance;

            switch (m_Difficulty)
            {
                case eDifficulties.Easy:
                    chance += m_DIFF_SPREAD_BY;
                    break;
                case eDifficulties.Hard:
                    chance -= m_DIFF_SPREAD_BY;
                    break;
            }
            return Globals.ClampFloat(chance, 0.01f, 0.9f);
        }


    /// <summary>
    /// Alternates idle frames of the first three heroes on the toggle timer while the player
    /// chooses.
    /// </summary>
    private void Update_DestroyMode_Two()
    {
        for (int i = 0; i < 3; ++i)
        {
            if (m_Timer_Heroes.IsForward())
                Heroes[i].PlayIdle(true);

            else
                Heroes[i].PlayIdle(false);
        }
    }


    /// <summary>
    /// Refreshes the three hero panels with the tested stat and the luck chance, for example "STR:
    /// 12\n50% Chance". It then shows or hides the panels, buttons and texts for the current state,
    /// always touching slots 0 to 2.
    /// </summary>
    private void UpdateHeroInfo()
    {
        for (int i = 0; i < 3; ++i)
        {
            v_HeroDisplays[i].Refresh();
            string s = m_Attribute.ToString() + ": " + Heroes[i].GetBaseStat(m_Attribute).ToString();
            s += "\n" + Globals.RoundToInt(Globals.FloatToPercent(CalculateHeroLuckEvaluation(Heroes[i]))) + "% Chance";
            v_HeroAttributes[i].SetText(s);
        }

        // While Idle, the obstacle text is left as set by BuildScreen, so the resume message stays
        // visible during the restore delay.
        if (m_eState != RoomState.Idle)
            v_Textmesh_Obstacle.SetText(m_TreasureBundle.Name);

        switch (m_eState)
        {
            case RoomState.Entering:
                GeneralExtensions.Deactivate(v_Container_Decision);
                for (int i = 0; i < 3; ++i)
                    GeneralExtensions.Deactivate(v_HeroDisplays[i]);

                GeneralExtensions.Deactivate(v_Textmesh_Obstacle);
                GeneralExtensions.Deactivate(v_Textmesh_Difficulty);
                GeneralExtensions.Deactivate(v_Textmesh_Message);
                break;

            case RoomState.Idle:
                GeneralExtensions.Deactivate(v_Container_Decision);
                for (int i = 0; i < 3; ++i)
                    GeneralExtensions.Deactivate(v_HeroDisplays[i]);

                GeneralExtensions.Activate(v_Textmesh_Obstacle);
                GeneralExtensions.Deactivate(v_Textmesh_Difficulty);
                GeneralExtensions.Deactivate(v_Textmesh_Message);
                break;

            case RoomState.LootingGoods:
            case RoomState.Leaving:
            case RoomState.Fleeing:
                GeneralExtensions.Deactivate(v_Container_Decision);
                for (int i = 0; i < 3; ++i)
                    GeneralExtensions.Deactivate(v_HeroDisplays[i]);

                GeneralExtensions.Deactivate(v_Textmesh_Obstacle);
                GeneralExtensions.Deactivate(v_Textmesh_Difficulty);
                GeneralExtensions.Deactivate(v_Textmesh_Message);
                break;
                
            case RoomState.SelectingHero:
                GeneralExtensions.Activate(v_Container_Decision);
                GeneralExtensions.Activate(v_Textmesh_Obstacle);
                GeneralExtensions.Activate(v_Textmesh_Difficulty);
                GeneralExtensions.Activate(v_Textmesh_Message);

                for (int i = 0; i < 3; ++i)
                {
                    GeneralExtensions.Activate(v_HeroDisplays[i]);
                    GeneralExtensions.Activate(v_HeroButtons[i]);
                    GeneralExtensions.SetVisible(v_HeroButtons[i], Heroes[i].IsAlive());
                    GeneralExtensions.SetColor(v_HeroButtons[i], Globals.PaleYellow);
                }
                break;

            case RoomState.Choosing:
            case RoomState.Triggering:
            case RoomState.ApplyingHits:
            case RoomState.HeroDeaths:
            case RoomState.Retreating:
            case RoomState.Rewarding:
                GeneralExtensions.Deactivate(v_Container_Decision);
                GeneralExtensions.Activate(v_Textmesh_Obstacle);
                GeneralExtensions.Activate(v_Textmesh_Difficulty);
                GeneralExtensions.Activate(v_Textmesh_Message);

                for (int i = 0; i < 3; ++i)
                {
                    GeneralExtensions.Activate(v_HeroDisplays[i]);
                    GeneralExtensions.Deactivate(v_HeroButtons[i]);
                }
                break;
        }
    }


    /// <summary>
    /// Starts the intro: heroes go back to their pre-intro X, the state becomes Entering, the
    /// toggle timer restarts, and m_Timer_State runs the intro length that Entering turns into
    /// walking progress.
    /// </summary>
    public void ResetRoom()
    {
        GeneralExtensions.Deactivate(v_Container_Decision);

        if (UnityEngine.Application.isEditor)
            m_Timer_State.Play(m_TIME_INTRO_DURATION * 0.5f, 0f);
        else
            m_Timer_State.Play(m_TIME_INTRO_DURATION, 0f);

        for (int i = 0; i < Heroes.Length; ++i)
        {
            GeneralExtensions.SetLocalX(Heroes[i], v_HeroXBeforeIntro[i]);
        }

        m_eState = RoomState.Entering;
        m_Timer_Heroes.Restart();
        UpdateHeroInfo();
        v_Textmesh_Message.SetText(string.Empty);
    }


    private void Intro_Finish()
    {
        Destroy_Two_Init();
        v_Textmesh_Message.SetText(LocalizeKey(TextKey.TreasureRoom_Intro));
    }
    #endregion


    #region Implementation
    /// <summary>
    /// Applies gender forms for the first assigned hero to text, then replaces each "*H*" with that
    /// hero's name; it needs a non-empty assigned list.
    /// </summary>
    private void SetHeroMessage(string text)
    {
        v_Textmesh_Message.SetText(GermanGrammar.ApplyGenderForms(text, GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).GetGender()).Replace("*H*", GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle).GetName()));
    }


    /// <summary>
    /// Called first from ApplyingHits and then after each finished death animation. The first call
    /// switches to HeroDeaths and queues the assigned heroes that have fallen, and each call starts
    /// one death animation. When the queue is empty, a single hero retreats, a wiped party ends the
    /// dungeon, and otherwise the destroyed chest rewards.
    /// </summary>
    private void Update_AllHeroesDeath()
    {
        if (m_eState != RoomState.HeroDeaths)
        {
            m_eState = RoomState.HeroDeaths;
            m_Heroes_Dying = new List<CharacterHero>();
            foreach (CharacterHero current in m_Heroes_AssignedToObstacle)
            {
                if (!current.IsAlive())
                    m_Heroes_Dying.Add(current);
            }
        }

        if (GeneralExtensions.IsEmpty(m_Heroes_Dying))
        {
            if (m_DestroyMode == ChestOutcome.SelectHero)
                AcceptAllSurvivingHeroes();
            else if (AreAllHeroesDead())
                Finish_Outcome();
            else
            {
                v_Textmesh_Message.SetText(LocalizeKey(TextKey.TreasureRoom_Destroy_Finished));
                UpdateHeroInfo();
                m_OneTimeEmitter_Fail.PlayAllStaggered();
                m_eState = RoomState.Rewarding;
                m_Timer_State.Play(m_TIME_HERO_MOVEMENT_TO_TREASURE, 0f);
            }
        }
        else
        {
            // Deaths play one at a time, in the order of m_Heroes_AssignedToObstacle.
            v_DeathAnimation.BeginDeath(GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_Dying));
            m_Heroes_Dying.RemoveAt(0);
        }
    }


    /// <summary>
    /// Living assigned heroes walk back to v_HeroX at their slot, and fallen ones are stopped in
    /// place; Retreating then waits for all of them to stop.
    /// </summary>
    private void AcceptAllSurvivingHeroes()
    {
        foreach (CharacterHero current2 in m_Heroes_AssignedToObstacle)
        {
            if (current2.IsAlive())
            {
                current2.moveBehavior.MoveTo(v_HeroX[current2.Position], m_TIME_HERO_MOVEMENT);
                current2.animationBehavior.PlayAnimation(BehaviorAnimation.eAnimations.LoopWalking, 1, -1f);
            }
            else
                current2.moveBehavior.Stop();
        }
        m_eState = RoomState.Retreating;
    }


    /// <summary>
    /// Records the outcome in the save, then branches. A successful roll grants loot; a failed roll
    /// increments m_FailedAttempts and returns to selection if anyone lives; a destroyed chest
    /// grants loot if anyone lives. If every hero is dead, the dungeon ends at
    /// CampaignSave.Tier.Low and the room becomes Fleeing.
    /// </summary>
    private void Finish_Outcome()
    {
        GameSession.CurrentSave.RecordRoomOutcome(m_DestroyMode, m_DestroyModeHasHammer, m_Heroes_AssignedToObstacle);

        bool allHeroesDead = false;
        switch (m_DestroyMode)
        {
            case ChestOutcome.SelectHero:
                if (m_DestroyModeHasHammer)
                {
                    CharacterHero hero = GeneralExtensions.GetFirst<CharacterHero>(m_Heroes_AssignedToObstacle);
                    float luckChance = CalculateHeroLuckEvaluation(hero);
                    // The achievement receives the success chance as a whole percent, so 0.35
                    // becomes 35.
                    AchievementManager.ProcessValueAtMost(Globals.RoundToInt(Globals.FloatToPercent(luckChance)));
                    ShowLoot();
                    m_eState = RoomState.ShowingResult;
                }
                else
                {
                    m_FailedAttempts++;
                    allHeroesDead = AreAllHeroesDead();
                    if (!allHeroesDead)
                    {
                        Destroy_Two_Init();
                        SaveManager.SaveScores();
                    }
                }
                break;

            case ChestOutcome.DestroyAll:
                allHeroesDead = AreAllHeroesDead();
                if (!allHeroesDead)
                {
                    ShowLoot();
                    m_eState = RoomState.ShowingResult;
                }
                break;
        }

        if (allHeroesDead)
        {
            m_eState = RoomState.Fleeing;
            GameSession.FinishDungeon(CampaignSave.Tier.Low);
        }
    }


    /// <summary>
    /// Checks the whole party, not only the assigned heroes; an empty Heroes array counts as all
    /// dead.
    /// </summary>
    private bool AreAllHeroesDead()
    {
        foreach (CharacterHero hero in Heroes)
        {
            if (hero.IsAlive())
                return false;
        }
        return true;
    }


    /// <summary>
    /// The loot count is 8 minus 2 per failed attempt, clamped at zero: 0 fails give 8, 2 give 4,
    /// and 4 or more give 0. Destroying the chest switches the source to Boss and subtracts 4 after
    /// the clamp, so 0 fails give 4 and 3 fails give 2 - 4 = -2.
    /// </summary>
    private void ShowLoot()
    {
        int lootCount = Globals.ClampNonNegative(m_REDUCE_CHANCE_AFTER_ATTEMPT_BY - m_FailedAttempts * m_REDUCE_CHANCE_PER_DIFFICULTY);
        LootScreen.LootSourceType lootSource = LootScreen.LootSourceType.Room;

        if (m_DestroyMode == ChestOutcome.DestroyAll)
        {
            lootSource = LootScreen.LootSourceType.Boss;
            lootCount -= m_DESTROY_DAMAGE_BY;
        }

        v_Lootscreen.Populate(lootSource, null, lootCount);
    }


    /// <summary>
    /// Hands control back to the dungeon flow; also called during restore for saves past Rewarding.
    /// </summary>
    private void LeaveRoom()
    {
        GameSession.AdvanceDungeonStep();
    }
    #endregion


    #region Events
    /// <summary>
    /// Button handlers for hero slots 0, 1 and 2.
    /// </summary>
    public void EventSelectHero1()
    {
        Destroy_DecisionMode_1(0);
    }


    public void EventSelectHero2()
    {
        Destroy_DecisionMode_1(1);
    }


    public void EventSelectHero3()
    {
        Destroy_DecisionMode_1(2);
    }


    public void EventButtonDestroy()
    {
        Destroy_DecisionMode_2();
    }


    /// <summary>
    /// Leaving hides the room UI first. The assigned list is cleared before recording, so the leave
    /// outcome is stored with no heroes.
    /// </summary>
    public void EventButtonLeave()
    {
        m_eState = RoomState.Leaving;
        UpdateHeroInfo();
        m_Heroes_AssignedToObstacle.Clear();
        GameSession.CurrentSave.RecordRoomOutcome(ChestOutcome.LeaveRoom, false, m_Heroes_AssignedToObstacle);
        LeaveRoom();
    }


    /// <summary>
    /// Back skips the loot screen when it is up; otherwise it tries to close popups and opens pause
    /// when TryCloseAll returns true.
    /// </summary>
    public override void EventSystemButtonBack()
    {
        if (v_Lootscreen.IsActive())
            v_Lootscreen.EventSkipLoot();

        else if (Popup.TryCloseAll())
            EventButtonPause();
    }
    #endregion


    /// <summary>
    /// Declaration order matters: Setup_RestoreState resumes any state up to Rewarding and leaves
    /// for later ones, so new states must be placed with that comparison in mind. Idle is set only
    /// on restore.
    /// </summary>
    private enum RoomState
    {
        Entering,
        SelectingHero,
        Choosing,
        Triggering,
        ApplyingHits,
        HeroDeaths,
        Retreating,
        Rewarding,
        ShowingResult,
        LootingGoods,
        Leaving,
        Fleeing,
        Idle
    }


    /// <summary>
    /// The values line up with the 34/33/33 weight array in Setup_SetTexts, which casts the chosen
    /// index to this type.
    /// </summary>
    private enum eDifficulties
    {
        Easy, Normal, Hard
    }


    /// <summary>
    /// Saved in SyncTownState and passed to RecordRoomOutcome; LeaveRoom is only ever recorded,
    /// never stored in m_DestroyMode.
    /// </summary>
    public enum ChestOutcome
    {
        SelectHero,
        DestroyAll,
        LeaveRoom
    }
}
