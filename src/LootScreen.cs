/*
 * Runs the victory loot screen: Populate, TryLootEnemy or LoadItemNames grants the rewards and
 * builds the item list, SetHeroes resets state and creates the timers, and Show slides the screen
 * in and sets m_bInit so Update starts a per-frame state machine over LootPhase. Update goes
 * through FadeIn, Reveal (heroes walk while EXP and gold count up), Collect (each item gets one
 * timed turn and is then removed), an optional PotionReveal and Waiting. It then either stops at
 * Finished or fades out and exits. m_Timer times each phase and m_ScaleTimer flips the hero
 * animation frames, while EventSkipLoot lets input cut the sequence short.
 */
using UnityEngine;
using Extensions;

public class LootScreen : MonoBehaviour
{
   
    /// <summary>
    /// Flip interval for m_ScaleTimer as SetHeroes creates it; Collect and PotionReveal later
    /// change that timer to SCALE_TIME or 0.5 seconds.
    /// </summary>
    public static readonly float ToggleInterval = 0.2f;

    private const float SCALE_TIME = 0.5f;
    private const float GOLD_COUNT_TIME = 0.5f;
    private const float SHOW_LOOTED_ITEM_TIME = 3.0f;
    private const float SHOW_HEROES_TIME = 0.5f;
    private const float SHOW_TRESURE_TIME = 0.5f;

    private const float BAG_FADEIN_TIME = 1.5f;
    private const float BAG_FADEIN_LOOP_TIME = 1.2f;
    private const float BAG_SCALE_START = 0.8f;

    /// <summary>
    /// Update subtracts the screen's own position from this point every frame, so the darkening
    /// sprite holds one screen spot while its parent slides.
    /// </summary>
    private static readonly Vector2 s_BackgroundDarkLocNormal = new Vector2(160.0f, 120.0f);
    /// <summary>
    /// Resting position once FadeIn ends; against the normal point above, the background offset
    /// there works out to (0, 37).
    /// </summary>
    private static readonly Vector2 s_BackgroundDarkLocTop = new Vector2(160.0f, 83.0f);
    /// <summary>
    /// Start point of the slide in and end point of the slide out.
    /// </summary>
    private static readonly Vector2 s_OffScreenLoc = new Vector2(160.0f, 360.0f);

    private const float HERO_OFFSCREEN_SPEED = 21.0f;
    private const float SELL_ITEM_SPEED = 100.0f;
    private const float SELL_ITEM_X_OFFSET = 160.0f;
    private const float SELL_ITEM_X_OFFEST_OUT = 220.0f;

    private const float ITEM_NAME_START_X = -46.0f;
    private const float ITEM_NAME_START_Y = -6.0f;
    private const float ITEM_NAME_START_Z = -75.0f;

    private const float COLLECT_ITEMS_SPEED = 41.0f;
    private const float COLLECT_POTIONS_SPEED = 34.0f;

    //Text and Images
    public tk2dSprite v_DarkeningBackground;
    public tk2dTextMesh v_TextmeshEXP;
    public tk2dTextMesh v_TextmeshGold;
    public tk2dTextMesh v_TextmeshItemName;
    public GameObject v_Potions;
    public tk2dTextMesh[] v_Textmeshs_Potions;
    public tk2dSprite[] v_TextImages;

    /// <summary>
    /// Set by SetHeroes and read on every Update frame, so SetHeroes must run before the screen is
    /// shown.
    /// </summary>
    private System.Collections.Generic.List<CharacterHero> m_aCharacters = null;
    /// <summary>
    /// EventSkipLoot compares this by enum order, so the LootPhase values must stay in their
    /// sequence.
    /// </summary>
    private LootPhase m_eAnim = LootPhase.FadeIn;

    //Timers
    private Timer m_Timer = null;
    /// <summary>
    /// m_ScaleTimer toggles the hero frames, and m_Timer above measures the current phase;
    /// SetHeroes creates both.
    /// </summary>
    private Timer m_ScaleTimer = default(Timer);

    //I took lOOts - I am ur treasures
    private int m_nExpLooted = 0;
    private int m_nGoldLooted = 0;
    /// <summary>
    /// Collect animates index 0 and removes it when its turn ends, so the list empties as items are
    /// shown.
    /// </summary>
    private System.Collections.Generic.List<Item> m_lItemsToDisplay = null;

    /// <summary>
    /// True from Show until Exit completes; Update returns at once while it is false.
    /// </summary>
    private bool m_bInit = false;
    private bool m_bLootFinished = false;

    //Hero animation
    private float[] m_arrHeroExitXValues = new float[3];
    /// <summary>
    /// Populate sets this true, so the sequence stops at Finished with the screen still up.
    /// TryLootEnemy and LoadItemNames set it false, so Waiting continues into FadeOut and Exit,
    /// which hide the screen.
    /// </summary>
    private bool m_bAttackUntilDone = true;

    private bool m_bHasPotions = false;

    public bool IsFinished()
    {
        return m_bLootFinished;
    }

    public enum LootSourceType
    {
        Fixed = 0,
        Room = 1,
        Boss = 2,
    }

    public enum LootPhase
    {
        FadeIn = 0,
        Reveal = 1,
        Collect = 2,
        PotionReveal = 3,
        Waiting = 4,
        Finished = 5,
        FadeOut = 6,
        Exit = 7,
        COUNT = 8,
    }

    public bool IsActive()
    {
        return m_bInit;
    }

    /// <summary>
    /// A null array leaves an empty hero list, and the hero loops in Update then do nothing.
    /// </summary>
    public void SetHeroes(CharacterHero[] pChars)
    {
        m_aCharacters = new System.Collections.Generic.List<CharacterHero>();
        if (pChars != null)
            m_aCharacters.AddRange(pChars);

        // Header and footer sprites are picked by the current language code.
        v_TextImages[0].SetSprite("LootScreen_Top_" + ScreenBase.GetLanguageCode());
        v_TextImages[1].SetSprite("LootScreen_Bottom_" + ScreenBase.GetLanguageCode());

        m_bInit = false;
        m_bLootFinished = false;
        m_eAnim = LootPhase.FadeIn;
        // Show and Update rely on these timers; Show calls m_Timer.Play, so this method has to run
        // first.
        m_Timer = new Timer(Timer.eTimerModes.Once, 1.0f, false);
        m_ScaleTimer = new Timer(Timer.eTimerModes.Toggle, ToggleInterval, false);
        GeneralExtensions.SetLocalPosition(this, s_OffScreenLoc);
        v_DarkeningBackground.color = Globals.Transparent;
        GeneralExtensions.Deactivate(v_Potions);
        GeneralExtensions.Deactivate(this);
    }
    public void Show(bool bPlaySong = true)
    {
        if (bPlaySong)
            ScreenBase.AudioControlInstance.PlayMusic(AudioControl.eMusicTracks.Screen_Victory);

        GeneralExtensions.SetLocalPosition(this, s_OffScreenLoc);
        GeneralExtensions.Activate(this);
        // Starts the 0.5 second FadeIn.
        m_Timer.Play(GOLD_COUNT_TIME, 0.0f);
        v_TextmeshEXP.SetText("+ 0");
        v_TextmeshGold.SetText("+ 0");
        v_TextmeshItemName.SetText(string.Empty);
        m_bInit = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_bInit)
            return;

        for (int p = 0; p < m_aCharacters.Count; p++)
        {
            GeneralExtensions.SetLocalZ(m_aCharacters[p], HERO_OFFSCREEN_SPEED);
        }

        switch (m_eAnim)
        {
            //Uncover screen
            case LootPhase.FadeIn:
                // Alpha eases from 0 to 0.8 while the screen slides from off screen up to its top
                // resting point.
                v_DarkeningBackground.color = new Color(0, 0, 0, Globals.LerpSine(0.0f, BAG_SCALE_START, m_Timer.GetProgress()));
                GeneralExtensions.SetLocalPosition(transform, Globals.LerpSine(s_OffScreenLoc, s_BackgroundDarkLocTop, m_Timer.GetProgress()));
                if (m_Timer.IsComplete())
                {
                    m_eAnim = LootPhase.Reveal;
                    // Records each hero's starting X so Reveal can lerp from it; the array has
                    // room for three heroes.
                    for (int p = 0; p < m_aCharacters.Count; p++)
                        m_arrHeroExitXValues[p] = GeneralExtensions.GetLocalPosition(m_aCharacters[p]).x;
                    m_Timer.Play(BAG_FADEIN_TIME, 0.0f);
                    m_ScaleTimer.Restart();
                    GeneralExtensions.SetLocalPosition(transform, s_BackgroundDarkLocTop);
                }
                break;
            case LootPhase.Reveal:
                for (int p = 0; p < m_aCharacters.Count; p++)
                {
                    if (m_ScaleTimer.IsForward())
                        m_aCharacters[p].PlayIdle(true);
                    else
                        m_aCharacters[p].PlayFrame(Character.eAnimationFrames.Walking, false);

                    // Heroes 0, 1 and 2 move toward X 220, 160 and 100 over the 1.5 second phase;
                    // any later hero keeps its X.
                    switch (p)
                    {
                        case 0:
                            GeneralExtensions.SetLocalX(m_aCharacters[p], Mathf.Lerp(m_arrHeroExitXValues[p], SELL_ITEM_X_OFFEST_OUT, m_Timer.GetProgress()));
                            break;
                        case 1:
                            GeneralExtensions.SetLocalX(m_aCharacters[p], Mathf.Lerp(m_arrHeroExitXValues[p], SELL_ITEM_X_OFFSET, m_Timer.GetProgress()));
                            break;
                        case 2:
                            GeneralExtensions.SetLocalX(m_aCharacters[p], Mathf.Lerp(m_arrHeroExitXValues[p], SELL_ITEM_SPEED, m_Timer.GetProgress()));
                            break;
                    }
                }
                // The text reaches the full amount when progress hits 1, e.g. "+ 200" for 200 EXP,
                // with locale formatting.
                v_TextmeshEXP.SetText("+ " + Globals.GetLocaleNumber(Globals.RoundToInt(Globals.LerpSine(0.0f, m_nExpLooted, m_Timer.GetProgress()))));
                v_TextmeshGold.SetText("+ " + Globals.GetLocaleNumber(Globals.RoundToInt(Globals.LerpSine(0.0f, m_nGoldLooted, m_Timer.GetProgress()))));
                if (m_Timer.IsComplete())
                {
                    m_eAnim = LootPhase.Collect;
                    m_ScaleTimer.SetDuration(SCALE_TIME);
                    // From here on, each item gets a 3 second turn.
                    m_Timer.SetDuration(SHOW_LOOTED_ITEM_TIME);
                    m_Timer.Restart();
                    ShowLootedItemName();
                }
                break;
            case LootPhase.Collect:
                CharactersPray();
                if (m_lItemsToDisplay.Count > 0)
                {
                    // Progress is scaled by 1.2, so the item's first coordinate eases from -75
                    // toward 41. The item is hidden once progress reaches 1/1.2, about 2.5 seconds
                    // into its 3 second turn, which leaves a short gap before the next item
                    // appears.
                    GeneralExtensions.SetLocalPosition(m_lItemsToDisplay[0], Globals.LerpEased(ITEM_NAME_START_Z, COLLECT_ITEMS_SPEED, m_Timer.GetProgress() * BAG_FADEIN_LOOP_TIME),
                        ITEM_NAME_START_X, ITEM_NAME_START_Y);
                    if (m_Timer.GetProgress() * BAG_FADEIN_LOOP_TIME >= 1.0f)
                        GeneralExtensions.Deactivate(m_lItemsToDisplay[0]);
                }

                // When the turn ends, the head item is dropped and the next one is shown with a
                // fresh timer.
                if (m_Timer.IsComplete())
                {
                    m_lItemsToDisplay.RemoveAt(0);
                    ShowLootedItemName();
                    m_Timer.Restart();
                }
                // This is checked after the removal, so the phase moves on in the same frame the
                // last item leaves, or at once if there were no items.
                if (m_lItemsToDisplay.Count == 0)
                {
                    if (m_bHasPotions)
                    {
                        m_eAnim = LootPhase.PotionReveal;
                        m_ScaleTimer.SetDuration(0.5f);
                        m_Timer.SetDuration(3.0f);
                        m_Timer.Restart();
                        GeneralExtensions.Activate(v_Potions);
                        // The potions start from the same spot as the items and follow the same
                        // path.
                        GeneralExtensions.SetLocalPosition(v_Potions, ITEM_NAME_START_Z, ITEM_NAME_START_X, ITEM_NAME_START_Y);
                        v_TextmeshItemName.SetText(GeneralExtensions.FormatValue(this, TextKey.Lootscreen_Potions));
                    }
                    else
                    {
                        m_eAnim = LootPhase.Waiting;
                        m_Timer.SetDuration(SCALE_TIME);
                        m_Timer.Restart();
                        v_TextmeshItemName.SetText(string.Empty);
                    }
                }

                break;
            case LootPhase.PotionReveal:
                CharactersPray();
                // Same timing as an item turn: the potions are hidden once progress is about 0.83
                // of 3 seconds.
                GeneralExtensions.SetLocalPosition(v_Potions, Globals.LerpEased(ITEM_NAME_START_Z, COLLECT_POTIONS_SPEED, m_Timer.GetProgress() * BAG_FADEIN_LOOP_TIME),
                    ITEM_NAME_START_X, ITEM_NAME_START_Y);
                if (m_Timer.GetProgress() * BAG_FADEIN_LOOP_TIME >= 1.0f)
                    GeneralExtensions.Deactivate(v_Potions);

                if (m_Timer.IsComplete())
                {
                    m_eAnim = LootPhase.Waiting;
                    m_Timer.SetDuration(SCALE_TIME);
                    m_Timer.Restart();
                    v_TextmeshItemName.SetText(string.Empty);
                }
                break;
            case LootPhase.Waiting:
                CharactersPray();
                if (m_Timer.IsComplete())
                {
                    // Populate loot stops here with the screen still shown; the caller reads
                    // IsFinished and hides it.
                    if (m_bAttackUntilDone)
                    {
                        m_eAnim = LootPhase.Finished;
                        m_bLootFinished = true;
                    }
                    else
                    {
                        // Other loot reuses the 0.5 second timer for the background fade and then
                        // the slide out.
                        m_Timer.Play(GOLD_COUNT_TIME, 0.0f);
                        m_eAnim = LootPhase.FadeOut;
                    }
                }
                break;
            case LootPhase.Finished:
                CharactersPray();
                break;
            //Fade out BG
            case LootPhase.FadeOut:
                // Alpha eases back from 0.8 to 0.
                v_DarkeningBackground.color = new Color(0, 0, 0, Globals.LerpCosine(BAG_SCALE_START, 0.0f, m_Timer.GetProgress()));
                if (m_Timer.IsComplete())
                {
                    // Restart keeps the 0.5 second duration for the Exit slide.
                    m_Timer.Restart();
                    m_eAnim = LootPhase.Exit;
                }
                break;

            case LootPhase.Exit:
                GeneralExtensions.SetLocalPosition(transform, Globals.LerpCosine(s_BackgroundDarkLocTop, s_OffScreenLoc, m_Timer.GetProgress()));
                if (m_Timer.IsComplete())
                {
                    // Phase and timers are left set up for Reveal here; SetHeroes puts them back
                    // to FadeIn.
                    m_bInit = false;
                    m_bLootFinished = true;
                    m_eAnim = LootPhase.Reveal;
                    for (int p = 0; p < m_aCharacters.Count; p++)
                        m_arrHeroExitXValues[p] = GeneralExtensions.GetLocalPosition(m_aCharacters[p]).x;
                    m_Timer.SetDuration(BAG_FADEIN_TIME);
                    m_Timer.Restart();
                    m_ScaleTimer.Restart();
                    GeneralExtensions.Deactivate(this);
                }
                break;
        }

        // For example, at the top point (160, 83) the background sits at local (0, 37).
        GeneralExtensions.SetLocalPosition(v_DarkeningBackground, s_BackgroundDarkLocNormal - (Vector2)GeneralExtensions.GetLocalPosition(transform));
    }

    /// <summary>
    /// Heroes alternate between idle and the pray frame each time the toggle timer changes
    /// direction.
    /// </summary>
    void CharactersPray()
    {
        for (int p = 0; p < m_aCharacters.Count; p++)
        {
            if (m_ScaleTimer.IsForward())
            {
                m_aCharacters[p].PlayIdle(true);
            }
            else
            {
                m_aCharacters[p].PlayFrame(Character.eAnimationFrames.Pray, false);
            }
        }
    }

    /// <summary>
    /// Each item is reparented under this screen, given shadows and hidden until ShowLootedItemName
    /// activates it.
    /// </summary>
    void CloseAllLootedItems()
    {
        for (int f = 0; f < m_lItemsToDisplay.Count; f++)
        {
            GeneralExtensions.SetParent(m_lItemsToDisplay[f], this);
            m_lItemsToDisplay[f].CreateShadows();
            GeneralExtensions.Deactivate(m_lItemsToDisplay[f]);
        }
    }

    void ShowLootedItemName()
    {
        if (m_lItemsToDisplay.Count > 0)
        {
            // Shows the head of the list, the same item that Collect animates and later removes.
            Item itm = GeneralExtensions.GetFirst<Item>(m_lItemsToDisplay);
            v_TextmeshItemName.text = itm.GetDescription(false);
            // Unique items are shown in the unique colour, and all others in white.
            if (itm.IsUnique())
                v_TextmeshItemName.color = ItemDisplay.UniqueColor;
            else
                v_TextmeshItemName.color = Color.white;

            // Commit applies the text and colour set above.
            v_TextmeshItemName.Commit();
            GeneralExtensions.Activate(itm);
            GeneralExtensions.SetLocalPosition(itm, ITEM_NAME_START_Z, ITEM_NAME_START_X, ITEM_NAME_START_Y);
        }
        else
        {
            v_TextmeshItemName.text = string.Empty;
            v_TextmeshItemName.Commit();
        }
    }

    /// <summary>
    /// Ignored before Show and after the loot has finished.
    /// </summary>
    public void EventSkipLoot()
    {
        if (!m_bInit)
            return;
        if (m_bLootFinished)
            return;
        // For Populate loot, skipping only marks the screen finished; the phase itself is not
        // changed.
        if (m_bAttackUntilDone)
        {
            m_bLootFinished = true;
        }
        else
        {
            // Only Reveal through Finished qualify, so input during FadeIn, FadeOut or Exit is
            // ignored.
            if (m_eAnim > LootPhase.FadeIn && m_eAnim < LootPhase.FadeOut)
            {
                // Items still waiting are hidden before the background fades.
                foreach (Item i in m_lItemsToDisplay)
                    GeneralExtensions.Deactivate(i);
                m_Timer.Play(GOLD_COUNT_TIME, 0.0f);
                m_eAnim = LootPhase.FadeOut;
            }
        }
    }

    /// <summary>
    /// EXP, gold and potions are written to the save here, before anything is shown, so skipping
    /// the screen does not withhold them.
    /// </summary>
    public void Populate(LootSourceType eLoot, EnemyGroup Treasure, int nItemFlags = 0)
    {
        m_bAttackUntilDone = true;
        m_nExpLooted = GameBalance.RollLootExp();

        switch (eLoot)
        {
            case LootSourceType.Room:
                // Fixed loot keeps the rolled EXP unscaled; Room and Boss loot multiply it by
                // their factor and round.
                m_nExpLooted = Globals.RoundToInt(RoomTreasure.RoomExpFactor * m_nExpLooted);
                break;
            case LootSourceType.Boss:
                m_nExpLooted = Globals.RoundToInt(RoomTreasure.BossExpFactor * m_nExpLooted);
                break;
        }

        GameSession.CurrentSave.GiveExp(m_nExpLooted);

        //Gold looted
        m_nGoldLooted = 0;
        switch (eLoot)
        {
            case LootSourceType.Fixed:
                // Fixed loot starts from 50 gold; every source's gold is varied by the same
                // variance and then scaled by GetSecondaryOutput.
                m_nGoldLooted = RandomUtil.VaryInt(50, RoomTreasure.LootGoldVariance);
                break;
            case LootSourceType.Room:
                m_nGoldLooted = RandomUtil.VaryInt(GameBalance.RoomLootGold, RoomTreasure.LootGoldVariance);
                break;
            case LootSourceType.Boss:
                m_nGoldLooted = RandomUtil.VaryInt(GameBalance.BossLootGold, RoomTreasure.LootGoldVariance);
                break;
        }
        m_nGoldLooted = Globals.RoundToInt(GameBalance.GetSecondaryOutput() * m_nGoldLooted);
        GameSession.CurrentSave.AddGold(m_nGoldLooted, false);

        m_lItemsToDisplay = new System.Collections.Generic.List<Item>();
        // Extra items come only from Fixed loot with a treasure group: each member's weighted
        // entries are rolled separately.
        if (eLoot == LootSourceType.Fixed && Treasure != null)
        {
            for (int x = 0; x < Treasure.Members.Count; x++)
            {
                // A member id of 0 is skipped.
                if (Treasure.Members[x] != 0)
                {
                    CombatAction currentlyGeneratingItemDescriptor = MonsterDatabase.GetMonster(Treasure.Members[x]);
                    foreach (WeightedItem c in currentlyGeneratingItemDescriptor.Buffs)
                    {
                        if (RandomUtil.RollChance(c.Weight))
                            m_lItemsToDisplay.Add(ItemFactory.CreateItemByName(c.Text, ItemFactory.ItemTier.Basic, 1.0f));
                    }
                }
            }
        }

        // The factory receives the list by ref and can add to the items rolled above.
        ItemFactory.GenerateLoot(ref m_lItemsToDisplay, eLoot, nItemFlags);
        CloseAllLootedItems();

        int[] arrRandomPotions = new int[2];

        // Only Fixed loot rolls potions, one inclusive count per size between the balance minimum
        // and maximum; other sources get 0.
        for (int p = 0; p < 2; p++)
        {
            if (eLoot == LootSourceType.Fixed)
            {
                arrRandomPotions[p] = RandomUtil.RandomIntInclusive(GameBalance.PotionLootMin[p], GameBalance.PotionLootMax[p]);
            }
            else
                arrRandomPotions[p] = 0;
        }

        m_bHasPotions = false;
        for (int p = 0; p < 2; p++)
        {
            // Both counters are always written, so a 0 clears any count left from an earlier
            // showing.
            v_Textmeshs_Potions[p].SetText(arrRandomPotions[p].ToString());
            if (arrRandomPotions[p] > 0)
            {
                m_bHasPotions = true;
                // Index 0 and 1 are cast straight to potion sizes.
                GameSession.CurrentSave.AddPotions((ItemPotion.PotionSize)p, arrRandomPotions[p]);
            }
        }
    }

    /// <summary>
    /// Grants event EXP, gold and items, and reports whether anything at all was looted, so the
    /// caller can skip the screen when it returns false.
    /// </summary>
    public bool TryLootEnemy(EventStep SpecialRaid)
    {
        m_bAttackUntilDone = false;
        m_bHasPotions = false;
        // MinAmount scales the rolled EXP and MaxAmount scales the gold; a 0 on either gives none
        // of that reward.
        m_nExpLooted = Globals.RoundToInt(SpecialRaid.MinAmount * GameBalance.RollLootExp());
        GameSession.CurrentSave.GiveExp(m_nExpLooted);
        //Gold looted
        m_nGoldLooted = Globals.RoundToInt(SpecialRaid.MaxAmount * GameBalance.GetSecondaryOutput() * GameBalance.EventLootGoldScale);
        GameSession.CurrentSave.AddGold(m_nGoldLooted, false);

        m_lItemsToDisplay = new System.Collections.Generic.List<Item>();
        foreach (WeightedItem c in SpecialRaid.Items)
        {
            if (RandomUtil.RollChance(c.Weight))
                m_lItemsToDisplay.Add(ItemFactory.CreateItemByName(c.Text, ItemFactory.ItemTier.Basic, 1.0f));
        }

        CloseAllLootedItems();
        // For example, 0 EXP, 0 gold and no successful item rolls return false.
        return m_nExpLooted > 0 || m_nGoldLooted > 0 || !GeneralExtensions.IsEmpty<Item>(m_lItemsToDisplay);
    }

    /// <summary>
    /// Shows only the named items, with no EXP, gold or potions, and leaves the screen to fade out
    /// on its own.
    /// </summary>
    public void LoadItemNames(System.Collections.Generic.List<string> arrItemNames, ItemFactory.ItemTier eItemKeep = ItemFactory.ItemTier.Basic, float fItemQualityMultiplyer = 1.0f)
    {
        m_bAttackUntilDone = false;
        m_bHasPotions = false;
        m_nExpLooted = 0;
        m_nGoldLooted = 0;

        m_lItemsToDisplay = new System.Collections.Generic.List<Item>();
        foreach (string s in arrItemNames)
        {
            WeightedItem gen = new WeightedItem(100, s);
            // Every name becomes an item with the given tier and quality multiplier; no chance
            // roll is made here, unlike the other loaders.
            m_lItemsToDisplay.Add(ItemFactory.CreateItemByName(gen.Text, eItemKeep, fItemQualityMultiplyer));
        }

        CloseAllLootedItems();
    }
}
