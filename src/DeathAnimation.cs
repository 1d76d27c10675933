/*
 * Plays the death sequence of a battle character. It swaps the character's material for one that
 * samples a 32×32 mask texture, then rewrites that texture one texel per time step in a shuffled
 * order. InitializeDeath must run once first to build the texture, texel list, timers and
 * explosion profile. BeginDeath then picks a routine from the character kind, and UpdateDeath is
 * called each frame until IsFinished turns true. Ordinary enemies just dissolve. Heroes get a
 * reaper that lowers, lifts and carries away the soul. Bosses chain three dissolve passes with
 * pauses, a screen-wide overlay fade and an explosion sequence. All stages share m_Timer, the
 * texture and the texel cursor.
 */
using System.Collections.Generic;
using Extensions;
using UnityEngine;

public class DeathAnimation : MonoBehaviour
{

    /// <summary>
    /// Shared death material; its _DeathTex is the mask texture built in InitializeDeath, and it
    /// replaces the dying character's material.
    /// </summary>
    public Material v_Material_DeathAnimation;
    /// <summary>
    /// Full-screen overlay used only by the boss routine; it is faded in and out through
    /// SetScreenFadingAlpha.
    /// </summary>
    public tk2dSprite v_ScreenFadingBossDeath;
    public Animation2D v_Reaper;
    public Animation2D RayAnimation;
    public Animation2D v_Soul;

    private const float c_FirstStepDuration = 1.5f;
    /// <summary>
    /// Time given to the hero's death speech bubble in BeginDeath; the reaper only starts once that
    /// bubble is hidden.
    /// </summary>
    private const float c_ThirdStepDuration = 1.75f;
    /// <summary>
    /// Seconds per texel for ordinary enemies: 1024 texels × 0.0014648438 ≈ 1.5 s for a full pass.
    /// </summary>
    private const float c_TimeStepForBattleUnits = 0.0014648438f;
    /// <summary>
    /// Seconds per texel for bosses and heroes: 1024 × 0.0017578126 ≈ 1.8 s per pass.
    /// </summary>
    private const float c_TimeStepForBoss = 0.0017578126f;
    private const float c_TimeStepForHero = 0.0017578126f;
    private const float c_FlashDuration = 0.25f;
    private const float c_PauseDuration = 0.25f;
    private const float c_ScreenFadingDuration = 1.2f;
    private const float c_ExplosionDelay = 0.2f;
    private const float c_ReaperApproachDuration = 2f;
    private const float c_SoulCarryDuration = 2.5f;

    // The time that one soul / ray cycle needs.
    private const float c_HeroDeathAnimationCycleDuration = 0.25f;
    // Number of sideways swings of the reaper while it carries the soul upwards.
    private static readonly float c_ReaperSwings = 4f;
    // Sideways amplitude of the reaper's swing.
    private static readonly float c_ReaperSwingWidth = 10f;
    // Height at which the reaper appears and to which it carries the soul.
    private static readonly float c_ReaperHighY = 90f;
    // Height at which the reaper picks up the soul.
    private static readonly float c_ReaperLowY = 16f;

    private static readonly float c_DeathLayerZ = 9f;
    private static readonly float c_SuperExplosionVelocity = 8f;

    /// <summary>
    /// Side length of the square mask texture; the texel list therefore holds 32 × 32 = 1024
    /// entries.
    /// </summary>
    private const int c_MaterialSize = 32;
    /// <summary>
    /// Must equal c_MaterialSize squared. AdvancePixels reports completion when the cursor reaches
    /// this count, which is also the end of m_ListPixels.
    /// </summary>
    private const int c_NumIterationsMax = 1024;

    private static Color c_NormalBossDeathColor = new Color(1, 0, 0, 1f);
    private static Color c_NormalHeroDeathColor = new Color(0.2f, 0.3f, 1, 1);
    private static Color c_HalfTimeBossDeathColor = new Color(1, 0, 0);
    private static Color c_HalfTimeHeroDeathColor = new Color(0.5f, 0.7f, 0);
    /// <summary>
    /// Colour of the boss overlay at full fade; its alpha byte 217 is about 0.85.
    /// </summary>
    private static Color c_ScreenFadingBossDeathEndColor = new Color32(255, 0, 0, 217);

    /// <summary>
    /// Coordinates of one texel of the mask texture.
    /// </summary>
    private struct rPixel
    {
        public int x;
        public int y;

        public rPixel(int p_x, int p_y)
        {
            this.x = p_x;
            this.y = p_y;
        }
    }

    /// <summary>
    /// Stages of the boss routine, run in the order None, Start, Flash, PixelFade, ScreenFadeIn,
    /// Fading, Dissolve, Settle, Done. None, Flash and Fading are dissolve passes; the others wait
    /// on m_Timer.
    /// </summary>
    private enum FadeStage
    {
        None = 0,
        Start = 1,
        Flash = 2,
        PixelFade = 3,
        ScreenFadeIn = 4,
        Fading = 5,
        Dissolve = 6,
        Settle = 7,
        Done = 8
    }
    /// <summary>
    /// Top-level routine. Alive is the idle state, both before BeginDeath and after
    /// IterationsFinished, and it is what IsFinished tests. EffectDying is the boss routine.
    /// </summary>
    private enum DeathStage
    {
        Alive = 0,
        HeroDying = 1,
        EnemyDying = 2,
        EffectDying = 3
    }
    /// <summary>
    /// Hero sub-stages, run in declaration order from Waiting to Releasing.
    /// </summary>
    private enum ReaperStage
    {
        Waiting = 0,
        Approaching = 1,
        Lifting = 2,
        Carrying = 3,
        Releasing = 4
    }

    private EffectProfile m_SuperExplosionProfile;
    private AudioControl m_AudioController;
    private Character m_Character;
    private CharacterHero m_HeroCharacter;
    private DeathStage m_Routine;
    private ReaperStage m_SubRoutineBattleUnit;
    private FadeStage m_RoutineVictoriousBoss;

    /// <summary>
    /// Once-mode timer reused by every timed stage of every routine; each stage restarts it with
    /// its own duration.
    /// </summary>
    private Timer m_Timer;
    /// <summary>
    /// Triangle-mode timer used only for the reaper's sideways swing while carrying.
    /// </summary>
    private Timer m_Timer2;
    /// <summary>
    /// Unspent time carried between frames so texel writes keep pace with real time regardless of
    /// frame rate.
    /// </summary>
    private float m_TimeElapsed;
    private Texture2D m_Texture;

    /// <summary>
    /// Every texel of the mask, shuffled once in InitializeDeath; each dissolve pass walks it in
    /// that same order.
    /// </summary>
    private List<rPixel> m_ListPixels;

    /// <summary>
    /// Index of the next entry in m_ListPixels. InitMaterialColor must reset it before a new pass,
    /// since it stops at 1024.
    /// </summary>
    private int m_ListIterator;
    private float m_TimeStep;

    private PixelEffectSequence m_SuperExplosion;

    /// <summary>
    /// Call once before any BeginDeath. The InitMaterialColor call here runs while the routine is
    /// Alive, so the mask starts fully opaque black.
    /// </summary>
    public void InitializeDeath()
    {
        m_Routine = DeathStage.Alive;
        m_Character = null;
        m_AudioController = ScreenBase.AudioControlInstance;
        if (v_ScreenFadingBossDeath)
            GeneralExtensions.Deactivate(v_ScreenFadingBossDeath);

        m_Timer = new Timer(Timer.eTimerModes.Once, 1f, false);
        m_Timer2 = new Timer(Timer.eTimerModes.Triangle, 1f, false);

        m_Texture = new Texture2D(c_MaterialSize, c_MaterialSize, TextureFormat.ARGB32, false);
        m_Texture.filterMode = FilterMode.Point;

        InitMaterialColor();
        v_Material_DeathAnimation.SetTexture("_DeathTex", m_Texture);
        GeneralExtensions.Deactivate(v_Reaper);
        GeneralExtensions.Deactivate(RayAnimation);
        GeneralExtensions.Deactivate(v_Soul);

        m_ListPixels = new List<DeathAnimation.rPixel>();
        for (int i = 0; i < c_MaterialSize; i++)
        {
            for (int j = 0; j < c_MaterialSize; j++)
            {
                m_ListPixels.Add(new DeathAnimation.rPixel(i, j));
            }
        }
        // Shuffling gives the dissolve its random speckled look; without it texels would clear row
        // by row.
        GeneralExtensions.ShuffleWithUnityRandom<DeathAnimation.rPixel>(m_ListPixels);

        // Init super explosion.
        m_SuperExplosionProfile = new EffectProfile(EffectTypes.eEffectTypesImpact.Explosion,
            EffectTypes.eEffectSounds.SpellExplosion_2,
            EffectTypes.eEffectTypesProjectile.None, EffectTypes.eEffectSounds.None, -1f);
    }

    public bool IsFinished() { return m_Routine == DeathStage.Alive; }

    public void BeginDeath(Character p_Character)
    {
        m_Character = p_Character;
        // Boss is checked before player, so a character reporting both takes the boss routine.
        if (m_Character.IsBoss())
            m_Routine = DeathStage.EffectDying;
        else if (m_Character.IsPlayer())
            m_Routine = DeathStage.HeroDying;
        else
            m_Routine = DeathStage.EnemyDying;

        switch (m_Routine)
        {
            case DeathStage.HeroDying:
                m_TimeStep = c_TimeStepForHero;
                m_SubRoutineBattleUnit = ReaperStage.Waiting;
                m_HeroCharacter = (m_Character as CharacterHero);
                (m_Character as CharacterHero).v_SpeechBubble.TryShowHeroText(HeroDatabase.eHeroTexts.BattleDeath, 0f, c_ThirdStepDuration);
                break;

            case DeathStage.EnemyDying:
                this.m_Character.SetColor(c_NormalBossDeathColor);
                m_AudioController.PlaySoundEffect(EffectTypes.eEffectSounds.EnemyDies, false);
                m_TimeStep = c_TimeStepForBattleUnits;
                // Heroes skip this here and swap material only when the reaper arrives, so they
                // look normal while the bubble and approach play.
                AcceptAndApplyNormalColors();
                break;

            case DeathStage.EffectDying:
                this.m_Character.SetColor(Color.white);
                m_AudioController.PlaySoundEffect(EffectTypes.eEffectSounds.EnemyDies, false);
                m_TimeStep = c_TimeStepForBoss;
                // Set before AcceptAndApplyNormalColors, because InitMaterialColor reads this
                // stage to choose the fill colour; None gives opaque black.
                m_RoutineVictoriousBoss = FadeStage.None;
                AcceptAndApplyNormalColors();
                m_SuperExplosion = new PixelEffectSequence();
                // Twelve explosion effects spread between the first and third enemy X positions
                // and a band 5 to 45 units above the hero row. They run until the Dissolve stage
                // stops them.
                m_SuperExplosion.Configure(m_SuperExplosionProfile, 12, c_ExplosionDelay,
                    BattleGUI.EnemyX[0], BattleGUI.EnemyX[2],
                    BattleGUI.HeroRowY + 5f, BattleGUI.HeroRowY + 45f, c_SuperExplosionVelocity);
                m_SuperExplosion.Begin(0f);
                break;
        }

        // Moves this object (reaper, soul, ray) onto the dying character, then pushes the
        // character onto the death layer depth.
        GeneralExtensions.SetLocalPosition(this, GeneralExtensions.GetLocalPosition(m_Character).x, GeneralExtensions.GetLocalPosition(m_Character).y);
        GeneralExtensions.SetLocalZ(m_Character, c_DeathLayerZ);
    }

    public void UpdateDeath()
    {
        switch (m_Routine)
        {
            case DeathStage.HeroDying:
                switch (m_SubRoutineBattleUnit)
                {
                    case ReaperStage.Waiting:
                        // The reaper waits until the hero's speech bubble has closed.
                        if (!this.m_HeroCharacter.v_SpeechBubble.IsVisible())
                        {
                            m_Timer.Play(c_ReaperApproachDuration, 0f);
                            m_SubRoutineBattleUnit = ReaperStage.Approaching;
                            GeneralExtensions.SetLocalPosition(v_Reaper, 0f, c_ReaperHighY);
                            GeneralExtensions.Activate(v_Reaper);
                            GeneralExtensions.SetLocalPosition(v_Soul, 0f, c_ReaperLowY);
                            GeneralExtensions.Deactivate(v_Soul);
                            m_AudioController.PlaySoundEffect(EffectTypes.eEffectSounds.HeroDeath, false);
                        }
                        break;
                    case ReaperStage.Approaching:
                        // Eased descent from c_ReaperHighY (90) to c_ReaperLowY (16) over the 2 s
                        // timer.
                        GeneralExtensions.SetLocalY(v_Reaper, Globals.LerpEased
                            (c_ReaperHighY,
                            c_ReaperLowY,
                            m_Timer.GetProgress()
                        ));
                        if (m_Timer.IsComplete())
                        {
                            m_AudioController.PlaySoundEffect(EffectTypes.eEffectSounds.HeroDies, false);
                            m_SubRoutineBattleUnit = ReaperStage.Lifting;
                            m_Character.SetColor(c_NormalHeroDeathColor);
                            // Swaps in the death material now, which also resets the mask to
                            // opaque black and the texel cursor to 0 for the Lifting pass.
                            AcceptAndApplyNormalColors();
                            this.v_Soul.SetAlpha(0f);
                            GeneralExtensions.Activate(v_Soul);
                            this.RayAnimation.SetAlpha(0f);
                            GeneralExtensions.Activate(RayAnimation);
                        }
                        break;
                    case ReaperStage.Lifting:
                        if (AdvancePixels())
                        {
                            m_Timer.Play(c_SoulCarryDuration, 0f);
                            // Swing period is 2.5 / (4 − 0.5) ≈ 0.71 s per triangle cycle.
                            m_Timer2.Play(c_SoulCarryDuration / (c_ReaperSwings - 0.5f), 0.5f);
                            m_SubRoutineBattleUnit = ReaperStage.Carrying;
                            this.v_Soul.SetAlpha(1f);
                            this.RayAnimation.SetAlpha(1f);
                        }
                        else
                        {
                            // Soul and ray fade in with the fraction of texels cleared, e.g. 512
                            // of 1024 gives alpha 0.5.
                            float a = GetPixelProgress();
                            this.v_Soul.SetAlpha(a);
                            this.RayAnimation.SetAlpha(a);
                        }
                        break;
                    case ReaperStage.Carrying:
                        GeneralExtensions.SetLocalY(v_Reaper, Globals.LerpEased
                            (c_ReaperLowY,
                            c_ReaperHighY,
                            m_Timer.GetProgress()
                        ));
                        // The soul follows the reaper's height, so it appears carried.
                        GeneralExtensions.SetLocalY(v_Soul, GeneralExtensions.GetLocalPosition(v_Reaper).y);
                        // Sideways offset is the triangle timer's signed value scaled by
                        // c_ReaperSwingWidth.
                        GeneralExtensions.SetLocalX(v_Reaper, m_Timer2.GetSignedValue() * c_ReaperSwingWidth);
                        this.v_Soul.SetAlpha(1f);
                        this.RayAnimation.SetAlpha(1f);
                        if (this.m_Timer.IsComplete())
                        {
                            m_Timer.Play(c_HeroDeathAnimationCycleDuration, 0f);
                            m_SubRoutineBattleUnit = ReaperStage.Releasing;
                        }
                        break;
                    case ReaperStage.Releasing:
                        // Over the 0.25 s cycle the ray fades out while the soul stays at full
                        // alpha until IterationsFinished hides both.
                        this.RayAnimation.SetAlpha(1f - (this.m_Timer.GetProgress()));
                        if (this.m_Timer.IsComplete())
                        {
                            IterationsFinished();
                        }
                        break;
                }
                break;

            case DeathStage.EnemyDying:
                if (AdvancePixels())
                {
                    IterationsFinished();
                }
                break;

            case DeathStage.EffectDying:
                switch (m_RoutineVictoriousBoss)
                {
                    case FadeStage.None:
                        // First boss pass writes c_HalfTimeBossDeathColor over the opaque black
                        // mask.
                        if (AdvancePixels())
                        {
                            m_RoutineVictoriousBoss = FadeStage.Start;
                            m_Timer.Play(c_PauseDuration, 0f);
                        }
                        break;
                    // Second pass starts from a mask filled with c_HalfTimeBossDeathColor and
                    // writes c_HalfTimeHeroDeathColor.
                    case FadeStage.Flash:
                        if (AdvancePixels())
                        {
                            m_RoutineVictoriousBoss = FadeStage.PixelFade;
                            m_Timer.Play(c_PauseDuration, 0f);
                        }
                        break;
                    // Third pass starts from a c_HalfTimeHeroDeathColor fill and writes fully
                    // transparent texels, erasing the boss.
                    case FadeStage.Fading:
                        if (AdvancePixels())
                        {
                            m_RoutineVictoriousBoss = FadeStage.Dissolve;
                            m_Timer.Play(c_PauseDuration, 0f);
                        }
                        break;
                    case FadeStage.Start:
                        if (m_Timer.IsComplete())
                        {
                            m_RoutineVictoriousBoss = FadeStage.Flash;
                            // Refills the mask for Flash and resets the cursor. The fill equals
                            // the colour the previous pass wrote, so the mask does not visibly
                            // jump.
                            InitMaterialColor();
                            m_AudioController.PlaySoundEffect(EffectTypes.eEffectSounds.EnemyDies, false);
                        }
                        break;
                    case FadeStage.PixelFade:
                        if (m_Timer.IsComplete())
                        {
                            m_RoutineVictoriousBoss = FadeStage.ScreenFadeIn;
                            m_Timer.Play(c_ScreenFadingDuration, 0f);
                            GeneralExtensions.Activate(v_ScreenFadingBossDeath);
                            // Places the overlay at 160, 120, the centre it is drawn from.
                            GeneralExtensions.SetLocalPosition(v_ScreenFadingBossDeath, 160f, 120f);
                            SetScreenFadingAlpha(0f);
                        }
                        break;
                    case FadeStage.ScreenFadeIn:
                        SetScreenFadingAlpha(this.m_Timer.GetProgress());
                        if (m_Timer.IsComplete())
                        {
                            m_RoutineVictoriousBoss = FadeStage.Fading;
                            InitMaterialColor();
                            m_AudioController.PlaySoundEffect(EffectTypes.eEffectSounds.EnemyDies, false);
                        }
                        break;
                    case FadeStage.Dissolve:
                        if (m_Timer.IsComplete())
                        {
                            m_RoutineVictoriousBoss = FadeStage.Settle;
                            m_Timer.Play(c_ScreenFadingDuration, 0f);
                            // Overlay is forced to its full value before Settle fades it out over
                            // 1.2 s.
                            SetScreenFadingAlpha(1f);
                        }
                        break;
                    case FadeStage.Settle:
                        SetScreenFadingAlpha(1f - this.m_Timer.GetProgress());
                        if (m_Timer.IsComplete())
                        {
                            m_RoutineVictoriousBoss = FadeStage.Done;
                            m_Timer.Play(c_PauseDuration, 0f);
                        }
                        break;
                    case FadeStage.Done:
                        if (m_Timer.IsComplete())
                        {
                            IterationsFinished();
                        }
                        break;
                }
                // Checked after the switch, so the explosions are also stopped on the very frame
                // Fading moves into Dissolve; Stop is then repeated each frame of Dissolve.
                if (m_RoutineVictoriousBoss == FadeStage.Dissolve)
                {
                    m_SuperExplosion.Stop();
                }
                break;
        }
    }

    /// <summary>
    /// Changes the material of the unit. The old texture stays (as _MainTex uniform variable of the new material).
    /// Moreover, the shadow of the unit is disabled.
    /// </summary>
    private void AcceptAndApplyNormalColors()
    {
        // Hides the character's animated shadow child so it does not remain when the body
        // dissolves.
        GeneralExtensions.Deactivate(m_Character.transform.FindChild(Shadow.AnimatedShadowName).gameObject);
        v_Material_DeathAnimation.SetFloat("v_ObjectWidth", m_Character.renderer.bounds.size.x);
        v_Material_DeathAnimation.SetFloat("v_ObjectHeight", m_Character.renderer.bounds.size.y);
        float camera_space = tk2dCamera.inst.transform.localScale.x;
        // Size of one mask texel relative to the sprite: bounds width ÷ camera scale ÷ 32. For
        // example, 64 units at scale 2 gives 1.
        v_Material_DeathAnimation.SetFloat("v_FactorX", m_Character.renderer.bounds.size.x / camera_space / c_MaterialSize);
        v_Material_DeathAnimation.SetFloat("v_FactorY", m_Character.renderer.bounds.size.y / camera_space / c_MaterialSize);
        // Read before the material is replaced, so the death material keeps drawing the
        // character's own sprite texture.
        v_Material_DeathAnimation.SetTexture("_MainTex", m_Character.renderer.material.GetTexture("_MainTex"));
        m_Character.renderer.material = v_Material_DeathAnimation;
        InitMaterialColor();
    }

    /// <summary>
    /// Writes as many texels as elapsed time allows, one per m_TimeStep, and returns true once all
    /// 1024 are written. At 60 fps (≈0.0167 s) with the 0.00146 s step, about 11 texels are written
    /// per frame. Excess time remains for the next InitMaterialColor to discard.
    /// </summary>
    private bool AdvancePixels()
    {
        m_TimeElapsed += Time.deltaTime;
        while (m_TimeElapsed >= m_TimeStep)
        {
            Color color = new Color(0, 0, 0, 0);
            // Non-boss routines keep the transparent default, so their single pass erases the
            // character.
            if (m_Routine == DeathStage.EffectDying)
            {
                switch (m_RoutineVictoriousBoss)
                {
                    case FadeStage.None:
                        color = c_HalfTimeBossDeathColor;
                        break;
                    case FadeStage.Flash:
                        color = c_HalfTimeHeroDeathColor;
                        break;
                    case FadeStage.Fading:
                        color = new Color(0, 0, 0, 0);
                        break;
                }
            }

            m_TimeElapsed = m_TimeElapsed - m_TimeStep;

            // Each entry writes the single texel at the entry's coordinates.
            for (int x = m_ListPixels[m_ListIterator].x; x < m_ListPixels[m_ListIterator].x + 1; x++)
            {
                for (int y = m_ListPixels[m_ListIterator].y; y < m_ListPixels[m_ListIterator].y + 1; y++)
                {
                    m_Texture.SetPixel(x, y, color);
                }
            }
            // Applied after each texel without mipmaps and while keeping the texture readable, so
            // SetPixel keeps working on later writes.
            m_Texture.Apply(false, false);

            m_ListIterator++;
            if (m_ListIterator == c_NumIterationsMax)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fills the whole mask with the starting colour for the current stage and restarts the pass
    /// timing. Opaque black is the default; the boss Flash and Fading stages use the colour their
    /// previous pass wrote.
    /// </summary>
    private void InitMaterialColor()
    {
        Color color = new Color(0, 0, 0, 1f);
        if (m_Routine == DeathStage.EffectDying && m_RoutineVictoriousBoss == FadeStage.Flash)
            color = c_HalfTimeBossDeathColor;
        if (m_Routine == DeathStage.EffectDying && m_RoutineVictoriousBoss == FadeStage.Fading)
            color = c_HalfTimeHeroDeathColor;

        m_TimeElapsed = 0f;
        m_ListIterator = 0;

        for (int i = 0; i < c_MaterialSize; i++)
        {
            for (int j = 0; j < c_MaterialSize; j++)
            {
                m_Texture.SetPixel(i, j, color);
            }
        }
        m_Texture.Apply(false, false);
    }

    /// <summary>
    /// Ends any routine. It hides the reaper props, moves the character 10000 units up, and
    /// restores its FlashMaterial so the death material no longer draws it. Setting Alive makes
    /// IsFinished true.
    /// </summary>
    private void IterationsFinished()
    {
        m_Timer2.Stop();
        GeneralExtensions.Deactivate(v_Reaper);
        GeneralExtensions.Deactivate(RayAnimation);
        GeneralExtensions.Deactivate(v_Soul);
        GeneralExtensions.SetLocalY(m_Character, 10000f);
        m_Character.renderer.material = m_Character.FlashMaterial;
        m_Routine = DeathStage.Alive;
    }

    /// <summary>
    /// The end alpha is multiplied by an eased value running from 0 toward that same alpha at
    /// progress 1, while RGB stays at the end colour.
    /// </summary>
    private void SetScreenFadingAlpha(float p_Progress)
    {
        v_ScreenFadingBossDeath.color = new Color
        (
            c_ScreenFadingBossDeathEndColor.r,
            c_ScreenFadingBossDeathEndColor.g,
            c_ScreenFadingBossDeathEndColor.b,
            c_ScreenFadingBossDeathEndColor.a * Globals.LerpEased(0f, c_ScreenFadingBossDeathEndColor.a, p_Progress)
        );
    }

    private float GetPixelProgress()
    {
        // Fraction of the current pass done, clamped to 0–1; for example, 256 texels gives 0.25.
        return Globals.ClampUnit(this.m_ListIterator / (float)DeathAnimation.c_NumIterationsMax);
    }
}
