/*
 * Drives the battle screen's presentation and input while a separate BattleLogic object decides
 * outcomes. BeginBattle builds the shared marker sprites, places heroes and enemies, and docks
 * every hero item into hand slots. After that, SetState switches the mode and runs a one-time
 * setup for it, and UpdateCurrentState does the per-call work of the current mode: the intro
 * walk-in, enemies sliding back into place, loot, or waiting to resume. Button handlers lead the
 * player from a hand slot to a target, using v_ItemSource and v_ItemSkill as the pending choice.
 * The chosen action goes back to BattleLogic, which moves the flow on by calling SetState again.
 */
using UnityEngine;
using System.Collections.Generic;
using Extensions;

public class BattleGUI : MonoBehaviour
{
    public BattleLogic v_BattleLogic;

    public DungeonDecoration v_DungeonDecoration;
    public LootScreen v_Lootscreen;
    public LogScreen v_LogScreen;
    public ItemDisplay v_ItemDisplay;
    public Container v_EnemyInfoDisplay;
    public Popup v_Popup_SwitchFist;


    public GameObject v_Prefab_Marker;

    /// <summary>
    /// Containers toggled by RefreshLogVisibility; exactly one of the two is active at a time.
    /// </summary>
    public tk2dSprite v_Container_BattleInterface;
    public tk2dSprite v_Container_LogScreen;
    public tk2dTextMesh v_Textmesh_Message;

    /// <summary>
    /// Per-hero arrays are indexed by hero position 0..2. v_HandSlots holds two entries per hero
    /// (index hero*2 + slot). v_Selectors uses 0..2 for heroes and 3 + slot for enemies.
    /// </summary>
    public HeroDisplay[] v_HeroDisplays;
    public tk2dButton[] v_Selectors;
    public tk2dSprite[] v_HandSlots;
    public tk2dSprite[] v_ItemSkillFrames;
    public IndicatorStatusEffect[] vStatusEffectIndicators;
    public tk2dButton[] v_Buttons;

    /// <summary>
    /// Resting X of each hero in battle, and the X each hero starts from before the intro walks
    /// them in. Both are indexed by hero position.
    /// </summary>
    public float[] v_HeroX;
    public float[] v_HeroXBeforeIntro;

    public SpeechBubble v_SpeechBubble_Boss;

    /// <summary>
    /// One marker per MarkerKind value (21 in total), created by CreateMarkers and addressed by
    /// enum arithmetic such as HandSlot1 + hero*2 + slot.
    /// </summary>
    private Animation2DSync[] v_MarkerAnims;

    // battle timers
    private Timer v_Timer_MarkerAnim = null;
    /// <summary>
    /// Toggle timer that alternates heroes between idle and walking frames during the intro walk.
    /// </summary>
    private Timer v_Timer_BossSpeech = null;
    /// <summary>
    /// Asymmetric toggle that shows status indicators for 1.75 s and hides them for 0.25 s, via
    /// UpdateStatusIndicatorBlink.
    /// </summary>
    private Timer v_Timer_Intro_FadeIn_Delay = null;

    // enemy movement
    private float v_Timer_Victory_Moving;
    /// <summary>
    /// Accumulator for the enemy walk-frame toggle in UpdatePulse; it is reset every time it
    /// reaches EnemyWalkToggleInterval.
    /// </summary>
    private float v_Timer_BattleResume;
    /// <summary>
    /// Current walk phase passed to PlayIdle. It is flipped every 0.15 s during Pulse.
    /// </summary>
    private bool v_Alternate;

    /// <summary>
    /// Pending choice: the hero and the item or skill chosen in SelectHand. Target handlers and the
    /// switch-to-fist popup read them.
    /// </summary>
    private CharacterHero v_ItemSource = null;
    private ItemActive v_ItemSkill = null;

    // toggle battle or log mode
    private bool v_IsLogMode = false;

    /// <summary>
    /// Current mode of the screen. SetState writes it; UpdateCurrentState, the target handlers and
    /// SelectHand branch on it.
    /// </summary>
    private BattleState v_MenueMode = BattleState.Intro;

    /// <summary>
    /// Times the intro walk (IntroDuration). ResumeBattle reuses it to delay the Resume state.
    /// </summary>
    private Timer v_Timer_Intro = null;

    // intro dialogs
    private bool v_ShowBossSpeechBubbleForLevel00;
    private bool v_Level00DialogToShow;

    /// <summary>
    /// Opaque green used to tint the selected hero and hand-slot markers in target selection.
    /// </summary>
    private Color v_MarkColor = new Color( 0f, 1f, 0f, 1f );
    /// <summary>
    /// Start and end X per enemy slot for the Pulse slide, filled by Pulse_ModeChange.
    /// </summary>
    private float[] v_Victory_Positions_Start = new float[4];
    private float[] v_Victory_Positions_End = new float[4];

    public static float HeroRowY = 170f;
    public static float MoveDuration = 30f;
    /// <summary>
    /// Fixed X of enemy slots 0..2; PositionEnemies, UpdatePulse and Pulse_ModeChange index it by
    /// slot.
    /// </summary>
    public static float[] EnemyX = new float[] { 200f, 240f, 280f };

    private static readonly float IntroDuration = 3f;
    private static readonly float MarkerAnimDuration = Globals.Quarter;
    private static readonly float StatusBlinkOnTime = 1.75f;
    private static readonly float StatusBlinkOffTime = 0.25f;
    private static readonly float EnemyMoveDuration = 1.5f;
    private static readonly float EnemyWalkToggleInterval = 0.15f;
    /// <summary>
    /// Vertical offsets above a character's position for selectors, heal/attack markers and the
    /// hero select marker; HeroMarkerZ is the depth given to that select marker.
    /// </summary>
    private static readonly float SelectorYOffset = 22f;
    private static readonly float MarkerYOffset = 40f;
    private static readonly float HeroMarkerYOffset = 49f;
    private static readonly float HeroMarkerZ = 30f;

    /// <summary>
    /// Sets up a fresh battle. The order matters: timers must exist before CreateMarkers refreshes
    /// with v_Timer_MarkerAnim, and markers must exist before PositionHeroes, PositionEnemies and
    /// AttachHeroItems index v_MarkerAnims.
    /// </summary>
    public void BeginBattle( bool _StartIntro )
    {
        v_ItemSkill = null;

        // The log screen gets true when the dungeon is Overland or the save is on Easy difficulty.
        v_LogScreen.NewBattle( ( GameSession.GetCurrentDungeonInfo().Dungeon == DungeonRegistry.eDungeons.Overland )
            || ( GameSession.CurrentSave.CurrentDifficulty == Difficulty.Easy ), _StartIntro );

        // init timer
        v_Timer_Intro = new Timer( Timer.eTimerModes.Once, 1.0f, false );
        v_Timer_MarkerAnim = new Timer( Timer.eTimerModes.Triangle, MarkerAnimDuration, false );
        v_Timer_MarkerAnim.Restart();
        v_Timer_Intro_FadeIn_Delay = new Timer( Timer.eTimerModes.ToggleAsymmetric, 1, false );
        v_Timer_Intro_FadeIn_Delay.SetAsymmetricDurations( StatusBlinkOnTime, StatusBlinkOffTime );
        v_Timer_Intro_FadeIn_Delay.Restart();
        v_Timer_BossSpeech = new Timer( Timer.eTimerModes.Toggle, LootScreen.ToggleInterval, false );

        // init status effects
        for ( int i = 0; i < vStatusEffectIndicators.Length; ++i )
        {
            vStatusEffectIndicators[i].Bind( null );
        }

        // create markers
        CreateMarkers();

        // place heroes
        PositionHeroes();

        // place enemies
        PositionEnemies();

        // attach items to the hand slots
        AttachHeroItems();

        v_Alternate = true;

        RefreshHeroDisplays();

        v_DungeonDecoration.InitDungeonDecorations();
        v_Lootscreen.SetHeroes( v_BattleLogic.Heroes );

        RefreshStatusIndicators();

        v_IsLogMode = false;
        RefreshLogVisibility();
    }

    /// <summary>
    /// Does the per-call work of the current mode. It is separate from SetState, which handles the
    /// one-time entry into a mode.
    /// </summary>
    public void UpdateCurrentState()
    {
        switch ( v_MenueMode )
        {
            case BattleState.Intro:
                // Once the intro timer finishes, heroes are pinned to their exact battle X and
                // switched to idle, so the last interpolated step leaves no small gap.
                if ( v_Timer_Intro.IsComplete() )
                {
                    v_Timer_BossSpeech.Stop();

                    for ( int i = 0; i < v_BattleLogic.Heroes.Length; ++i )
                    {
                        v_BattleLogic.Heroes[i].SetLocalX( v_HeroX[i] );
                        v_BattleLogic.Heroes[i].SpriteSync.Stop();
                        v_BattleLogic.Heroes[i].PlayIdle( true );
                    }
                }
                else
                {
                    for ( int i = 0; i < v_BattleLogic.Heroes.Length; ++i )
                    {
                        // Linear walk-in. Example: before X = -40, target X = 60, progress 0.5
                        // gives -40 + 0.5*100 = 10.
                        v_BattleLogic.Heroes[i].SetLocalX( v_HeroXBeforeIntro[i] + v_Timer_Intro.GetProgress() * ( v_HeroX[i] - v_HeroXBeforeIntro[i] ) );
                        v_BattleLogic.Heroes[i].SpriteSync.Stop();
                        // The boss-speech toggle timer alternates idle and walking frames, which
                        // gives a step animation during the walk.
                        if ( v_Timer_BossSpeech.IsForward() )
                        {
                            v_BattleLogic.Heroes[i].PlayIdle( true );
                        }
                        else
                        {
                            v_BattleLogic.Heroes[i].PlayFrame( Character.eAnimationFrames.Walking, false );
                        }
                    }
                }

                // short intro dialog
                if ( v_Level00DialogToShow && v_Timer_Intro.GetProgress() > 0.2f )
                {
                    v_Level00DialogToShow = false;
                    Extensions.GeneralExtensions.PickRandom<CharacterHero>( v_BattleLogic.GetLivingHeroes() ).v_SpeechBubble.TryShowHeroText( HeroDatabase.eHeroTexts.BattleIntro, 0, IntroDuration * 0.8f );
                }

                // boss speechbubble
                if ( v_ShowBossSpeechBubbleForLevel00 && v_Timer_Intro.GetProgress() > 0.5f )
                {
                    v_ShowBossSpeechBubbleForLevel00 = false;
                    v_SpeechBubble_Boss.ShowTexts( GameSession.GetCurrentDungeonInfo().ExtraNames );
                }

                // Play starts only when the walk is done, the boss bubble is closed and no pending
                // boss bubble remains.
                if ( v_Timer_Intro.IsComplete() && !v_SpeechBubble_Boss.IsVisible() && !v_ShowBossSpeechBubbleForLevel00 )
                {
                    // start battle
                    v_BattleLogic.PlayerWait();
                }
                break;

            case BattleState.Pulse:
                UpdatePulse();
                break;

            case BattleState.Loot:
                // The battle interface is hidden on every call while loot is shown; the dungeon
                // advances once the loot screen reports it is finished.
                HideBattleInterface();

                if ( v_Lootscreen.IsFinished() )
                {
                    GameSession.AdvanceDungeonStep();
                }
                break;

            case BattleState.Resume:
                // Resume waits for the short timer started by ResumeBattle before handing control
                // back to BattleLogic.
                if ( v_Timer_Intro.IsComplete() )
                {
                    v_BattleLogic.ContinueGenerationCallback();
                }
                break;
        }

        // Hero sprite syncs are stopped during the intro and by PositionHeroes, so every other
        // mode except Waiting restarts any that are not playing.
        if ( v_MenueMode != BattleState.Intro && v_MenueMode != BattleState.Waiting )
        {
            // update animation here, because it gets toggled
            for ( int i = 0; i < v_BattleLogic.Heroes.Length; ++i )
            {
                if ( !v_BattleLogic.Heroes[i].SpriteSync.IsPlaying() )
                {
                    v_BattleLogic.Heroes[i].SpriteSync.Play();
                }
            }
        }

        UpdateStatusIndicatorBlink();
    }

    /// <summary>
    /// Spawns all 21 markers and gives each group its sprite. The HealAll and AttackAll sprite
    /// names include the language code. Hand markers are reparented beside their hand slot at depth
    /// 5. All markers then share a "1,2,1,2" frame cycle driven by v_Timer_MarkerAnim.
    /// </summary>
    private void CreateMarkers()
    {
        v_MarkerAnims = new Animation2DSync[(int)MarkerKind.COUNT];

        for ( int i = 0; i < (int)MarkerKind.COUNT; ++i )
        {
            v_MarkerAnims[i] = PrefabManager.SpawnAndAttach( v_Prefab_Marker ).GetComponent<Animation2DSync>();
        }

        for ( int i = (int)MarkerKind.SelectHero1; i <= (int)MarkerKind.SelectHero3; ++i )
        {
            v_MarkerAnims[i].ChangeSprite( "Select_Hero_1" );
        }

        for ( int i = (int)MarkerKind.HealHero1; i <= (int)MarkerKind.HealHero3; ++i )
        {
            v_MarkerAnims[i].ChangeSprite( "Select_Heal_1" );
        }

        for ( int i = (int)MarkerKind.HealAll1; i <= (int)MarkerKind.HealAll3; ++i )
        {
            v_MarkerAnims[i].ChangeSprite( "Select_HealAll_" + ScreenBase.GetLanguageCode()
                + "_1" );
        }

        for ( int i = (int)MarkerKind.AttackEnemy1; i <= (int)MarkerKind.AttackEnemy3; ++i )
        {
            v_MarkerAnims[i].ChangeSprite( "Select_Attack_1" );
        }

        for ( int i = (int)MarkerKind.AttackAllEnemy1; i <= (int)MarkerKind.AttackAllEnemy3; ++i )
        {
            v_MarkerAnims[i].ChangeSprite( "Select_AttackAll_" + ScreenBase.GetLanguageCode()
                + "_1" );
        }

        for ( int i = (int)MarkerKind.HandSlot1; i <= (int)MarkerKind.HandSlot6; ++i )
        {
            v_MarkerAnims[i].ChangeSprite( "Select_Hand_1" );

            // Hand markers 0..5 pair one-to-one with v_HandSlots 0..5.
            tk2dSprite _sprite = v_HandSlots[i - (int)MarkerKind.HandSlot1];

            v_MarkerAnims[i].SetParent( _sprite.transform.parent );
            v_MarkerAnims[i].SetLocalPosition( _sprite.GetLocalPosition().x, _sprite.GetLocalPosition().y, 5f );
        }

        for ( int i = 0; i < v_MarkerAnims.Length; ++i )
        {
            v_MarkerAnims[i].v_Frames = "1,2,1,2";
            v_MarkerAnims[i].Refresh( v_Timer_MarkerAnim, string.Empty, null );
        }
    }

    /// <summary>
    /// Assumes exactly three heroes. Each hero is placed at its battle X, its select, heal and
    /// heal-all markers and its selector are stacked above it, and its indicator, display and
    /// damage flash are bound. Its three passive items are hidden, and its sprite sync is prepared
    /// but left stopped until UpdateCurrentState restarts it.
    /// </summary>
    private void PositionHeroes()
    {
        for ( int i = 0; i < 3; ++i )
        {
            CharacterHero _hero = v_BattleLogic.Heroes[i];

            // MoveDuration is passed as the third argument, where the marker calls below pass a
            // depth.
            _hero.SetLocalPosition( v_HeroX[i], HeroRowY, MoveDuration );

            v_MarkerAnims[(int)MarkerKind.SelectHero1 + i].SetLocalPosition( _hero.GetLocalPosition().x, _hero.GetLocalPosition().y + HeroMarkerYOffset, HeroMarkerZ );
            v_MarkerAnims[(int)MarkerKind.HealHero1 + i].SetLocalPosition( _hero.GetLocalPosition().x, _hero.GetLocalPosition().y + MarkerYOffset );
            v_MarkerAnims[(int)MarkerKind.HealAll1 + i].SetLocalPosition( _hero.GetLocalPosition().x, _hero.GetLocalPosition().y + MarkerYOffset );

            v_Selectors[(int)MarkerKind.SelectHero1 + i].SetLocalPosition( _hero.GetLocalPosition().x, _hero.GetLocalPosition().y + SelectorYOffset );

            _hero.v_SpeechBubble.UseSmallSprite();
            _hero.v_SpeechBubble.SetLocalY( _hero.v_SpeechBubble.GetLocalPosition().y );

            vStatusEffectIndicators[i].Bind( _hero );

            v_HeroDisplays[i].ShowHeroWithLabel( _hero, string.Empty );

            _hero.DamageFlash.Setup( _hero );

            for ( int j = 0; j < 3; ++j )
            {
                if ( _hero.passiveItems[j] != null )
                {
                    _hero.passiveItems[j].Deactivate();
                }
            }

            _hero.SpriteSync.v_Frames = "1,1,2,2";
            _hero.SpriteSync.Refresh( v_Timer_MarkerAnim, string.Empty, null );
            _hero.SpriteSync.Stop();
        }
    }

    /// <summary>
    /// Places each occupied enemy slot at EnemyX[slot] and positions its attack and attack-all
    /// markers, its selector (index 3 + slot) and its status indicator (index 3 + slot). Empty
    /// slots are skipped, so their markers keep their spawn position.
    /// </summary>
    private void PositionEnemies()
    {
        for ( int i = 0; i < v_BattleLogic.EnemySlots.Length; ++i )
        {
            CharacterEnemy _enemy = v_BattleLogic.EnemySlots[i];

            if ( _enemy != null )
            {
                _enemy.SetLocalPosition( EnemyX[i], HeroRowY, MoveDuration );

                v_MarkerAnims[(int)MarkerKind.AttackEnemy1 + i].SetLocalPosition( _enemy.GetLocalPosition().x, _enemy.GetLocalPosition().y + MarkerYOffset );
                v_MarkerAnims[(int)MarkerKind.AttackAllEnemy1 + i].SetLocalPosition( _enemy.GetLocalPosition().x, _enemy.GetLocalPosition().y + MarkerYOffset );

                v_Selectors[3 + i].SetLocalPosition( _enemy.GetLocalPosition().x, _enemy.GetLocalPosition().y + SelectorYOffset );

                vStatusEffectIndicators[3 + i].Bind( _enemy );

                _enemy.DamageFlash.Setup( _enemy );

                // This one boss is drawn 10 units lower and 3 units nearer in depth than the usual
                // row.
                if ( _enemy.Kind == MonsterDatabase.MonsterId.CyclopeanPyramid_Boss_M_CT_Nyarl )
                {
                    _enemy.SetLocalY( HeroRowY - 10f );
                    _enemy.SetLocalZ( _enemy.GetLocalPosition().z - 3f );
                }

                // On the final stage enemies use a longer three-frame cycle; elsewhere they use
                // the same two-frame cycle as heroes.
                if ( GameSession.IsAtFinalStage() )
                {
                    _enemy.SpriteSync.v_Frames = "1,1,2,2,3,3,2,2";
                }
                else
                {
                    _enemy.SpriteSync.v_Frames = "1,1,2,2";
                }

                _enemy.SpriteSync.Refresh( v_Timer_MarkerAnim, string.Empty, null );
            }
        }
    }

    /// <summary>
    /// Docks every hero's active items, break-stunned item and skills into that hero's two hand
    /// slots. All of them are first hidden, then SetHandMode(Item) shows the active items.
    /// </summary>
    private void AttachHeroItems()
    {
        for ( int i = 0; i < v_BattleLogic.Heroes.Length; ++i )
        {
            CharacterHero _hero = v_BattleLogic.Heroes[i];

            for ( int j = 0; j < _hero.activeItems.Length; ++j )
            {
                AttachItemToHandSlot( _hero.activeItems[j], i, j );
            }

            // The break-stunned item shares slot 0 with the first active item and skill;
            // RefreshHeroDisplays decides which one is visible.
            AttachItemToHandSlot( _hero.breakStunnedItem, i, 0 );

            for ( int j = 0; j < _hero.skills.Length; ++j )
            {
                AttachItemToHandSlot( _hero.skills[j], i, j );
            }

            SetHandMode( _hero, ItemSlotKind.Item );
        }
    }

    /// <summary>
    /// Places an item just in front of its hand marker (marker depth + 2), disables every
    /// tk2dButton inside it, and hides it. Example: hero 1, slot 1 uses marker HandSlot1 + 1*2 + 1
    /// = HandSlot4.
    /// </summary>
    private void AttachItemToHandSlot( ItemActive _item, int _HeroNr, int _SlotNr )
    {
        Animation2DSync _marker = v_MarkerAnims[(int)MarkerKind.HandSlot1 + _HeroNr * 2 + _SlotNr];

        _item.SetParent( _marker.transform.parent );

        Vector3 _pos = _marker.GetLocalPosition();
        _item.SetLocalPosition( _pos.x, _pos.y, _pos.z + 2f );

        tk2dButton[] _buttons = _item.GetComponentsInChildren<tk2dButton>();

        for ( int i = 0; i < _buttons.Length; ++i )
        {
            if ( _buttons[i] != null )
            {
                _buttons[i].enabled = false;
            }
        }

        _item.Deactivate();
    }

    /// <summary>
    /// Recomputes each hero's hand area. A living stunned hero shows only the first slot and the
    /// break-stunned item. A living hero who is not stunned shows both slots with the item or skill
    /// set from OnSelected. A dead hero loses the whole hand area.
    /// </summary>
    public void RefreshHeroDisplays()
    {
        for ( int i = 0; i < 3; ++i )
        {
            CharacterHero _hero = v_BattleLogic.Heroes[i];

            v_HeroDisplays[i].Refresh();

            if ( _hero.IsAlive() )
            {
                bool _Stunned = _hero.HasStatusEffect( eStatusEffects.Stunned );

                // Index i*2+1 is the hero's second hand slot, which is hidden while stunned.
                v_HandSlots[i * 2 + 1].SetVisible( !_Stunned );
                v_ItemSkillFrames[i].SetVisible( !_Stunned );

                if ( _Stunned )
                {
                    _hero.SetBreakStunnedItemVisible( false );
                    _hero.breakStunnedItem.Activate();
                }
                else
                {
                    _hero.breakStunnedItem.Deactivate();
                    // Reapplying the stored hand mode makes the active items or skills visible
                    // again after a stun ends.
                    SetHandMode( _hero, _hero.OnSelected );
                }
            }
            else
            {
                v_BattleLogic.Heroes[i].SetBreakStunnedItemVisible( false );
                
                v_HandSlots[i*2].Deactivate();
                v_HandSlots[i*2+1].Deactivate();
                v_ItemSkillFrames[i].Deactivate();

                // A dead hero's character object stays active in Waiting mode and is deactivated
                // in any other mode.
                if ( v_MenueMode != BattleState.Waiting )
                {
                    v_BattleLogic.Heroes[i].Deactivate();
                }
            }
        }
    }

    /// <summary>
    /// Slides each enemy from its recorded start X to its slot X over EnemyMoveDuration (1.5 s).
    /// Example: start 160, end 200, 0.75 s elapsed gives amount 0.5 and X 180. When the amount
    /// reaches 1, enemies are snapped to EnemyX and BattleLogic.LagartoWait is called.
    /// </summary>
    private void UpdatePulse()
    {
        v_Timer_BattleResume += Time.deltaTime;

        // Every 0.15 s the walk phase flips, but only enemies that actually move (start differs
        // from end) animate; stationary ones keep their frame.
        if ( v_Timer_BattleResume >= EnemyWalkToggleInterval )
        {
            v_Timer_BattleResume = 0;
            v_Alternate = !v_Alternate;

            for ( int i = 0; i < 3; ++i )
            {
                if ( v_BattleLogic.EnemySlots[i] != null && v_Victory_Positions_Start[i] != v_Victory_Positions_End[i] )
                {
                    v_BattleLogic.EnemySlots[i].PlayIdle( v_Alternate );
                }
            }
        }

        v_Timer_Victory_Moving += Time.deltaTime;

        float _Amount = Mathf.Clamp01( v_Timer_Victory_Moving / EnemyMoveDuration );

        for ( int i = 0; i < 3; ++i )
        {
            if ( v_BattleLogic.EnemySlots[i] != null )
            {
                v_BattleLogic.EnemySlots[i].SetLocalX( Mathf.Lerp( v_Victory_Positions_Start[i], v_Victory_Positions_End[i], _Amount ) );
            }
        }

        // Refreshing indicators here keeps status texts and enemy info current while enemies move.
        RefreshStatusIndicators();

        if ( _Amount >= 1 )
        {
            for ( int i = 0; i < 3; ++i )
            {
                if ( v_BattleLogic.EnemySlots[i] != null )
                {
                    v_BattleLogic.EnemySlots[i].SetLocalX( EnemyX[i] );
                }
            }

            v_BattleLogic.LagartoWait();
        }
    }

    /// <summary>
    /// Changes the mode. With _AdjustMarkerTimer false only the mode is stored; markers, selectors,
    /// displays, message and timer are left as they are, and no mode-specific setup runs.
    /// </summary>
    public void SetState( BattleState _MenueMode, bool _AdjustMarkerTimer = true )
    {
        v_MenueMode = _MenueMode;

        if ( !_AdjustMarkerTimer )
        {
            return;
        }

        // marker animations off
        for ( int i = 0; i < v_MarkerAnims.Length; ++i )
        {
            v_MarkerAnims[i].SetVisibleColor( true, Color.white );
            v_MarkerAnims[i].Play();
            v_MarkerAnims[i].Deactivate();
        }

        for ( int i = 0; i < v_Selectors.Length; ++i )
        {
            v_Selectors[i].ButtonHide();
        }

        AfterInputChange_RefreshHeroAndItemDisplay();

        SetMessage( string.Empty );

        // marker timer
        if ( _MenueMode == BattleState.SelectHand || _MenueMode == BattleState.SelectTarget || _MenueMode == BattleState.Intro )
        {
            v_Timer_MarkerAnim.Resume();
        }
        else
        {
            v_Timer_MarkerAnim.Pause();
        }

        // custom changes
        switch ( _MenueMode )
        {
            case BattleState.Intro:
                Normal_ModeChange();
                break;

            case BattleState.SelectHand:
                Input_Part1_ModeChange();
                break;

            case BattleState.SelectTarget:
                Input_Part2_ModeChange();
                break;

            case BattleState.Pulse:
                Pulse_ModeChange();
                break;

            case BattleState.Loot:
                Loot_ModeChange();
                break;

            case BattleState.Resume:
                ResumeBattle();
                break;

            case BattleState.Waiting:
                AfterInputChange_RefreshEnemiesStats();
                break;
        }
    }

    /// <summary>
    /// Entry into the intro. Besides the same reset as SetState, it clears the boss bubble, starts
    /// the 3 s intro timer, queues the boss bubble on the final stage or the hero line elsewhere,
    /// moves the heroes back to their pre-intro X, and restarts the step toggle.
    /// </summary>
    private void Normal_ModeChange()
    {
        SetMessage( string.Empty );

        for ( int i = 0; i < v_MarkerAnims.Length; ++i )
        {
            v_MarkerAnims[i].SetVisibleColor( true, Color.white );
            v_MarkerAnims[i].Play();
            v_MarkerAnims[i].Deactivate();
        }

        for ( int i = 0; i < v_Selectors.Length; ++i )
        {
            v_Selectors[i].ButtonHide();
        }

        AfterInputChange_RefreshHeroAndItemDisplay();

        v_SpeechBubble_Boss.Setup( null );
        v_SpeechBubble_Boss.Deactivate();

        v_Timer_Intro.Play( IntroDuration, 0 );

        v_ShowBossSpeechBubbleForLevel00 = GameSession.IsAtFinalStage();
        v_Level00DialogToShow = !v_ShowBossSpeechBubbleForLevel00;

        // setting original pos, the intro moves the heroes in
        for ( int i = 0; i < v_BattleLogic.Heroes.Length; ++i )
        {
            v_BattleLogic.Heroes[i].SetLocalX( v_HeroXBeforeIntro[i] );
        }

        // The mode is written again so the intro also starts correctly when this runs without
        // SetState setting the mode first.
        v_MenueMode = BattleState.Intro;

        v_Timer_BossSpeech.Restart();
    }

    private void Input_Part1_ModeChange()
    {
        // Clearing the pending item means that clicking any slot in SelectHand counts as a new
        // choice.
        v_ItemSkill = null;

        ShowHandMarkers();

        SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageSelectHand ) );

        AfterInputChange_RefreshEnemiesStats();
    }

    /// <summary>
    /// Precondition: SelectHand has set v_ItemSource and v_ItemSkill. The chosen hero's select
    /// marker and hand marker are tinted green, the item panel is shown, and one of three messages
    /// is set. Targets appear only in the last branch.
    /// </summary>
    private void Input_Part2_ModeChange()
    {
        ShowHandMarkers();

        if ( v_ItemSource.CanLevelUp() )
        {
            v_MarkerAnims[(int)MarkerKind.SelectHero1 + v_ItemSource.Position].SetVisibleColor( false, v_MarkColor );
        }

        // The tinted hand marker is HandSlot1 + hero*2 + the slot index of the chosen item for
        // that hero.
        v_MarkerAnims[(int)MarkerKind.HandSlot1
            + v_ItemSource.Position * 2
            + v_ItemSource.GetItemSlotIndex( v_ItemSkill )].SetVisibleColor( false, v_MarkColor );

        AfterInputChange_RefreshItemDisplay();

        if ( !v_ItemSource.CanLevelUp() )
        {
            SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageSelectedHeroHasToRest ) );
        }
        else if ( v_ItemSkill.IsUsable() && !( ( ItemActiveSkill )v_ItemSkill ).IsDepleted() )
        {
            SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageSelectedCoolingDown ) );
        }
        else
        {
            SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageSelectTarget ) );
            SetSelectors();
        }
    }

    /// <summary>
    /// Records where each enemy stands now and where its slot is, for UpdatePulse. Empty slots keep
    /// their old values but are skipped by the null checks in UpdatePulse.
    /// </summary>
    private void Pulse_ModeChange()
    {
        v_Timer_BattleResume = 0f;
        v_Timer_Victory_Moving = 0f;
        v_Alternate = true;

        for ( int i = 0; i < 3; ++i )
        {
            if ( v_BattleLogic.EnemySlots[i] != null )
            {
                v_Victory_Positions_Start[i] = v_BattleLogic.EnemySlots[i].GetLocalPosition().x;
                v_Victory_Positions_End[i] = EnemyX[i];
            }
        }

        AfterInputChange_RefreshEnemiesStats();
    }

    private void Loot_ModeChange()
    {
        HideBattleInterface();

        SetMessage( string.Empty );
        v_Lootscreen.Show( true );
    }

    /// <summary>
    /// Shows the resume message and starts the intro timer as a short delay: 0.2 s in the editor,
    /// otherwise the default fade time. The Resume branch of UpdateCurrentState waits for it.
    /// </summary>
    public void ResumeBattle()
    {
        SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageBattleResume ) );

        v_Timer_Intro.Play( Application.isEditor ? 0.2f : ScreenBase.DefaultFadeTime, 0f );
    }

    /// <summary>
    /// Shows markers and selectors for the targets allowed by the chosen item's range.
    /// </summary>
    private void SetSelectors()
    {
        DamageCategory _Range = v_ItemSkill.GetRange();

        // a single remaining boss can be targeted with any enemy range
        if ( GameSession.IsAtFinalStage() && v_BattleLogic.GetEnemies().Count == 1 )
        {
            // Example: on the final stage with one enemy left, a Back-range skill becomes
            // AnyEnemy, so the single boss in slot 0 can be chosen too.
            if ( _Range == DamageCategory.Front || _Range == DamageCategory.FrontTwo
                || _Range == DamageCategory.Back || _Range == DamageCategory.FrontHeavy )
            {
                _Range = DamageCategory.AnyEnemy;
            }
        }

        switch ( _Range )
        {
            case DamageCategory.Front:
            case DamageCategory.FrontHeavy:
                // _End is exclusive: Front covers slot 0, FrontTwo slots 0..1, Back slots 1..end.
                ShowEnemyTargets( 0, 1, (int)MarkerKind.AttackEnemy1 );
                break;

            case DamageCategory.FrontTwo:
                ShowEnemyTargets( 0, 2, (int)MarkerKind.AttackEnemy1 );
                break;

            case DamageCategory.AnyEnemy:
                ShowEnemyTargets( 0, v_BattleLogic.EnemySlots.Length, (int)MarkerKind.AttackEnemy1 );
                break;

            case DamageCategory.Back:
                ShowEnemyTargets( 1, v_BattleLogic.EnemySlots.Length, (int)MarkerKind.AttackEnemy1 );
                break;

            case DamageCategory.AllEnemies:
                // All enemies get the attack-all marker, but each selector still targets one slot.
                ShowEnemyTargets( 0, v_BattleLogic.EnemySlots.Length, (int)MarkerKind.AttackAllEnemy1 );
                break;

            case DamageCategory.Self:
                v_MarkerAnims[(int)MarkerKind.HealHero1 + v_ItemSource.Position].Activate();
                v_Selectors[v_ItemSource.Position].ButtonShow();
                break;

            case DamageCategory.AnyHero:
                ShowHeroTargets( (int)MarkerKind.HealHero1 );
                break;

            case DamageCategory.AllHeroes:
                ShowHeroTargets( (int)MarkerKind.HealAll1 );
                break;
        }
    }

    /// <summary>
    /// Activates the marker at _MarkerBase + slot and the enemy selector at 3 + slot for each
    /// occupied slot in [_First, _End).
    /// </summary>
    private void ShowEnemyTargets( int _First, int _End, int _MarkerBase )
    {
        for ( int i = _First; i < _End; ++i )
        {
            if ( v_BattleLogic.EnemySlots[i] != null )
            {
                v_MarkerAnims[_MarkerBase + i].Activate();
                v_Selectors[3 + i].ButtonShow();
            }
        }
    }

    /// <summary>
    /// Activates markers and selectors only for living heroes, so dead heroes cannot be targeted.
    /// </summary>
    private void ShowHeroTargets( int _MarkerBase )
    {
        for ( int i = 0; i < 3; ++i )
        {
            if ( v_BattleLogic.Heroes[i].IsAlive() )
            {
                v_MarkerAnims[_MarkerBase + i].Activate();
                v_Selectors[i].ButtonShow();
            }
        }
    }

    /// <summary>
    /// Commit makes the tk2d text mesh rebuild with the new text.
    /// </summary>
    public void SetMessage( string text )
    {
        v_Textmesh_Message.text = text;
        v_Textmesh_Message.Commit();
    }

    public void ShowStunnedMessage( Character _Character )
    {
        // The text is built as name + localized text + "|" + accent + "|!".
        SetMessage( _Character.GetName() + Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageBattleStunned ) + "|" + AccentTable.GetUpperIToThornAccent( eStatusEffects.Stunned ) + "|!" );
    }

    public void ShowStatusHandlingMessage()
    {
        SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageBattleStatusHandling ) );
    }

    /// <summary>
    /// Chooses the battle message. Confusion comes first. A player weapon attack names its target
    /// only when there is exactly one. Every other action names the source item or skill instead of
    /// a target.
    /// </summary>
    public void ShowActionMessage( Character _Character, List<Character> _Targets, CombatActionBase _Action, bool _Confused )
    {
        if ( _Confused )
        {
            SetMessage( _Character.GetName() + Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageBattleConfused ) + "|" + AccentTable.GetUpperIToThornAccent( eStatusEffects.Confused ) + "|!" );
            return;
        }

        // normal conditional string
        bool _AttackMultipleTargets = _Targets.Count > 1;

        // special case weapon attack: conditional string
        if ( _Character.IsPlayer() && _Action.GetSourceItem().IsWeapon() )
        {
            if ( _AttackMultipleTargets == false )
            {
                // Single target: the first entry of _Targets is named, after an extra space.
                SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionAttack_1_BeforeSource ) + _Character.GetName()
                    + Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionAttack_2_BetweenSourceAndTarget ) + " " + Extensions.GeneralExtensions.GetFirst( _Targets ).GetName()
                    + Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionAttack_3_AfterTarget ) );
            }
            else
            {
                SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionAttack_1_BeforeSource ) + _Character.GetName()
                    + Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionAttack_2_BetweenSourceAndTarget ) + Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionAttack_3_AfterTarget ) );
            }
        }
        else
        {
            SetMessage( Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionSkill_1_BeforeSource ) + _Character.GetName()
                + Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionSkill_2_BetweenSourceAndSkill ) + _Action.GetSourceName()
                + Extensions.GeneralExtensions.FormatValue( this, TextKey.MessageActionSkill_4_AfterTarget ) );
        }
    }

    private void AfterInputChange_RefreshHeroAndItemDisplay()
    {
        v_ItemDisplay.Deactivate();
        v_EnemyInfoDisplay.Deactivate();
    }

    private void AfterInputChange_RefreshItemDisplay()
    {
        AfterInputChange_RefreshHeroAndItemDisplay();

        v_ItemDisplay.ShowItem( v_ItemSkill, v_ItemSource, ItemDisplay.eDisplayModes.eBattle );
    }

    /// <summary>
    /// Clears both panels, then shows the enemy info panel filled with current names and health
    /// bands.
    /// </summary>
    private void AfterInputChange_RefreshEnemiesStats()
    {
        AfterInputChange_RefreshHeroAndItemDisplay();

        v_EnemyInfoDisplay.Activate();

        AfterInputChange_RefreshEnemiesStats_Only();
    }

    /// <summary>
    /// Writes two text lines per enemy slot: the name at index slot*2 and a status at slot*2+1.
    /// Empty or dead slots get empty strings. On the final stage the status is the boss text.
    /// Elsewhere it is a health band: at least 0.66 is High, at least 0.33 is Medium, below that is
    /// Low. Example: 40/100 = 0.40 gives Medium.
    /// </summary>
    private void AfterInputChange_RefreshEnemiesStats_Only()
    {
        for ( int i = 0; i < v_BattleLogic.EnemySlots.Length; ++i )
        {
            CharacterEnemy _enemy = v_BattleLogic.EnemySlots[i];

            if ( _enemy != null && _enemy.IsAlive() )
            {
                string _str2 = string.Empty;

                if ( GameSession.IsAtFinalStage() )
                {
                    _str2 = Extensions.GeneralExtensions.FormatValue( this, TextKey.Battle_EnemyInfoBoss );
                }
                else
                {
                    _str2 = string.Empty;

                    float _HPRel = Globals.ClampUnit( ( float )_enemy.GetHealth() / ( float )_enemy.GetMaxHealth() );

                    if ( _HPRel >= 0.66f )
                    {
                        _str2 += Extensions.GeneralExtensions.FormatValue( this, TextKey.Battle_EnemyInfoHPHigh );
                    }
                    else if ( _HPRel >= 0.33f )
                    {
                        _str2 += Extensions.GeneralExtensions.FormatValue( this, TextKey.Battle_EnemyInfoHPMedium );
                    }
                    else
                    {
                        _str2 += Extensions.GeneralExtensions.FormatValue( this, TextKey.Battle_EnemyInfoHPLow );
                    }
                }

                v_EnemyInfoDisplay.GetTextMesh( i * 2 ).SetText( _enemy.GetName() );
                v_EnemyInfoDisplay.GetTextMesh( i * 2 + 1 ).SetText( _str2 );
            }
            else
            {
                v_EnemyInfoDisplay.GetTextMesh( i * 2 ).SetText( string.Empty );
                v_EnemyInfoDisplay.GetTextMesh( i * 2 + 1 ).SetText( string.Empty );
            }
        }
    }

    /// <summary>
    /// Updates every status indicator text and the enemy info lines, without changing which panels
    /// are visible.
    /// </summary>
    public void RefreshStatusIndicators()
    {
        for ( int i = 0; i < vStatusEffectIndicators.Length; ++i )
        {
            vStatusEffectIndicators[i].UpdateText();
        }

        AfterInputChange_RefreshEnemiesStats_Only();
    }

    /// <summary>
    /// All indicators blink together on the asymmetric timer: shown 1.75 s, hidden 0.25 s.
    /// </summary>
    private void UpdateStatusIndicatorBlink()
    {
        for ( int i = 0; i < vStatusEffectIndicators.Length; ++i )
        {
            if ( v_Timer_Intro_FadeIn_Delay.IsForward() )
            {
                vStatusEffectIndicators[i].Activate();
            }
            else
            {
                vStatusEffectIndicators[i].Deactivate();
            }
        }
    }

    /// <summary>
    /// Flips a hero between showing items and skills, with a toggle sound.
    /// </summary>
    private void ToggleHandMode( int _HeroNr )
    {
        ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.SwitchToggle );

        CharacterHero _hero = v_BattleLogic.Heroes[_HeroNr];

        ItemSlotKind _HandMode = ItemSlotKind.Item;

        if ( _hero.OnSelected == ItemSlotKind.Item )
        {
            _HandMode = ItemSlotKind.Skill;
        }

        SetHandMode( _hero, _HandMode );
    }

    /// <summary>
    /// Stores the hand mode on the hero and updates the frame sprite for that hero's position. Dead
    /// heroes are ignored. Sprite ids are looked up on frame 0, which assumes every frame uses the
    /// same sprite collection.
    /// </summary>
    private void SetHandMode( CharacterHero _hero, ItemSlotKind _handmode )
    {
        if ( !_hero.IsAlive() )
        {
            return;
        }

        _hero.SetBreakStunnedItemVisible( false );

        _hero.OnSelected = _handmode;

        int _SpriteNr = 0;

        switch ( _hero.OnSelected )
        {
            case ItemSlotKind.Item:
                _SpriteNr = v_ItemSkillFrames[0].GetSpriteIdByName( "Active_Items_SLOTS" );
                _hero.SetActiveItemsVisible( true );
                break;

            case ItemSlotKind.Skill:
                _SpriteNr = v_ItemSkillFrames[0].GetSpriteIdByName( "Active_Skills_SLOTS" );
                _hero.SetSkillsVisible( true );
                break;

        }

        v_ItemSkillFrames[_hero.Position].spriteId = _SpriteNr;

        // If the hero whose item is pending changes mode while a target is being picked, the
        // selection falls back to SelectHand, since the pending item is no longer shown.
        if ( v_ItemSource == _hero && v_MenueMode == BattleState.SelectTarget )
        {
            SetState( BattleState.SelectHand, true );
        }
    }

    // ------------------ overlay: battle interface or log

    private void RefreshLogVisibility()
    {
        if ( v_IsLogMode )
        {
            v_Container_BattleInterface.Deactivate();
            v_Container_LogScreen.Activate();
        }
        else
        {
            v_Container_BattleInterface.Activate();
            v_Container_LogScreen.Deactivate();
        }
    }

    /// <summary>
    /// Moves the enemy attack markers and selectors to the enemies' current positions, the same
    /// placement that PositionEnemies does at the start.
    /// </summary>
    public void PositionEnemyMarkers()
    {
        for ( int i = 0; i < v_BattleLogic.EnemySlots.Length; ++i )
        {
            if ( v_BattleLogic.EnemySlots[i] != null )
            {
                v_MarkerAnims[(int)MarkerKind.AttackEnemy1 + i].SetLocalPosition(
					v_BattleLogic.EnemySlots[i].GetLocalPosition().x,
					v_BattleLogic.EnemySlots[i].GetLocalPosition().y + MarkerYOffset );
                v_MarkerAnims[(int)MarkerKind.AttackAllEnemy1 + i].SetLocalPosition(
					v_BattleLogic.EnemySlots[i].GetLocalPosition().x,
					v_BattleLogic.EnemySlots[i].GetLocalPosition().y + MarkerYOffset );

                v_Selectors[3 + i].SetLocalPosition(
					v_BattleLogic.EnemySlots[i].GetLocalPosition().x,
					v_BattleLogic.EnemySlots[i].GetLocalPosition().y + SelectorYOffset );
            }
        }
    }

    /// <summary>
    /// Target handlers act only in SelectTarget and pass the pending hero and item with the chosen
    /// slot to BattleLogic.
    /// </summary>
    private void TargetHero( int _HeroNr )
    {
        if ( v_MenueMode == BattleState.SelectTarget )
        {
            v_BattleLogic.PlayerTurn( v_ItemSource, v_ItemSkill, _HeroNr );
        }
    }

    private void TargetEnemy( int _EnemyNr )
    {
        if ( v_MenueMode == BattleState.SelectTarget )
        {
            v_BattleLogic.EnemyTurn( v_ItemSource, v_ItemSkill, _EnemyNr );
        }
    }

    private void TargetAllEnemies()
    {
        if ( v_MenueMode == BattleState.SelectTarget )
        {
            v_BattleLogic.RequestAttackAll( v_ItemSource, v_ItemSkill );
        }
    }

    public BattleState GetState()
    {
        return ( v_MenueMode );
    }

    /// <summary>
    /// Hides the message, hand slots, hero displays, item/skill frames, selectors, buttons and
    /// every break-stunned item. The loop over v_HeroDisplays also indexes v_ItemSkillFrames, so
    /// both arrays need the same length.
    /// </summary>
    private void HideBattleInterface()
    {
        v_Textmesh_Message.Deactivate();

        for ( int i = 0; i < v_HandSlots.Length; ++i )
        {
            v_HandSlots[i].Deactivate();
        }

        for ( int i = 0; i < v_HeroDisplays.Length; ++i )
        {
            v_HeroDisplays[i].Deactivate();
            v_ItemSkillFrames[i].Deactivate();
        }

        for ( int i = 0; i < v_Selectors.Length; ++i )
        {
            v_Selectors[i].Deactivate();
        }

        for ( int i = 0; i < v_Buttons.Length; ++i )
        {
            v_Buttons[i].Deactivate();
        }

        for ( int i = 0; i < v_BattleLogic.Heroes.Length; ++i )
        {
            v_BattleLogic.Heroes[i].SetBreakStunnedItemVisible( false );
        }
    }

    /// <summary>
    /// For each hero for which CanLevelUp is true, shows the select marker and hand markers. A
    /// stunned hero gets only the first hand marker, matching RefreshHeroDisplays hiding the second
    /// slot.
    /// </summary>
    private void ShowHandMarkers()
    {
        for ( int i = 0; i < 3; ++i )
        {
            if ( v_BattleLogic.Heroes[i].CanLevelUp() )
            {
                v_MarkerAnims[(int)MarkerKind.SelectHero1 + i].Activate();

                for ( int j = 0; j < 2; ++j )
                {
                    if ( j == 0 || !v_BattleLogic.Heroes[i].HasStatusEffect( eStatusEffects.Stunned ) )
                    {
                        v_MarkerAnims[(int)MarkerKind.HandSlot1 + j + i * 2].Activate();
                    }
                }
            }
        }
    }

    private bool IsSelecting()
    {
        return ( v_MenueMode == BattleState.SelectHand || v_MenueMode == BattleState.SelectTarget );
    }

    /// <summary>
    /// Resolves a hand click to an item. A stunned hero always yields the break-stunned item;
    /// otherwise the slot picks from the active items or skills based on OnSelected. Clicking the
    /// pending item again in SelectTarget cancels back to SelectHand; any other click becomes the
    /// new pending choice.
    /// </summary>
    private void SelectHand( int _hero, HandChoice _slot )
    {
        if ( !IsSelecting() )
        {
            return;
        }

        CharacterHero hero = v_BattleLogic.Heroes[_hero];

        ItemActive _item = null;

        if ( hero.HasStatusEffect( eStatusEffects.Stunned ) )
        {
            _item = hero.breakStunnedItem;
        }
        else
        {
            if ( hero.OnSelected == ItemSlotKind.Item )
            {
                _item = hero.activeItems[( int )_slot];
            }
            else
            {
                _item = hero.skills[( int )_slot];
            }
        }

        if ( v_MenueMode == BattleState.SelectTarget && _item == v_ItemSkill )
        {
            SetState( BattleState.SelectHand, true );
        }
        else
        {
            ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Click );

            v_ItemSource = hero;
            v_ItemSkill = _item;

            SetState( BattleState.SelectTarget, true );
        }
    }

    /// <summary>
    /// Replaces the pending active item with a new fist item. The save slot is cleared, a fist is
    /// created and docked in the same hand slot, and the pending item is cleared. Then hand
    /// selection resumes, scores are saved, displays are refreshed and the popup closes. A pending
    /// skill matches no active item slot, so it is only hidden.
    /// </summary>
    private void SwitchToFist()
    {
        v_ItemSkill.Deactivate();

        for ( int i = 0; i < v_BattleLogic.Heroes.Length; ++i )
        {
            CharacterHero _hero = v_BattleLogic.Heroes[i];

            for ( int j = 0; j < _hero.activeItems.Length; ++j )
            {
                if ( _hero.activeItems[j] == v_ItemSkill )
                {
                    GameSession.CurrentSave.Heroes[i]._activeItems[j] = null;
                    _hero.activeItems[j] = Item.CreateActive( ItemFactory.CreateUniqueActiveItem( ItemActiveDatabase.eItemActiveClasses.Unique_Fist, GameBalance.SecondaryOutput ) );
                    AttachItemToHandSlot( _hero.activeItems[j], i, j );
                    v_ItemSkill = null;
                    break;
                }
            }
        }

        SetState( BattleState.SelectHand, true );
        SaveManager.SaveScores();
        RefreshHeroDisplays();

        ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.Trash );

        v_Popup_SwitchFist.Close( false );
    }

    // ------------------------------
    // Picture Buttons

    public void EventSelectHand_1_1()
    {
        // Hand buttons pass a zero-based hero index and slot; HandChoice is used directly as the
        // array index.
        SelectHand( 0, HandChoice.First );
    }

    public void EventSelectHand_1_2()
    {
        SelectHand( 0, HandChoice.Second );
    }

    public void EventSelectHand_2_1()
    {
        SelectHand( 1, HandChoice.First );
    }

    public void EventSelectHand_2_2()
    {
        SelectHand( 1, HandChoice.Second );
    }

    public void EventSelectHand_3_1()
    {
        SelectHand( 2, HandChoice.First );
    }

    public void EventSelectHand_3_2()
    {
        SelectHand( 2, HandChoice.Second );
    }

    // -------------

    public void EventTargetHero1()
    {
        // Hero and enemy target buttons use zero-based indices; enemy index n is the same
        // EnemySlots index used for selector 3 + n.
        TargetHero( 0 );
    }

    public void EventTargetHero2()
    {
        TargetHero( 1 );
    }

    public void EventTargetHero3()
    {
        TargetHero( 2 );
    }

    public void EventTargetEnemy1()
    {
        TargetEnemy( 0 );
    }

    public void EventTargetEnemy2()
    {
        TargetEnemy( 1 );
    }

    public void EventTargetEnemy3()
    {
        TargetEnemy( 2 );
    }

    public void EventTargetEnemyAll()
    {
        TargetAllEnemies();
    }

    public void EventSwitchHandModeHero1()
    {
        ToggleHandMode( 0 );
    }

    public void EventSwitchHandModeHero2()
    {
        ToggleHandMode( 1 );
    }

    public void EventSwitchHandModeHero3()
    {
        ToggleHandMode( 2 );
    }

    public void EventButtonSwitchBattleLog()
    {
        ScreenBase.AudioControlInstance.PlayMenuSound( AudioControl.eSoundsMenu.SwitchToggle );

        // Switching between the battle interface and the log screen does not change the battle
        // mode.
        v_IsLogMode = !v_IsLogMode;

        RefreshLogVisibility();
    }

    // -------------

    public void EventButtonPopupSwitchFistShow()
    {
        v_Popup_SwitchFist.Open();

        if ( v_ItemSkill != null && ( v_MenueMode == BattleState.SelectHand || v_MenueMode == BattleState.SelectTarget )
            && false == v_ItemSkill.IsUsable() && v_ItemSkill.GetActiveData().ActiveClass != ItemActiveDatabase.eItemActiveClasses.Unique_Fist
            && v_ItemSkill.GetActiveData().ActiveClass != ItemActiveDatabase.eItemActiveClasses.Unique_BreakStunned )
        {
            v_Popup_SwitchFist.Content.GetButton( 1 ).SetText( Extensions.GeneralExtensions.FormatValue( this, TextKey.GUI_GL_B_Cancel ) );
            v_Popup_SwitchFist.Content.GetButton( 2 ).Activate();
            v_Popup_SwitchFist.SetSlotRaised( 1, false );

            v_Popup_SwitchFist.Content.GetTextMesh( 3 ).SetText( Extensions.GeneralExtensions.FormatValue( this, TextKey.Battle_PopupSwitchFist_Possible ) + ":\n\n" + v_ItemSkill.GetName() );
        }
        else
        {
            v_Popup_SwitchFist.Content.GetButton( 1 ).SetText( Extensions.GeneralExtensions.FormatValue( this, TextKey.GUI_GL_B_OK ) );
            v_Popup_SwitchFist.Content.GetButton( 2 ).Deactivate();
            v_Popup_SwitchFist.SetSlotRaised( 1, true );

            v_Popup_SwitchFist.Content.GetTextMesh( 3 ).SetText( Extensions.GeneralExtensions.FormatValue( this, TextKey.Battle_PopupSwitchFist_Impossible ) );
        }
    }

    public void EventButtonPopupSwitchFistPerformSwitch()
    {
        // All the checks from the popup are repeated when the switch button is pressed, because
        // the state or the pending item can change while the popup is open.
        if ( v_Popup_SwitchFist.IsVisible() && v_ItemSkill != null && ( v_MenueMode == BattleState.SelectHand || v_MenueMode == BattleState.SelectTarget ) )
        {
            if ( false == v_ItemSkill.IsUsable() && v_ItemSkill.GetActiveData().ActiveClass != ItemActiveDatabase.eItemActiveClasses.Unique_Fist
                && v_ItemSkill.GetActiveData().ActiveClass != ItemActiveDatabase.eItemActiveClasses.Unique_BreakStunned )
            {
                SwitchToFist();
            }
        }
    }

    /// <summary>
    /// Modes of the screen. SetState and UpdateCurrentState branch on these values, and the numeric
    /// order starts at Intro = 0.
    /// </summary>
    public enum BattleState
    {
        Intro = 0,
        SelectHand,
        SelectTarget,
        Waiting,
        Pulse,
        Loot,
        Reserved,
        Resume,
        COUNT
    }

    public enum ItemSlotKind
    {
        Item = 0,
        Skill
    }

    private enum MarkerPart
    {
        Start = 0,
        Middle,
        End,
        Target,
        Secondary,
        Tertiary,
        COUNT
    }

    /// <summary>
    /// Values index the two hand slots of a hero directly, so First and Second must stay 0 and 1.
    /// </summary>
    public enum HandChoice
    {
        First = 0,
        Second,
        COUNT
    }

    /// <summary>
    /// Marker slots are laid out in groups of three (six for hand slots), and code computes indices
    /// as group start + hero or slot. Reordering or resizing a group breaks that arithmetic, and
    /// COUNT sizes v_MarkerAnims.
    /// </summary>
    private enum MarkerKind
    {
        SelectHero1 = 0,
        SelectHero2,
        SelectHero3,
        HealHero1,
        HealHero2,
        HealHero3,
        HealAll1,
        HealAll2,
        HealAll3,
        HandSlot1,
        HandSlot2,
        HandSlot3,
        HandSlot4,
        HandSlot5,
        HandSlot6,
        AttackEnemy1,
        AttackEnemy2,
        AttackEnemy3,
        AttackAllEnemy1,
        AttackAllEnemy2,
        AttackAllEnemy3,
        COUNT
    }

    public enum TargetCount
    {
        Single = 0,
        Double,
        Triple,
        COUNT
    }
}
