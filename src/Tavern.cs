/*
 * Runs the tavern screen in one of two modes, chosen in BuildScreen by whether the session already
 * has a valid party. In recruitment mode, candidate heroes are rebuilt from stored records or
 * freshly rolled. The player hires up to three of them through an info popup, and each change
 * re-sorts the hired list and writes it back into the save. Start sends the rest out through the
 * top door before a visitor NPC walks in and talks, and the end of that talk finishes recruitment
 * and moves to the town. In party-visit mode, the three current heroes walk in, the player buys
 * drinks or talks to the barkeeper from a decision menu, then the heroes leave through the bottom
 * door. UpdateScreen drives both modes each frame by switching on currentState, while the public
 * Event* methods receive button input.
 */
using System.Collections.Generic;
using Extensions;
using UnityEngine;

public class Tavern : ScreenBase {
    /// <summary>
    /// Seconds that UpdateSelecting waits on heroCallTimer after one candidate's speech bubble
    /// closes, before it shows the next speaker's bubble.
    /// </summary>
    private const float TIME_BETWEEN_HERO_CALLS = 0.8f;
    /// <summary>
    /// Duration of npcEnterTimer, which UpdateLeaving uses as the pause between activating the
    /// visitor NPC at the open bottom door and sending it walking.
    /// </summary>
    private const float TIME_BETWEEN_SPEECHBUBBLE_CALLS = 1;
    /// <summary>
    /// Passed to the visitor's WalkTo and to npcEnterTimer.Play at the moment the state switches to
    /// Greeting.
    /// </summary>
    private const float TIME_BETWEEN_ENTERDOOR_CALLS = 3;
    /// <summary>
    /// Local x coordinate that the visitor NPC walks to once npcEnterTimer completes.
    /// </summary>
    private const float DOOR_COORDINATE_RIGHT = 223;

    public GameObject v_Container_InterfaceHeroSelection;
    public Container v_Container_InterfaceDecision;
    public Talkbox v_Talkbox;
    public tk2dTextMesh[] v_Textmeshs_ClassNames;
    public tk2dButton v_Button_Start;
    public Popup v_Popup_HeroInfo;
    public Popup v_Popup_Welcome;
    public PopupHeroRename v_Popup_HeroRename;
    public tk2dTextMesh[] v_Popup_Textmeshs;
    public tk2dTextMesh[] v_Popup_Textmeshs_Attributes;
    public GaugeSegmented[] v_Popup_Gauges_Attributes;
    public tk2dSprite v_HeroPortraitOnPopup;
    public HeroDisplay[] v_HeroDisplays;
    public Door v_DoorTop;
    public Door v_DoorBottom;
    public tk2dButton v_Button_Popup_Hire;
    public tk2dButton v_Button_ChangeHeroName;
    public tk2dButton v_Button_Pause;
    public tk2dButton v_Button_Help;
    public tk2dButton v_Button_Talk;
    public tk2dButton v_Selector_Band;
    public tk2dButton v_Selector_Barkeeper;
    public tk2dSprite[] v_Buttons_Unhire;
    public Vector3[] v_HeroSkillsPopupPositions;
    public tk2dTextMesh[] v_TextmeshHeroSkillNames;
    public tk2dButton v_Button_PopupPause_ExitGame;
    public tk2dSprite v_BackgroundDialog;
    public SpeechBubble v_SpeechBubbleBand;
    public ItemDisplay v_DisplaySkill;
    public Flash v_SelectedSkillMarker;
    public tk2dTextMesh v_Textmesh_Gold;
    public tk2dTextMesh v_Textmesh_DrinkCount;
    public PixelEffect[] v_Effects;
    public Container v_Container_Reroll;
    /// <summary>
    /// Recruitment runs Selecting, then Leaving, then Greeting. A party visit starts in Serving and
    /// reaches Deciding through ShowDecisionMenu, and LeaveTavern sets Departing. UpdateScreen
    /// dispatches on this value every frame.
    /// </summary>
    private enum TavernState {
        Selecting,
        Leaving,
        Greeting,
        Serving,
        Deciding,
        Drinking,
        Departing
    }

    /// <summary>
    /// Sub-state of Selecting. Idle waits for heroCallTimer and for every other bubble to be
    /// hidden, and Announce waits until the front speaker's bubble has closed.
    /// </summary>
    private enum HeroPhase {
        Idle,
        Announce
    }

    public static readonly int[] RecruitTierSizes = new int[] {
        5,
        6,
        7
    };

    /// <summary>
    /// Static so that it survives the scene reload started by EventButtonReroll. While it is true,
    /// CreateCandidates rolls new candidates and BuildScreen skips the welcome popup, and
    /// BuildScreen clears it afterwards.
    /// </summary>
    private static bool isRerolling = false;
    private TavernState currentState;
    private HeroPhase heroPhase;
    private bool isRecruiting;
    /// <summary>
    /// In recruitment, candidates[i] and tavernHeroes[i] refer to the same hero. On a party visit,
    /// only tavernHeroes is filled, with the three party heroes.
    /// </summary>
    private List<CharacterHero> candidates;
    private List<BehaviorTavernHero> tavernHeroes;
    /// <summary>
    /// Hired candidates in the order produced by SortHiredHeroes, which is also the order written
    /// to the save's hero list.
    /// </summary>
    private List<CharacterHero> hiredHeroes;
    private CharacterHero selectedHero;
    /// <summary>
    /// Heroes waiting to speak. Only index 0 is ever shown, and it is removed once its bubble
    /// closes.
    /// </summary>
    private List<BehaviorTavernHero> speakerQueue;
    private Timer heroCallTimer;
    private Timer npcEnterTimer;
    /// <summary>
    /// Created only in SetupRecruitment, so both lists stay null during a party visit.
    /// </summary>
    private List<BehaviorTavernHero> hiredBehaviors;
    private List<BehaviorTavernHero> leavingBehaviors;
    /// <summary>
    /// The visitor who enters after the unhired candidates have left. It stays inactive until
    /// UpdateLeaving activates it.
    /// </summary>
    private NPC visitorNpc;
    /// <summary>
    /// Holds the one NPC created by CreateBarkeeper. Every use reads it through GetFirst.
    /// </summary>
    private List<NPC> barkeepers;
    private SpeechBubble activeSpeechBubble;
    /// <summary>
    /// Shuffled pools of unused chatter indexes, refilled only when they are empty, so each line
    /// plays once before any line repeats.
    /// </summary>
    private List<int> barkeeperChatterPool;
    private List<int> bandChatterPool;
    private EffectProfile drinkEffect;
    /// <summary>
    /// Number of candidates rolled, indexed by the current campaign: 6, 7 or 8.
    /// </summary>
    private readonly int[] recruitCountPerCampaign = new int[] { 6, 7, 8 };
    /// <summary>
    /// Target x positions that party heroes 0 to 2 walk to on a party visit.
    /// </summary>
    private readonly float[] partyPositionsX = new float[] { 120, 180, 240 };
    /// <summary>
    /// Number of barkeeper and band chatter lines. Each index is added to the matching TextKey
    /// base.
    /// </summary>
    private int barkeeperChatterCount = 2;
    private int bandChatterCount = 2;
    /// <summary>
    /// One multiplier per drink button, indexes 0 to 3, matching the four buttons in
    /// ShowDecisionMenu and the Drinks index used in BuyDrink.
    /// </summary>
    private readonly int[] drinkPriceMultipliers = new int[] {
        1,
        5,
        10,
        15
    };

    /// <summary>
    /// Picks recruitment or party-visit setup first, then builds the parts both modes share:
    /// barkeeper, drink effect, chatter pools and music.
    /// </summary>
    protected override void BuildScreen() {
        activeSpeechBubble = null;
        GameBalance.RecalculateDamage();
        // A missing or invalid party means heroes must be hired, and every later branch keys off
        // this flag.
        isRecruiting = !GameSession.HasValidParty();
        if (isRecruiting) {
            SetupRecruitment();
        } else {
            SetupPartyVisit();
        }

        // These blanket hides run after the mode setup, so the RefreshHiring call below is what
        // shows the reroll container or the Start button again while recruiting.
        v_Container_Reroll.Deactivate();
        v_Button_Start.Deactivate();
        v_HeroDisplays.Deactivate();
        // Only the finish callback is set, so OnTalkFinished runs after every talk that ends on
        // this screen.
        v_Talkbox.SetCallbacks(null, OnTalkFinished, null);
        CreateBarkeeper();
        drinkEffect = new EffectProfile(
            EffectTypes.eEffectTypesImpact.Sparks,
            EffectTypes.eEffectSounds.None,
            EffectTypes.eEffectTypesProjectile.None,
            EffectTypes.eEffectSounds.None,
            -1f);
        foreach (PixelEffect effect in v_Effects) {
            effect.Deactivate();
        }
        barkeeperChatterPool = new List<int>();
        bandChatterPool = new List<int>();
        v_SpeechBubbleBand.Setup(null);
        AudioControlInstance
            .PlayMusic(AudioControl.eMusicTracks.Screen_Tavern);
        if (isRecruiting) {
            RefreshHiring();
            // After a reroll the welcome popup is skipped and the first hero call is timed at
            // once. Otherwise heroCallTimer starts only when EventPopupWelcomeButtonOK is pressed.
            if (isRerolling) {
                v_Popup_Welcome.Close(true);
                heroPhase = HeroPhase.Idle;
                heroCallTimer.Restart();
            } else {
                v_Popup_Welcome.Open(true);
            }
        } else {
            v_Popup_Welcome.Close(true);
        }

        isRerolling = false;
        v_Button_ChangeHeroName.Activate();
    }

    private void SetupRecruitment() {
        // In the editor with no save loaded, a first-campaign save is started so the scene can run
        // by itself.
        if (Application.isEditor && GameSession.CurrentSave == null) {
            GameSession
                .StartNewCampaign(CampaignSave.eCampaigns.Campaign1);
        }

        hiredBehaviors = new List<BehaviorTavernHero>();
        leavingBehaviors = new List<BehaviorTavernHero>();
        CreateCandidates();
        heroPhase = HeroPhase.Idle;
        // Both timers are one-shot. heroCallTimer paces the candidates' speech bubbles, and
        // npcEnterTimer times the visitor's entrance in UpdateLeaving.
        heroCallTimer = new Timer(Timer.eTimerModes.Once, TIME_BETWEEN_HERO_CALLS, false);
        npcEnterTimer = new Timer(Timer.eTimerModes.Once, TIME_BETWEEN_SPEECHBUBBLE_CALLS, false);
        v_Button_PopupPause_ExitGame.SetText(LocalizeKey(TextKey.Tavern_Button_Exit));
        v_Container_InterfaceDecision.Deactivate();
        currentState = TavernState.Selecting;
        // The visitor is placed and set to face left now but deactivated, so it stays hidden until
        // the leaving sequence opens the bottom door.
        visitorNpc =
            PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_NPC).GetComponent<NPC>();
        visitorNpc.SetLocalPosition(
            BehaviorTavernHero.ServiceX,
            99f,
            BehaviorTavernHero.LeftSeatX);
        visitorNpc.Initialize(
            GameSession.FindCurrentNpc(),
            false,
            0f,
            0f);
        visitorNpc.FaceDirection(eDirections.Left);
        visitorNpc.Deactivate();
        v_BackgroundDialog.Deactivate();
        RefreshHiring();
    }

    /// <summary>
    /// Attaches a BehaviorTavernHero in the leave phase to each of the three party heroes, starts
    /// them off-screen to the right and walks them to their seats. The Serving state then waits for
    /// them to arrive.
    /// </summary>
    private void SetupPartyVisit() {
        BehaviorTavernHero.ResetSlots();
        currentState = TavernState.Serving;
        v_Container_InterfaceDecision.Deactivate();
        v_Button_Pause.Deactivate();
        v_Button_Help.Deactivate();
        v_Selector_Band.Deactivate();
        v_Selector_Barkeeper.SetButtonEnabled(false, false);
        v_Container_InterfaceHeroSelection.Deactivate();
        tavernHeroes = new List<BehaviorTavernHero>();
        HookHeroEvents();
        for (int i = 0; i < 3; i++) {
            CharacterHero hero = Heroes[i];
            hero.gameObject.AddComponent<BehaviorTavernHero>();
            hero.GetComponent<BehaviorTavernHero>()
                .Setup(i, BehaviorTavernHero.Phase.Leave, true);
            tavernHeroes.Add(hero.GetComponent<BehaviorTavernHero>());
            // The heroes start 16 units apart: x = 280, 296 and 312 for i = 0, 1 and 2.
            hero.SetLocalX(280 + 8 * 2 * i);
            tavernHeroes[i].MoveTo(
                partyPositionsX[i],
                BehaviorTavernHero.Side.Left);
            hero.DamageFlash.Setup(hero);
            hero.SetBreakStunnedItemVisible(false);
            hero.SetPassiveItemsVisible(false);
            hero.AttachAnimationBehavior();
            hero.AttachMoveBehavior();
        }

        // The bottom door starts closed. The Departing state opens it again when the party leaves.
        v_DoorBottom.Close();
        // Scores are saved here only when no request is pending.
        if (PendingRequest == null) {
            SaveManager.SaveScores();
        }
    }

    /// <summary>
    /// A recruitment visit sets the pending building to the COUNT value, and a party visit sets it
    /// to Tavern.
    /// </summary>
    public override void SyncTownState(EncryptedFileWriter writer) {
        if (isRecruiting) {
            Town.PendingBuilding = Town.BuildingType.COUNT;
        } else {
            Town.PendingBuilding = Town.BuildingType.Tavern;
        }
    }

    /// <summary>
    /// Stats are saved on exit only after a party visit.
    /// </summary>
    protected override void OnBeforeExit() {
        if (!isRecruiting) {
            SaveManager.SaveStats();
        }
    }

    /// <summary>
    /// Spawns the single barkeeper NPC with its visuals hidden. Its speech bubble is still used for
    /// chatter and for the idle line shown in Deciding.
    /// </summary>
    private void CreateBarkeeper() {
        barkeepers = new List<NPC>();
        NPC barkeeper = PrefabManager.SpawnAndAttach(v_PrefabManager.v_Prefab_NPC).GetComponent<NPC>();
        barkeeper.SetLocalPosition(38, 100, 160);
        barkeeper.Initialize(
            GameSession.FindNpcByName(NpcRegistry.TavernPlace),
            false,
            0f,
            0f);
        barkeeper.FaceDirection(eDirections.Right);
        barkeeper.HideVisuals();
        barkeepers.Add(barkeeper);
    }

    protected override void UpdateScreen() {
        switch (currentState) {
            case TavernState.Selecting: {
                    UpdateSelecting();
                    break;
                }

            case TavernState.Leaving: {
                    UpdateLeaving();
                    break;
                }

            case TavernState.Greeting: {
                    UpdateGreeting();
                    break;
                }

            // Waits until the first party hero has stopped walking. ShowDecisionMenu then switches
            // to Deciding, so this branch acts only once.
            case TavernState.Serving: {
                    if (!tavernHeroes.GetFirst().IsWalking()) {
                        ShowDecisionMenu();
                    }

                    break;
                }

            // Whenever no talk is running, the barkeeper's bubble becomes the active one and shows
            // NPC text 0 if it is hidden.
            case TavernState.Deciding: {
                    if (!v_Talkbox.HasLines()) {
                        activeSpeechBubble = barkeepers.GetFirst().v_SpeechBubble;
                        if (!activeSpeechBubble.IsVisible()) {
                            activeSpeechBubble.ShowNpcText(barkeepers.GetFirst(), 0);
                        }
                    }

                    break;
                }

            case TavernState.Drinking: {
                    ShowDecisionMenu();
                    break;
                }

            // Each hero that has arrived at the door opens it if needed. Once the door is open and
            // its animation has ended, the hero is removed, and i-- keeps the loop from skipping
            // the next entry.
            case TavernState.Departing: {
                    for (int i = 0; i < tavernHeroes.Count; i++) {
                        if (!tavernHeroes[i].IsWalking()) {
                            if (!v_DoorBottom.IsOpen()) {
                                v_DoorBottom.Open();
                            } else if (!v_DoorBottom.IsAnimationPlaying()) {
                                tavernHeroes[i].Deactivate();
                                tavernHeroes.RemoveAt(i);
                                i--;
                            }
                        }
                    }

                    // After the last hero has gone, the door is closed, and the scene changes to
                    // the town only when the closing animation has finished.
                    if (tavernHeroes.IsEmpty()) {
                        if (v_DoorBottom.IsOpen()) {
                            v_DoorBottom.Close();
                        } else if (!v_DoorBottom.IsAnimationPlaying()) {
                            ChangeScene(eScenes.eSceneTown, false, Fading.eFadingColors.Black, 0f);
                        }
                    }

                    break;
                }
        }
    }

    private void UpdateSelecting() {
        // Rewrites the name every frame while the info popup is open and the rename popup is
        // closed, so a rename shows up immediately.
        if (GeneralExtensions.IsVisible(v_Popup_HeroInfo) && !v_Popup_HeroRename.IsVisible() && selectedHero != null) {
            v_Popup_Textmeshs[0].SetText(selectedHero.GetName());
        }

        // The first hiredHeroes.Count displays show hired heroes, and the rest are cleared.
        for (int i = 0; i < v_HeroDisplays.Length; i++) {
            if (i < hiredHeroes.Count) {
                v_HeroDisplays[i].ShowHeroWithSegments(hiredHeroes[i]);
            } else {
                v_HeroDisplays[i].Clear();
            }
        }

        switch (heroPhase) {
            case HeroPhase.Idle: {
                    // A candidate speaks only when the timer has run out and neither the barkeeper
                    // bubble nor the band bubble is visible, so two bubbles never overlap.
                    if (heroCallTimer.IsComplete()) {
                        if (activeSpeechBubble == null || !activeSpeechBubble.IsVisible()) {
                            if (!v_SpeechBubbleBand.IsVisible()) {
                                speakerQueue[0].ShowSpeechBubble();
                                heroPhase = HeroPhase.Announce;
                            }
                        }
                    }

                    break;
                }

            // When the bubble closes, the speaker is dropped. An empty queue is refilled with all
            // candidates in random order, and the 0.8 s pause starts again.
            case HeroPhase.Announce: {
                    if (!speakerQueue[0].IsBubbleVisible()) {
                        speakerQueue.RemoveAt(0);
                        if (speakerQueue.Count == 0) {
                            RefillSpeakerQueue();
                        }

                        heroPhase = HeroPhase.Idle;
                        heroCallTimer.Restart();
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Runs the sequence after Start. The queue speaks in turn, unhired candidates leave through
    /// the top door, hired heroes take their places, and then the bottom door opens so the visitor
    /// can enter.
    /// </summary>
    private void UpdateLeaving() {
        // Advances to the next speaker only after the current bubble has closed.
        if (speakerQueue.Count > 0 && !speakerQueue[0].IsBubbleVisible()) {
            speakerQueue.RemoveAt(0);
            if (speakerQueue.Count > 0) {
                AdvanceSpeaker(speakerQueue[0]);
            }
        }

        // A leaver that has finished its behavior opens the top door, but it is removed only once
        // the door is fully open and it is no longer waiting in the queue to speak.
        if (leavingBehaviors.Count > 0) {
            for (int i = 0; i < leavingBehaviors.Count; i++) {
                if (leavingBehaviors[i].IsDone()) {
                    if (!v_DoorTop.IsOpen()) {
                        v_DoorTop.Open();
                    } else if (!v_DoorTop.IsAnimationPlaying() && !speakerQueue.Contains(leavingBehaviors[i])) {
                        leavingBehaviors[i].Deactivate();
                        leavingBehaviors.RemoveAt(i);
                        i--;
                    }
                }
            }
        } else if (v_DoorTop.IsOpen()) {
            v_DoorTop.Close();
        }

        // Counts hired heroes that have not yet finished their behavior. Each finished one is
        // turned to face right.
        int remaining = hiredBehaviors.Count;
        for (int i = 0; i < hiredBehaviors.Count; i++) {
            if (hiredBehaviors[i].IsDone()) {
                hiredBehaviors[i].FaceRight();
                remaining--;
            }
        }

        // The bottom door opens only when every leaver is gone, every hired hero is done, no
        // bubble is queued and the top door is shut and still.
        if (leavingBehaviors.Count == 0 &&
            remaining == 0 &&
            !v_DoorBottom.IsOpen() &&
            !v_DoorTop.IsOpen() &&
            !v_DoorTop.IsAnimationPlaying() &&
            speakerQueue.Count == 0) {
            v_DoorBottom.Open();
        }

        // The running and complete checks on the timer ensure the visitor is activated and the
        // timer restarted only once.
        if (leavingBehaviors.Count == 0 &&
            remaining == 0 &&
            v_DoorBottom.IsOpen() &&
            !v_DoorBottom.IsAnimationPlaying() &&
            !npcEnterTimer.IsRunning() &&
            !npcEnterTimer.IsComplete()) {
            visitorNpc.Activate();
            npcEnterTimer.Restart();
        }

        // After the timer's pause the visitor walks in and the state becomes Greeting, so this
        // method is no longer called.
        if (npcEnterTimer.IsComplete()) {
            visitorNpc.WalkTo(DOOR_COORDINATE_RIGHT, TIME_BETWEEN_ENTERDOOR_CALLS);
            currentState = TavernState.Greeting;
            npcEnterTimer.Play(TIME_BETWEEN_ENTERDOOR_CALLS, 0f);
        }
    }

    /// <summary>
    /// Once the visitor stands still, its story talk starts. When that talk ends, OnTalkFinished
    /// sees a state other than Deciding and calls FinishRecruitment.
    /// </summary>
    private void UpdateGreeting() {
        if (!visitorNpc.IsWalking() && !v_Talkbox.HasLines()) {
            v_Talkbox.StartNpcTalk(visitorNpc, Talkbox.SpeakerKind.Story, false);
        }
    }

    /// <summary>
    /// Fills the candidate records, then spawns one hero for each record with a tavern behavior in
    /// the arrive phase, and saves progress.
    /// </summary>
    private void CreateCandidates() {
        BehaviorTavernHero.InitializeSlots();
        // The current campaign value indexes recruitCountPerCampaign, so it must be 0, 1 or 2.
        int candidateCount = recruitCountPerCampaign[(int)AchievementManager.GetCurrentCampaign()];
        HeroRecord[] records = new HeroRecord[candidateCount];
        records.ClearArray();
        // Stored records are reused when at least candidateCount exist and this is not a reroll,
        // so leaving and returning shows the same candidates. Only the first candidateCount
        // records are copied.
        if (AchievementManager.GetOverlandEventCount() >= candidateCount && !isRerolling) {
            for (int i = 0; i < AchievementManager.GetOverlandEventCount(); i++) {
                if (i < candidateCount) {
                    records[i] = AchievementManager.GetOverlandEvent(i);
                }
            }
        } else {
            AchievementManager.ClearOverlandEvents();
            var classes = new List<HeroDatabase.eHeroesClasses>();
            // Builds a pool from the unlocked classes among indexes 0 to 29. A Shapeshifter is
            // added three times, making it three times as likely in the shuffle and allowing it to
            // appear up to three times.
            for (int classIndex = 0; classIndex < 30; classIndex++) {
                HeroDatabase.eHeroesClasses heroClass = (HeroDatabase.eHeroesClasses)classIndex;
                if (!AchievementManager.IsHeroUnlocked(heroClass)) {
                    continue;
                }

                classes.Add(heroClass);
                if (heroClass == HeroDatabase.eHeroesClasses.Shapeshifter) {
                    classes.Add(heroClass);
                    classes.Add(heroClass);
                }
            }

            classes.Shuffle<HeroDatabase.eHeroesClasses>();
            // Takes the first candidateCount classes of the shuffled pool, so the pool must hold
            // at least that many entries. Each new record is also stored for reuse.
            for (int i = 0; i < records.Length; i++) {
                records[i] = GameSession.CreateHeroTemplate(classes[i]);
                AchievementManager.AddOverlandEvent(records[i]);
            }
        }

        candidates = new List<CharacterHero>();
        tavernHeroes = new List<BehaviorTavernHero>();
        speakerQueue = new List<BehaviorTavernHero>();
        hiredHeroes = new List<CharacterHero>();
        selectedHero = null;
        Hero[] heroData = new Hero[candidateCount];
        // Splits the candidates into two groups. For example, 7 candidates give ceil(3.5) = 4, so
        // indexes 0 to 3 get true and 4 to 6 get false in Setup.
        int firstRowCount = Mathf.CeilToInt((float)candidateCount / 2f);
        for (int i = 0; i < candidateCount; i++) {
            heroData[i] = GameSession.BuildHero(records[i]);
            candidates.Add(GameSession.SpawnHero(heroData[i], 0, false));
            CharacterHero hero = candidates[i];
            hero.SetSelectorEnabled(true);
            hero.SetSelectedCallback(EventSelectHero);
            hero.gameObject.AddComponent<BehaviorTavernHero>();
            hero.GetComponent<BehaviorTavernHero>()
                .Setup(
                    i,
                    BehaviorTavernHero.Phase.Arrive,
                    i < firstRowCount);
            tavernHeroes.Add(hero.GetComponent<BehaviorTavernHero>());
            // Hides the hero's two active and three passive item slots while it is shown in the
            // tavern.
            for (int j = 0; j < 2; j++) {
                if (hero.activeItems[j] != null) {
                    hero.activeItems[j].Deactivate();
                }
            }

            for (int j = 0; j < 3; j++) {
                if (hero.passiveItems[j] != null) {
                    hero.passiveItems[j].Deactivate();
                }
            }
        }

        // Only the first candidate is queued at first. RefillSpeakerQueue adds all of them after
        // that one has spoken.
        speakerQueue.Add(tavernHeroes[0]);
        SaveManager.SaveProgress();
    }

    /// <summary>
    /// Fills the info popup for one hero: hire button, texts, attribute gauges and skills. Callers
    /// set selectedHero first, so the closing SelectSkill call passes its guard.
    /// </summary>
    private void ShowHeroInfo(CharacterHero hero) {
        // Hiring is offered only to a hero that is neither saved nor hired, and only while fewer
        // than three heroes are saved. Otherwise the button reads already hired and is disabled.
        if (!GameSession.CurrentSave.Heroes
                .Contains(
                    hero.GetHeroData()) &&
            !hiredHeroes.Contains(hero)) {
            v_Button_Popup_Hire.SetText(LocalizeKey(TextKey.Tavern_Button_Hire));
            v_Button_Popup_Hire.SetButtonEnabled(
                GameSession.CurrentSave.Heroes.Count < 3, true);
        } else {
            v_Button_Popup_Hire.SetText(LocalizeKey(TextKey.Tavern_Button_AlreadyHired));
            v_Button_Popup_Hire.SetButtonEnabled(false, true);
        }

        v_Popup_HeroInfo.Open();
        v_HeroPortraitOnPopup.spriteId = hero.GetPortraitSpriteId();
        v_Popup_Textmeshs[0].text = hero.GetName();
        v_Popup_Textmeshs[1].text = hero.GetSubtitle();
        v_Popup_Textmeshs[2].text = hero.GetTitle();
        v_Popup_Textmeshs[3].text = string.Empty;
        // The label is passed through ApplyGenderForms with the hero's gender, then the attribute
        // it raises is written as, for example, "(STR+)".
        for (int i = 0; i < hero.GetHeroData()._attributeEntries.Length; i++) {
            v_Popup_Textmeshs[3].text +=
                GermanGrammar.ApplyGenderForms(hero.GetHeroData()._attributeEntries[i].Value, hero.GetGender());
            v_Popup_Textmeshs[3].text +=
                " (" + hero.GetHeroData()
                    ._attributeEntries[i].Attribute +
                "+) ";
            v_Popup_Textmeshs[3].text += "\n";
        }

        for (int i = 0; i < hero.GetHeroData()._templates.Length; i++) {
            v_Popup_Textmeshs[3].text += hero.GetHeroData()._templates[i] + " ";
        }

        // While IsReady returns true, each attribute shows "?" with an empty gauge. Otherwise it
        // shows the base value and fills that many segments.
        for (int i = 0; i < v_Popup_Textmeshs_Attributes.Length; i++) {
            if (hero.IsReady()) {
                v_Popup_Textmeshs_Attributes[i].text = "?";
                v_Popup_Gauges_Attributes[i].SetFilledSegments(0);
            } else {
                v_Popup_Textmeshs_Attributes[i].text = hero.GetBaseAttribute((eHeroAttributes)i) +
                    "";
                v_Popup_Gauges_Attributes[i]
                    .SetFilledSegments(hero.GetBaseAttribute((eHeroAttributes)i));
            }
        }

        foreach (CharacterHero candidate in candidates) {
            candidate.SetBreakStunnedItemVisible(false);
        }

        // Moves the hero's skill items into the popup. The positions and name arrays must have at
        // least as many entries as the hero has skills.
        for (int i = 0; i < hero.skills.Length; i++) {
            hero.skills[i].SetParent(v_Popup_HeroInfo);
            hero.skills[i].SetLocalPosition(v_HeroSkillsPopupPositions[i]);
            hero.skills[i].Activate();
            v_TextmeshHeroSkillNames[i].text = hero.skills[i].GetName();
            v_TextmeshHeroSkillNames[i].Commit();
        }

        for (int i = 0; i < v_Popup_Textmeshs.Length; i++) {
            v_Popup_Textmeshs[i].Commit();
        }

        for (int i = 0; i < v_Popup_Textmeshs_Attributes.Length; i++) {
            v_Popup_Textmeshs_Attributes[i].Commit();
        }

        // Shows the first skill without playing the click sound.
        SelectSkill(0, false);
    }

    /// <summary>
    /// Sorts the hired heroes and mirrors the result into the save's hero list and into
    /// hiredBehaviors, so all three keep the same order.
    /// </summary>
    private void SortHiredHeroes() {
        for (int i = 0; i < hiredHeroes.Count; i++) {
            hiredHeroes[i].RecalculateStats();
        }

        // Sorts in descending order by level, then base defense, base attack, experience and
        // class. For example, levels 5 and 3 put the level-5 hero first, and on equal levels the
        // higher defense comes first.
        hiredHeroes.Sort((CharacterHero p1, CharacterHero p2) => {
            int result = p2.GetHeroData().level.CompareTo(
                p1.GetHeroData().level);
            if (result == 0) {
                result = p2.GetBaseDefense().CompareTo(p1.GetBaseDefense());
            }

            if (result == 0) {
                result = p2.GetBaseAttack().CompareTo(p1.GetBaseAttack());
            }

            if (result == 0) {
                result = p2.GetHeroData().currentExp.CompareTo(
                    p1.GetHeroData().currentExp);
            }

            if (result == 0) {
                result = p2.GetHeroData()._class.CompareTo(
                    p1.GetHeroData()._class);
            }

            return result;
        });
        // The save list is rebuilt from scratch, so unhiring a hero removes it from the save as
        // well.
        GameSession.CurrentSave.Heroes.Clear();
        for (int i = 0; i < hiredHeroes.Count; i++) {
            GameSession.CurrentSave.Heroes
                .Add(hiredHeroes[i].GetHeroData());
        }

        hiredBehaviors.Clear();
        for (int i = 0; i < hiredHeroes.Count; i++) {
            hiredBehaviors.Add(hiredHeroes[i].GetComponent<BehaviorTavernHero>());
        }
    }

    /// <summary>
    /// Locks the selection UI and switches to Leaving. It builds a speech queue in which every
    /// unhired candidate speaks first and then the hired heroes in sorted order.
    /// </summary>
    private void StartLeaving() {
        v_Button_Start.Deactivate();
        v_Button_Pause.Deactivate();
        v_Button_Help.Deactivate();
        v_Selector_Band.Deactivate();
        v_Selector_Barkeeper.SetButtonEnabled(false, false);
        v_Container_InterfaceHeroSelection.Deactivate();
        v_Buttons_Unhire.Deactivate();
        v_BackgroundDialog.Activate();
        currentState = TavernState.Leaving;
        foreach (CharacterHero candidate in candidates) {
            candidate.SetSelectorEnabled(false);
        }

        speakerQueue.Clear();
        // Any hero not hired is marked as leaving. Every bubble is reset so that no bubble from
        // selection stays on screen.
        for (int i = 0; i < tavernHeroes.Count; i++) {
            if (!hiredBehaviors.Contains(tavernHeroes[i])) {
                leavingBehaviors.Add(tavernHeroes[i]);
            }

            tavernHeroes[i].ResetSpeechBubble();
        }

        for (int i = 0; i < leavingBehaviors.Count; i++) {
            leavingBehaviors[i].StartServing();
            speakerQueue.Add(leavingBehaviors[i]);
        }

        // Hired heroes get queue positions 0, 1 and 2 in their sorted order.
        for (int i = 0; i < hiredBehaviors.Count; i++) {
            hiredBehaviors[i].SetQueuePosition(i);
            speakerQueue.Add(hiredBehaviors[i]);
        }

        // The queue holds at least six heroes here, since there are always 6 to 8 candidates, so
        // index 0 exists.
        AdvanceSpeaker(speakerQueue[0]);
        BehaviorTavernHero.ResetSlots();
    }

    private void RefillSpeakerQueue() {
        speakerQueue.Clear();
        for (int i = 0; i < tavernHeroes.Count; i++) {
            speakerQueue.Add(tavernHeroes[i]);
        }

        speakerQueue.Shuffle<BehaviorTavernHero>();
    }

    /// <summary>
    /// Applies item bonuses and full health to the hired heroes before handing them to the session
    /// as the party and leaving for the town.
    /// </summary>
    private void FinishRecruitment() {
        for (int i = 0; i < hiredHeroes.Count; i++) {
            hiredHeroes[i].ApplyItemBonuses();
            hiredHeroes[i].ResetHealth();
        }

        GameSession.RefreshParty(hiredHeroes);
        ChangeScene(eScenes.eSceneTown, false, Fading.eFadingColors.Black, 0f);
    }

    /// <summary>
    /// Hired heroes only hide their bubble, while leavers move on to their next bubble.
    /// </summary>
    private void AdvanceSpeaker(BehaviorTavernHero hero) {
        if (hiredBehaviors.Contains(hero)) {
            hero.HideSpeechBubble();
        } else {
            hero.AdvanceSpeechBubble();
        }
    }

    /// <summary>
    /// Re-sorts, closes the info popup and clears the selection. It then shows the reroll container
    /// while fewer than three heroes are saved, or the Start button once there are three.
    /// </summary>
    private void RefreshHiring() {
        SortHiredHeroes();
        v_Popup_HeroInfo.Close(false);
        if (selectedHero != null) {
            selectedHero = null;
        }

        if (GameSession.CurrentSave.Heroes.Count < 3) {
            v_Container_Reroll.Activate();
            v_Button_Start.Deactivate();
            // Button 1 of the reroll container is enabled only when campaign progress exists. The
            // label shows unlimited rerolls once campaign 3 is unlocked, and otherwise the current
            // campaign index followed by "x".
            v_Container_Reroll.GetButton(1)
                .SetButtonEnabled(AchievementManager.HasCampaignProgress(), true);
            if (AchievementManager.IsCampaign3Unlocked()) {
                v_Container_Reroll.GetTextMesh(0).SetText(LocalizeKey(TextKey.GUI_TV_T_RerollUnlimited));
            } else {
                v_Container_Reroll.GetTextMesh(0)
                    .SetText(LocalizeKey(TextKey.GUI_TV_T_RerollLimited) + ": " +
                    AchievementManager.GetCurrentCampaignIndex() + "x");
            }
        } else {
            v_Container_Reroll.Deactivate();
            v_Button_Start.Activate();
        }

        ScreenBase.RefreshUiElements();
    }

    /// <summary>
    /// Hides the decision menu and starts a talk with the barkeeper, either the normal NPC talk or
    /// the drink-refusal message. The state stays Deciding, so OnTalkFinished brings the menu back.
    /// </summary>
    private void TalkToBarkeeper(bool refuse = false) {
        if (activeSpeechBubble != null) {
            activeSpeechBubble.StartHiding();
        }

        v_Container_InterfaceDecision.Deactivate();
        v_Button_Pause.Deactivate();
        v_Button_Help.Deactivate();
        v_Selector_Band.Deactivate();
        if (!refuse) {
            v_Talkbox.StartNpcTalk(barkeepers.GetFirst(), Talkbox.SpeakerKind.Npc, false);
        } else {
            v_Talkbox.ShowStory(
                barkeepers.GetFirst().GetDisplayName(),
                LocalizeKey(TextKey.Tavern_DrinkRefuseMessage),
                false);
        }
    }

    /// <summary>
    /// In Deciding, a finished talk saves progress and reopens the menu. Any other state, in
    /// practice the visitor's greeting, ends recruitment.
    /// </summary>
    private void OnTalkFinished() {
        if (currentState == TavernState.Deciding) {
            // A negative counter triggers ProcessHeroRoster once, then the counter is set to zero so
            // it cannot fire again.
            if (AchievementManager.BarkeeperLineIndex < 0) {
                AchievementManager.ProcessHeroRoster();
                AchievementManager.BarkeeperLineIndex = 0;
            }

            SaveManager.SaveProgress();
            ShowDecisionMenu();
        } else {
            FinishRecruitment();
        }
    }

    /// <summary>
    /// Sets Deciding and refreshes the gold, the drink count and the four drink buttons. It is
    /// called again after every purchase, so affordability always reflects the current gold.
    /// </summary>
    private void ShowDecisionMenu() {
        currentState = TavernState.Deciding;
        v_Container_InterfaceDecision.Activate();
        v_Button_Pause.Activate();
        v_Button_Help.Activate();
        v_Selector_Band.Activate();
        v_Container_InterfaceHeroSelection.Deactivate();
        v_Textmesh_Gold.SetText(Globals.GetLocaleNumber(GameSession.CurrentSave.GetGold()));
        v_Textmesh_DrinkCount.SetText(
            LocalizeKey(TextKey.Graveyard_Stat_Drinks) + ":\n" +
            Globals.GetLocaleNumber(GameSession.CurrentSave.GetTotalDrinks()));
        // Button i shows the localized label for key GUI_TV_D_0 + i and its price. It is enabled
        // in pale yellow when the gold covers the price, and disabled in red otherwise.
        for (int i = 0; i < 4; i++) {
            v_Container_InterfaceDecision.GetButton(i)
                .SetText(LocalizeKey(TextKey.GUI_TV_D_0 + i) + "\n   ||" + GetDrinkPrice(i));
            if (GameSession.CurrentSave.GetGold() >= GetDrinkPrice(i)) {
                v_Container_InterfaceDecision.GetButton(i).SetColor(Globals.PaleYellow);
                v_Container_InterfaceDecision.GetButton(i).SetButtonEnabled(true, true);
            } else {
                v_Container_InterfaceDecision.GetButton(i).SetColor(Color.red);
                v_Container_InterfaceDecision.GetButton(i).SetButtonEnabled(false, true);
            }
        }
    }

    /// <summary>
    /// Hides the menu and walks every party hero to the service position. Departing then handles
    /// the door and removes each hero.
    /// </summary>
    private void LeaveTavern() {
        currentState = TavernState.Departing;
        v_Container_InterfaceDecision.Deactivate();
        v_Button_Pause.Deactivate();
        v_Button_Help.Deactivate();
        v_Selector_Band.Deactivate();
        for (int i = 0; i < tavernHeroes.Count; i++) {
            tavernHeroes[i].MoveTo(
                BehaviorTavernHero.ServiceX,
                BehaviorTavernHero.Side.Left);
        }
    }

    /// <summary>
    /// Charges the price and counts the drink only when the gold covers it, then plays sparks above
    /// each living hero. The menu is refreshed in every case, so a failed purchase only redraws it.
    /// </summary>
    private void BuyDrink(int index) {
        int price = GetDrinkPrice(index);
        if (GameSession.CurrentSave.GetGold() >=
            price) {
            GameSession.CurrentSave.SpendGold(price);
            // Drinks is indexed like the buttons, 0 to 3, and the saved total drives the drink
            // count in the menu.
            GameSession.CurrentSave.Drinks[index]++;
            SaveManager.SaveScores();
            AchievementManager.ProcessCampaignProgress();
            // v_Effects needs one entry per party hero. Each effect plays 20 units above its hero.
            for (int i = 0; i < Heroes.Length; i++) {
                CharacterHero hero = Heroes[i];
                if (hero.IsAlive()) {
                    v_Effects[i]
                        .PlayEffectAt(
                            hero.GetLocalPosition().x,
                            hero.GetLocalPosition().y + 20,
                            drinkEffect,
                            0f);
                }
            }

            AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.TavernDrink);
            currentState = TavernState.Drinking;
        }

        ShowDecisionMenu();
    }

    /// <summary>
    /// Ignored outside recruitment, or while the barkeeper bubble is already showing. Otherwise it
    /// draws the next line from the shuffled pool and resets the front speaker's bubble, so
    /// UpdateSelecting moves on after the chatter.
    /// </summary>
    private void BarkeeperChatter() {
        if (!isRecruiting ||
            activeSpeechBubble == barkeepers.GetFirst().v_SpeechBubble &&
            activeSpeechBubble.IsVisible()) {
            return;
        }

        activeSpeechBubble = barkeepers.GetFirst().v_SpeechBubble;
        // With a count of 2 the pool holds indexes 0 and 1 in random order. PopLast takes one per
        // call, so both lines play before the pool is refilled.
        if (barkeeperChatterPool.IsEmpty()) {
            for (int i = 0; i < barkeeperChatterCount; i++) {
                barkeeperChatterPool.Add(i);
            }

            barkeeperChatterPool.Shuffle<int>();
        }

        activeSpeechBubble
            .ShowText(
                LocalizeKey(TextKey.Tavern_BarkeeperChatter0 + barkeeperChatterPool.PopLast()),
                2.5f,
                0f);
        if (speakerQueue != null && !speakerQueue.IsEmpty()) {
            speakerQueue[0].ResetSpeechBubble();
        }
    }

    /// <summary>
    /// Works like BarkeeperChatter without the recruitment check. It is blocked only while the band
    /// bubble is still visible.
    /// </summary>
    private void BandChatter() {
        if (!v_SpeechBubbleBand.IsVisible()) {
            if (bandChatterPool.IsEmpty()) {
                for (int i = 0; i < bandChatterCount; i++) {
                    bandChatterPool.Add(i);
                }

                bandChatterPool.Shuffle<int>();
            }

            v_SpeechBubbleBand
                .ShowText(
                    LocalizeKey(TextKey.Tavern_BandChatter0 + bandChatterPool.PopLast()),
                    2.5f,
                    0f);
            if (speakerQueue != null && !speakerQueue.IsEmpty()) {
                speakerQueue[0].ResetSpeechBubble();
            }
        }
    }

    /// <summary>
    /// Does nothing unless a hero is selected and the info popup is visible. Otherwise it shows the
    /// chosen skill in full and moves the marker onto its icon.
    /// </summary>
    private void SelectSkill(int index, bool playSound = true) {
        if (selectedHero == null || !GeneralExtensions.IsVisible(v_Popup_HeroInfo)) {
            return;
        }

        v_DisplaySkill
            .ShowItem(
                selectedHero.skills[index],
                selectedHero,
                ItemDisplay.eDisplayModes.eComplete);
        v_SelectedSkillMarker.SetLocalPosition(
            v_HeroSkillsPopupPositions[index].x,
            v_HeroSkillsPopupPositions[index].y);
        if (playSound) {
            AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.Click);
        }
    }

    /// <summary>
    /// Price is the secondary output multiplied by the button's multiplier and rounded. For
    /// example, an output of 10 gives 10, 50, 100 and 150.
    /// </summary>
    private int GetDrinkPrice(int index) {
        return Globals.RoundToInt(GameBalance.GetSecondaryOutput() *
            drinkPriceMultipliers[index]);
    }

    /// <summary>
    /// Prefers the talk button when it can be triggered, then the first candidate's selector while
    /// recruiting, and otherwise the pause button.
    /// </summary>
    public override tk2dButton GetDefaultButton() {
        if (v_Button_Talk.IsTriggerable()) {
            return v_Button_Talk;
        }

        if (candidates != null && !candidates.IsEmpty()) {
            return candidates.GetFirst().GetSelectorButton();
        }

        return v_Button_Pause;
    }

    #region Events

    /// <summary>
    /// Selection is accepted only in the Selecting state. Clicks during the leaving sequence or a
    /// party visit do nothing.
    /// </summary>
    protected override void EventSelectHero(CharacterHero hero) {
        if (currentState != TavernState.Selecting) {
            return;
        }

        selectedHero = hero;
        ShowHeroInfo(selectedHero);
    }

    public void EventSelectSkill1() {
        SelectSkill(0, true);
    }

    public void EventSelectSkill2() {
        SelectSkill(1, true);
    }

    public void EventPopupBack() {
        v_Popup_HeroInfo.Close(false);
        selectedHero = null;
    }

    /// <summary>
    /// The same checks as the hire button: fewer than three saved, and the hero neither saved nor
    /// hired. RefreshHiring then sorts and writes the save.
    /// </summary>
    public void EventPopupHire() {
        if (GameSession.CurrentSave.Heroes.Count < 3 &&
            !GameSession.CurrentSave.Heroes
                .Contains(selectedHero.GetHeroData()) &&
            !hiredHeroes.Contains(selectedHero)) {
            hiredHeroes.Add(selectedHero);
        }

        RefreshHiring();
    }

    private void EventButtonStart() {
        StartLeaving();
    }

    /// <summary>
    /// Closing the welcome popup starts the first hero call timer.
    /// </summary>
    public void EventPopupWelcomeButtonOK() {
        v_Popup_Welcome.Close(false);
        heroPhase = HeroPhase.Idle;
        heroCallTimer.Restart();
    }

    /// <summary>
    /// Each unhire button removes a fixed index, so at least that many heroes must be hired.
    /// RemoveAt throws otherwise.
    /// </summary>
    public void EventButtonUnhire1() {
        hiredHeroes.RemoveAt(0);
        RefreshHiring();
    }

    public void EventButtonUnhire2() {
        hiredHeroes.RemoveAt(1);
        RefreshHiring();
    }

    public void EventButtonUnhire3() {
        hiredHeroes.RemoveAt(2);
        RefreshHiring();
    }

    public void EventButtonDecisionLeave() {
        AudioControlInstance.PlayMenuSound(AudioControl.eSoundsMenu.SwitchToggle);
        LeaveTavern();
        SaveManager.SaveScores();
    }

    public void EventButtonDecisionTalk() {
        TalkToBarkeeper(false);
    }

    public void EventButtonDecisionDrink1() {
        BuyDrink(0);
    }

    public void EventButtonDecisionDrink2() {
        BuyDrink(1);
    }

    public void EventButtonDecisionDrink3() {
        BuyDrink(2);
    }

    public void EventButtonDecisionDrink4() {
        BuyDrink(3);
    }

    public void EventBarkeeper() {
        BarkeeperChatter();
    }

    public void EventBand() {
        BandChatter();
    }

    /// <summary>
    /// These handlers open the info popup for the hired hero in that display slot, if the slot is
    /// filled.
    /// </summary>
    public void EventHeroDisplay1() {
        if (hiredHeroes.Count >= 1 && hiredHeroes[0] != null) {
            EventSelectHero(hiredHeroes[0]);
        }
    }

    public void EventHeroDisplay2() {
        if (hiredHeroes.Count >= 2 && hiredHeroes[1] != null) {
            EventSelectHero(hiredHeroes[1]);
        }
    }

    public void EventHeroDisplay3() {
        if (hiredHeroes.Count >= 3 && hiredHeroes[2] != null) {
            EventSelectHero(hiredHeroes[2]);
        }
    }

    /// <summary>
    /// Works only in Selecting. When the session allows a restart, the static flag is set and the
    /// tavern scene reloads, so new candidates are rolled and the welcome popup is skipped.
    /// </summary>
    public void EventButtonReroll() {
        if (currentState != TavernState.Selecting) {
            return;
        }

        if (GameSession.TryRestartCampaign()) {
            isRerolling = true;
            ChangeScene(eScenes.eSceneTavern, false, Fading.eFadingColors.Black, 0f);
        }
    }

    public void EventPopupChangeHeroName() {
        if (!AchievementManager.AreListsInitialized()) {
            SaveManager.LoadProgress();
        }

        // The rename depends on the achievement with id 53. If the achievement lists are not
        // loaded yet, progress is loaded first so that the lookup can succeed.
        Achievement requiredAchievement = AchievementManager.FindAchievement(53);
        if (selectedHero == null || requiredAchievement == null) {
            return;
        }

        if (requiredAchievement.IsUnlocked()) {
            v_Popup_HeroRename.ShowForHero(selectedHero);
        } else {
            // If the achievement is locked, the welcome popup is reused to show the refusal text
            // with that achievement's title and description.
            string message = LocalizeKey(TextKey.Tavern_PopupChangeName_NotAllowed);
            message += ":\n\n\"" + requiredAchievement.GetTitle() + "\"";
            message += "\n" + requiredAchievement.GetDescription();

            v_Popup_Welcome.Content.GetTextMesh(0).SetText(message);
            v_Popup_Welcome.Open();
            return;
        }
    }

    /// <summary>
    /// EventButtonPause runs only when Popup.TryCloseAll returns true.
    /// </summary>
    public override void EventSystemButtonBack() {
        if (Popup.TryCloseAll()) {
            EventButtonPause();
        }
    }

    #endregion
}
