/*
 * Runs a turn-based battle screen between the Heroes array and up to three enemy slots, and can
 * save and restore it mid-fight. BuildScreen either builds a fresh fight from the current scene's
 * enemy group or reads a save. Every action then goes through RequestPlayerAction into v_Action,
 * and UpdateScreen polls it while the GUI is in Waiting, calling ProcessTurnEnd when it stops.
 * ProcessTurnEnd drops dead enemies, checks loss and victory, packs surviving enemies toward slot
 * 0 and hands the next turn to a side through StartNextTurn. The latest action's actor, targets
 * and item are kept in fields so that SyncTownState and LoadSaveData, which must write and read
 * the same sequence, can replay an action that was in progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLogic : ScreenBase {
    private enum BattleSide {
        Heroes=0,
        Enemies=1,
    }

    public Action v_Action;
    public BattleGUI v_BattleGUI;
    /// <summary>
    /// After InitCharacters or LoadSaveData this always has three entries, and null marks an empty
    /// slot. ProcessTurnEnd nulls dead enemies and shifts survivors down so filled slots come
    /// first. Several loops use 3 instead of the length.
    /// </summary>
    public CharacterEnemy[] EnemySlots;
    public CharacterEnemy SelectedEnemy;
    private EnemyTargetSelector v_TargetSelector;
    /// <summary>
    /// Battle state to restore once Resume ends; set only in LoadSaveData and read by
    /// ContinueGenerationCallback.
    /// </summary>
    private BattleGUI.BattleState v_UpdatedState;
    /// <summary>
    /// Side of the character passed to the latest RequestPlayerAction. A fresh battle sets it to
    /// Enemies so the first StartNextTurn gives the turn to Heroes.
    /// </summary>
    private BattleSide v_StartingFaction;
    /// <summary>
    /// True when the latest actor was Confused as it began acting; StartNextTurn then gives that
    /// same side another turn instead of alternating.
    /// </summary>
    private bool v_LackOfCourage;
    /// <summary>
    /// Actor, targets and item of the latest recorded action request, kept so a save taken in
    /// Waiting can replay it on load.
    /// </summary>
    private Character v_CharacterLastState;
    private List<Character> v_CharactersLastState;
    private CombatActionBase v_ItemUsedLastState;
    /// <summary>
    /// Living heroes when the fresh battle began, or -1 when loaded from a save older than format
    /// 31; passed to ApplyAttacks only for a won final-stage battle.
    /// </summary>
    private int v_InitialHeroesAlive;


    //#################################
    // SAVE & LOAD
    //#################################
    public override void SyncTownState(EncryptedFileWriter p_SaveController) {
        // Nothing is written while hero slot 0 is empty or during Resume; in Resume the GUI
        // reports Resume while the real phase sits in v_UpdatedState, so writing it would store
        // Resume as the battle state.
        if (Heroes[0] == null || GetState() == BattleGUI.BattleState.Resume) return;
        
        // The write order below must match LoadSaveData read for read, so adding or reordering a
        // field needs the same change in the loader.
        p_SaveController.Write(v_StartingFaction);
        p_SaveController.Write(v_LackOfCourage);
        p_SaveController.Write(GetState());
        p_SaveController.Write(v_InitialHeroesAlive);

        // Main Elements
        for (int i = 0; i < Heroes.Length; ++i) {
            Heroes[i].Serialize(p_SaveController);
        }
        for (int i = 0; i < EnemySlots.Length; ++i) {
            // Each slot is written as a null flag followed by the enemy's state only when present,
            // which LoadSaveData reads back as ReadBool then SpawnEnemy.
            if (p_SaveController.WriteIsNotNull(EnemySlots[i])) {
                EnemySlots[i].SaveState(p_SaveController);
            }
        }
        // All-Same Elements
        v_TargetSelector.SaveTarget(p_SaveController, GetEnemies());
        v_BattleGUI.v_LogScreen.TurnBeginsSave(p_SaveController);

        
        // Real-Time Elements
        if (GetState() == BattleGUI.BattleState.Waiting) {
            p_SaveController.Write(v_CharacterLastState.IsPlayer());

            if (v_CharacterLastState.IsPlayer()) {
                CharacterHero lCharacter = (CharacterHero) v_CharacterLastState;
                // Heroes are stored by Position and the loader uses that value as the index into
                // Heroes, so Position must match the array index.
                p_SaveController.Write(lCharacter.Position);
                if (p_SaveController.WriteIsNotNull(v_ItemUsedLastState)) {
                    // The item is stored as the hero's item slot of its source item; the loader
                    // turns it back into a behaviour through GetActiveItemAt and GetBehaviour.
                    p_SaveController.Write(lCharacter.GetItemSlot(v_ItemUsedLastState.GetSourceItem()));
                }
            } else {
                CharacterEnemy lCharacter = (CharacterEnemy) v_CharacterLastState;
                // Enemies are stored by slot index; GetEnemyIndex gives -1 for a character found
                // in no slot.
                p_SaveController.Write(GetEnemyIndex(lCharacter));
                if (p_SaveController.WriteIsNotNull(v_ItemUsedLastState)) {
                    // The attack is stored by its index in the enemy's attacks, read back through
                    // GetAttack and GetHandler.
                    p_SaveController.Write(lCharacter.IndexOfAttack(v_ItemUsedLastState.GetSourceEnemy()));
                }
            }

            // Targets are stored as a null flag, a count, then per entry a hero flag and either
            // Position or slot index.
            if (p_SaveController.WriteIsNotNull(v_CharactersLastState)) {
                p_SaveController.Write(v_CharactersLastState.Count);
                for (int i = 0; i < v_CharactersLastState.Count; ++i) {
                    p_SaveController.Write(v_CharactersLastState[i].IsPlayer());
                    if (v_CharactersLastState[i].IsPlayer()) {
                        p_SaveController.Write(((CharacterHero) v_CharactersLastState[i]).Position);
                    } else {
                        p_SaveController.Write(GetEnemyIndex(v_CharactersLastState[i]));
                    }
                }
            }
        }        
    }
    protected override void BuildScreen() {
        // The selector must exist before LoadSaveData, which loads its target right after the
        // characters.
        v_TargetSelector = new EnemyTargetSelector();
        HookHeroEvents();

        // A pending request from the base screen means a save is being restored; it is also the
        // reader handed to LoadSaveData.
        bool lLoadingFromSave = PendingRequest != null;
        if (lLoadingFromSave) {
            LoadSaveData(PendingRequest);
        } else {
            InitCharacters();
        }
        ScreenBase.AudioControlInstance.PlayDungeonMusic();
        // Scores are saved only when a fresh battle begins.
        if (!lLoadingFromSave) {
            SaveManager.SaveScores();
        }
    }

    private void InitCharacters() {
        EnemySlots = new CharacterEnemy[3];
        for (int i = 0; i < 3; ++i) {
            EnemySlots[i] = null;
        }
        EnemyGroup lGroup = GameSession.GetCurrentSceneInfo();
        for (int i = 0; i < EnemySlots.Length; ++i) {
            // A member value of 0 leaves the slot empty; any other value is passed to SpawnEnemy.
            if (lGroup.Members[i] != 0) {
                EnemySlots[i] = GameSession.SpawnEnemy(lGroup.Members[i]);
            }
        }
        // With v_LackOfCourage false, StartNextTurn flips this value, so the first turn goes to
        // Heroes.
        v_StartingFaction = BattleSide.Enemies;
        v_LackOfCourage = false;
        // Adds one battle turn count for a fresh battle only. A resumed battle never reaches this
        // line.
        GameSession.CurrentSave.BattleTurns.Add(0);
        v_InitialHeroesAlive = NumHeroesAlive();

        v_BattleGUI.BeginBattle(true);
        v_Action.Initialize( this, v_BattleGUI, v_PrefabManager );
        // The battle opens in Intro; no turn is started here.
        v_BattleGUI.SetState(BattleGUI.BattleState.Intro, true);

        // Packs enemies toward slot 0: each empty slot takes the next filled slot after it.
        // Example: [null, A, B] becomes [A, null, B] at i=0 and then [A, B, null] at i=1.
        bool lSwitchedEnemies = false;
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (EnemySlots[i] == null) {
                for (int j = i + 1; j < 3; ++j) {
                    if (EnemySlots[j] != null) {
                        lSwitchedEnemies = true;
                        EnemySlots[i] = EnemySlots[j];
                        EnemySlots[j] = null;
                        break;
                    }
                }
            }
        }
        // Only final-stage battles reposition enemy markers after a shift.
        if (lSwitchedEnemies && GameSession.IsAtFinalStage()) {
            v_BattleGUI.PositionEnemyMarkers();
        }
    }

   private void LoadSaveData(EncryptedBinaryReader p_SaveController) {
        v_StartingFaction = p_SaveController.ReadEnum<BattleSide>();
        v_LackOfCourage = p_SaveController.ReadBool();
        BattleGUI.BattleState lSavedState = p_SaveController.ReadEnum<BattleGUI.BattleState>();
        // Saves from format 31 on carry the starting hero count; older ones get -1, which
        // ApplyAttacks then receives even on a final-stage win.
        if (p_SaveController.formatVersion >= 31) {
            v_InitialHeroesAlive = p_SaveController.ReadInt();
        } else {
            v_InitialHeroesAlive = -1;
        }

        // Main Elements
        for (int i = 0; i < Heroes.Length; ++i) {
            Heroes[i].Deserialize(p_SaveController);
        }
        // Each slot reads the presence flag written by WriteIsNotNull; a true flag spawns the
        // enemy from the saved data that follows.
        EnemySlots = new CharacterEnemy[3];
        for (int i = 0; i < EnemySlots.Length; ++i) {
            EnemySlots[i] = null;
            if (p_SaveController.ReadBool()) {
                EnemySlots[i] = GameSession.SpawnEnemy(p_SaveController);
            }
        }
        // All-Same Elements
        v_TargetSelector.LoadTarget(p_SaveController, GetEnemies());

        // These GUI and action setup calls run between reads, but the stream order still matches
        // SyncTownState: target, then log data, then the real-time elements.
        v_BattleGUI.BeginBattle(false);
        v_Action.Initialize( this, v_BattleGUI, v_PrefabManager );
        v_BattleGUI.SetState(lSavedState, true);
        v_BattleGUI.v_LogScreen.TurnBeginsLoad(p_SaveController);

        // Real-Time Elements
        v_CharacterLastState = null;
        v_CharactersLastState = null;
        v_ItemUsedLastState = null;
        // GetState now returns the saved state set above, so this matches the Waiting check made
        // when saving.
        if (GetState() == BattleGUI.BattleState.Waiting) {
            bool lIsHero = p_SaveController.ReadBool();
            if (lIsHero) {
                // The saved Position is used directly as the Heroes index.
                v_CharacterLastState = Heroes[p_SaveController.ReadInt()];
                if (p_SaveController.ReadBool()) {
                    v_ItemUsedLastState = ((CharacterHero) v_CharacterLastState).GetActiveItemAt(p_SaveController.ReadInt()).GetBehaviour();
                }
            } else {
                v_CharacterLastState = EnemySlots[p_SaveController.ReadInt()];
                if (p_SaveController.ReadBool()) {
                    v_ItemUsedLastState = ((CharacterEnemy) v_CharacterLastState).GetAttack(p_SaveController.ReadInt()).GetHandler();
                }
            }

            // Target entries read a hero flag then an index into Heroes or EnemySlots, in the
            // writer's order.
            if (p_SaveController.ReadBool()) {
                v_CharactersLastState = new List<Character>();
                int lCount = p_SaveController.ReadInt();
                for (int i = 0; i < lCount; ++i) {
                    if (p_SaveController.ReadBool()) {
                        v_CharactersLastState.Add(Heroes[p_SaveController.ReadInt()]);
                    } else {
                        v_CharactersLastState.Add(EnemySlots[p_SaveController.ReadInt()]);
                    }
                }
            }
        }
        // A battle saved at its loot shows the loot again.
        if (lSavedState == BattleGUI.BattleState.Loot) {
            // This path returns before Resume, so v_UpdatedState is not set for a Loot save.
            ShowLoot();
            return;
        }
        // Keeps the saved state while the GUI shows Resume; ContinueGenerationCallback restores it
        // afterwards.
        v_UpdatedState = GetState();        
        v_BattleGUI.SetState(BattleGUI.BattleState.Resume, true);
   } 
    /// <summary>
    /// Ends a resume: a battle saved in Waiting replays its recorded action with saving skipped, so
    /// the loaded fields are not overwritten and no extra save happens; any other state is set back
    /// as it was.
    /// </summary>
    public void ContinueGenerationCallback() {
        if (v_UpdatedState == BattleGUI.BattleState.Waiting) {
            RequestPlayerAction(v_CharacterLastState, v_CharactersLastState, v_ItemUsedLastState, true);
        } else {
            v_BattleGUI.SetState(v_UpdatedState, true);
        }
    }
    /// <summary>
    /// Applies attacks and saves the collection; called after each recorded action request, when a
    /// hero hand selection starts and when the battle ends. The starting hero count is passed only
    /// for a won final-stage battle, otherwise -1.
    /// </summary>
    private void LoadAttackingCallback() {
        v_Action.ApplyAttacks((GameSession.IsAtFinalStage() && HasPlayerWon()) ? v_InitialHeroesAlive : -1);
        SaveManager.SaveCollection();
    }


    protected override void UpdateScreen() {
        // Nothing advances while paused.
        if (Globals.pPause) return;

        v_BattleGUI.UpdateCurrentState();

        // An action runs only in Waiting; once v_Action reports inactive the turn is closed.
        if (GetState() == BattleGUI.BattleState.Waiting) {
            v_Action.UpdateAction();
            if (!v_Action.IsActive()) {
                ProcessTurnEnd();
            }
        }
    }

    /// <summary>
    /// Both waits end the current turn without an action by starting the next one.
    /// </summary>
    public void PlayerWait() {
        StartNextTurn();
    }
    public void LagartoWait() {
        StartNextTurn();
    }
    /// <summary>
    /// True once the battle is decided either way.
    /// </summary>
    public bool StopBattle_WithSave() {
        return IsBattleLost() || HasPlayerWon();
    }
    private bool IsBattleLost() {
        return NumHeroesAlive() == 0;
    }
    /// <summary>
    /// On the final stage only bosses count, so living non-boss enemies do not prevent a win;
    /// elsewhere every slot must be empty or dead.
    /// </summary>
    private bool HasPlayerWon() {
        if (GameSession.IsAtFinalStage()) {
            return AllBossesKilled();
        }
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (EnemySlots[i] != null && EnemySlots[i].IsAlive()) {
                return false;
            }
        }
        return true;
    }
    private void ProcessTurnEnd() {
        // Skill charges update for every hero, dead or alive, at each turn end.
        foreach (CharacterHero lHero in Heroes) {
            foreach (ItemActiveSkill lSkill in lHero.skills) {
                lSkill.UpdateCharges(lHero);
            }
        }

        v_BattleGUI.RefreshHeroDisplays();
        v_BattleGUI.RefreshStatusIndicators();
        // Dead enemies are removed from their slots before the win check and the packing below.
        for (int i = 0; i < 3; ++i) {
            if (EnemySlots[i] != null && !EnemySlots[i].IsAlive()) {
                EnemySlots[i] = null;
            }
        }

        // Loss is checked before victory, so if both sides fall in one action the battle counts as
        // lost.
        if (IsBattleLost()) {
            LoadAttackingCallback();
            v_BattleGUI.SetState(BattleGUI.BattleState.Reserved, true);
            GameSession.FinishDungeon(CampaignSave.Tier.Low);
            return;
        }
        if (HasPlayerWon()) {
            // ShowLoot runs first so the GUI is already in Loot when LoadAttackingCallback runs; a
            // save restored in Loot shows the loot again through LoadSaveData.
            ShowLoot();
            LoadAttackingCallback();
            return;
        }

        // Same packing as in InitCharacters.
        bool lSwitchedEnemies = false;
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (EnemySlots[i] == null) {
                for (int j = i + 1; j < 3; ++j) {
                    if (EnemySlots[j] != null) {
                        lSwitchedEnemies = true;
                        EnemySlots[i] = EnemySlots[j];
                        EnemySlots[j] = null;
                        break;
                    }
                }
            }
        }
        // After a shift outside the final stage the GUI enters Pulse and no turn is started here;
        // on the final stage markers move and play goes on at once.
        if (lSwitchedEnemies) {
            if (GameSession.IsAtFinalStage()) {
                v_BattleGUI.PositionEnemyMarkers();
                StartNextTurn();
            } else {
                v_BattleGUI.SetState(BattleGUI.BattleState.Pulse, true);
            }
        } else {
            StartNextTurn();
        }
    }

    private void ShowLoot() {
        v_BattleGUI.v_Lootscreen.Populate(LootScreen.LootSourceType.Fixed, GameSession.GetCurrentSceneInfo(), 0);
        v_BattleGUI.SetState(BattleGUI.BattleState.Loot, true);
    }

    /// <summary>
    /// The side opposite the last actor moves, unless that actor was Confused, in which case its
    /// own side moves again. Example: an unconfused enemy acted, so v_StartingFaction is Enemies
    /// and Heroes move next.
    /// </summary>
    private void StartNextTurn() {
        BattleSide lStartingFaction;
        if (v_LackOfCourage) {
            lStartingFaction = v_StartingFaction;
        } else if (v_StartingFaction == BattleSide.Heroes) {
            lStartingFaction = BattleSide.Enemies;
        } else {
            lStartingFaction = BattleSide.Heroes;
        }

        if (lStartingFaction == BattleSide.Heroes) {
            PRIVATE_ApplyPlayersTurn();
        } else {
            PRIVATE_ApplyEnemiesTurn();
        }
    }
    private void PRIVATE_ApplyEnemiesTurn() {
        CharacterEnemy lEnemy = null;
        CombatActionBase lItem = null;
        List<Character> lAIMultipleTarget = null;

        // The selector fills the acting enemy, its action and any multi-target list through the
        // ref arguments.
        v_TargetSelector.SelectEnemyAction(GetLivingHeroes(), GetEnemies(), ref lEnemy, ref lItem, ref lAIMultipleTarget);

        RequestPlayerAction(lEnemy, lAIMultipleTarget, lItem);
    }
    private void PRIVATE_ApplyPlayersTurn() {
        // With one hero left, its isKnockedOut flag is cleared before the turn.
        if (NumHeroesAlive() == 1) {
            Extensions.GeneralExtensions.GetFirst<CharacterHero>(GetLivingHeroes()).isKnockedOut = false;
        }

        // The last living Confused hero in list order acts at once with no targets or item, and
        // RequestPlayerAction picks them at random; only when no hero is Confused does the player
        // choose a hand.
        List<CharacterHero> heroes = GetLivingHeroes();
        for (int i = heroes.Count - 1; i >= 0; --i) {
            if (heroes[i].HasStatusEffect(eStatusEffects.Confused)) {
                RequestPlayerAction(heroes[i], null, null);
                return;
            }
        }

        v_BattleGUI.SetState(BattleGUI.BattleState.SelectHand, true);
        LoadAttackingCallback();
    }

    /// <summary>
    /// Targets come from the hero side: an AoE item hits every living hero, any other item hits
    /// Heroes[p_Target].
    /// </summary>
    public void PlayerTurn(CharacterHero p_CharacterHero, ItemActive p_Item, int p_Target) {
        List<Character> lTarget = new List<Character>();
        if (p_Item.GetRange() == DamageCategory.AoE) {
            List<CharacterHero> lAux = GetLivingHeroes();
            for (int i = 0; i < lAux.Count; ++i) {
                lTarget.Add(lAux[i]);
            }
        } else {
            lTarget.Add(Heroes[p_Target]);
        }
        RequestPlayerAction(p_CharacterHero, lTarget, p_Item.GetBehaviour());
    }
    /// <summary>
    /// Targets come from the enemy side: TargetAura hits all living enemies, BouncingTargetAura the
    /// first two living enemies in slot order, and any other range the enemy in slot p_Target.
    /// </summary>
    public void EnemyTurn(CharacterHero p_CharacterHero, ItemActive p_Item, int p_Target) {
        List<Character> lTarget = new List<Character>();
        switch (p_Item.GetRange()) {
            case DamageCategory.TargetAura: {
                List<CharacterEnemy> lAux = GetEnemies();
                for (int i = 0; i < lAux.Count; ++i) {
                    lTarget.Add(lAux[i]);
                }
            }
            break;
            case DamageCategory.BouncingTargetAura: {
                List<CharacterEnemy> lAux = GetEnemies();
                for (int i = 0; i < 2 && i < lAux.Count; ++i) {
                    lTarget.Add(lAux[i]);
                }
            }
            break;
            default: {
                lTarget.Add(EnemySlots[p_Target]);
            }
            break;  
        }
        RequestPlayerAction(p_CharacterHero, lTarget, p_Item.GetBehaviour());
    }
    /// <summary>
    /// Targets every living enemy in slot order.
    /// </summary>
    public void RequestAttackAll(CharacterHero p_CharacterHero, ItemActive p_Item) {
        List<Character> lAux = new List<Character>();
        List<CharacterEnemy> lEnemies = GetEnemies();
        for (int i = 0; i < lEnemies.Count; ++i) {
            lAux.Add(lEnemies[i]);
        }
        RequestPlayerAction(p_CharacterHero, lAux, p_Item.GetBehaviour());
    }

    /// <summary>
    /// Entry point for every action: it puts the GUI in Waiting, records the action unless
    /// p_SkipSave, records the actor's side for StartNextTurn, then either ends a stunned actor's
    /// turn or starts the action, choosing a random one first when the actor is Confused.
    /// </summary>
    private void RequestPlayerAction(Character p_Character, List<Character> p_AimedCharacters, CombatActionBase p_Item, bool p_SkipSave=false) {
        v_BattleGUI.SetState(BattleGUI.BattleState.Waiting, true);
        if (!p_SkipSave) {
            // A resumed action passes p_SkipSave, so the loaded fields stay and no extra save is
            // made.
            v_CharacterLastState = p_Character;
            v_CharactersLastState = p_AimedCharacters;
            v_ItemUsedLastState = p_Item;
            LoadAttackingCallback();
        }
        // When an unconfused hero acts, it becomes the only hero with isKnockedOut set.
        if (p_Character.IsPlayer() && !p_Character.HasStatusEffect(eStatusEffects.Confused)) {
            for (int i = 0; i < Heroes.Length; ++i) {
                Heroes[i].isKnockedOut = false;
            }
            ((CharacterHero)p_Character).isKnockedOut = true;
        }
        if (p_Character.IsPlayer()) {
            v_StartingFaction = BattleSide.Heroes;
        } else {
            v_StartingFaction = BattleSide.Enemies;
        }

        // Barreled is removed from the actor at the start of each action.
        p_Character.RemoveStatusEffect(eStatusEffects.Barreled);
        // Read before Confused is removed below, so it reflects the actor's state as it began to
        // act.
        v_LackOfCourage = p_Character.HasStatusEffect(eStatusEffects.Confused);
        bool lStunned = p_Character.HasStatusEffect(eStatusEffects.Stunned);
        bool lConfused = p_Character.HasStatusEffect(eStatusEffects.Confused);
        // Stunned takes priority over Confused: both are removed and the turn ends through
        // EndAction with no action. A stunned and confused actor still sets v_LackOfCourage, so
        // its side moves again.
        if (lStunned) {
            p_Character.RemoveStatusEffect(eStatusEffects.Stunned);
            p_Character.RemoveStatusEffect(eStatusEffects.Confused);
        } else if (lConfused) {
            p_Character.RemoveStatusEffect(eStatusEffects.Confused);
            // The given targets and item are replaced, so callers such as PRIVATE_ApplyPlayersTurn
            // may pass null for both.
            PRIVATE_PickConfusedAction(p_Character, ref p_AimedCharacters, ref p_Item);
        }

        if (lStunned) {
            v_Action.EndAction(p_Character);
            v_BattleGUI.RefreshStatusIndicators();
            v_BattleGUI.RefreshHeroDisplays();
        } else {
            v_Action.StartAction(p_Character, p_AimedCharacters, p_Item, lConfused);
        }
    }
    /// <summary>
    /// Picks a random item or attack of the actor, then a side to aim at: allies with chance 0.75
    /// when the action's CanSourceAct is true and 0.25 otherwise, opponents in the remaining cases.
    /// </summary>
    private void PRIVATE_PickConfusedAction(Character p_Character, ref List<Character> p_AimedCharacters, ref CombatActionBase p_Item) {
        p_Item = null;
        DamageCategory lRange = DamageCategory.Single;
        p_AimedCharacters = new List<Character>();
        if (p_Character.IsPlayer()) {
            CharacterHero lHero = (CharacterHero) p_Character;
            ItemActive lItem = Extensions.GeneralExtensions.PickRandom<ItemActive>(lHero.activeItems);
            p_Item = lItem.GetBehaviour();
            lRange = lItem.GetRange();
        } else {
            CharacterEnemy lEnemy = (CharacterEnemy) p_Character;
            AttackInfo lAttack = Extensions.GeneralExtensions.PickRandom<AttackInfo>(lEnemy.GetData().Hits);
            p_Item = lAttack.GetHandler();
            lRange = lAttack.Category;
        }

        List<Character> lCandidates;
        List<Character> lAllies = new List<Character>();
        List<Character> lOpponents = new List<Character>();
        PRIVATE_SplitSides(p_Character.IsPlayer() ? BattleSide.Heroes : BattleSide.Enemies, lAllies, lOpponents);
        if (RandomUtil.RollChance(p_Item.CanSourceAct() ? 0.75f : 0.25f)) {
            lCandidates = lAllies;
        } else {
            lCandidates = lOpponents;
        }

        // Single-target ranges pick one random candidate, BouncingTargetAura takes up to the first
        // two, TargetAura and AoE take all, and any other range leaves the list empty. Example:
        // one candidate X with BouncingTargetAura gives [X].
        switch (lRange) {
            case DamageCategory.Single:
            case DamageCategory.Melee:
            case DamageCategory.Ranged:
            case DamageCategory.Magic:
            case DamageCategory.Random:
            case DamageCategory.Pierce:
                p_AimedCharacters.Add(Extensions.GeneralExtensions.PickRandom<Character>(lCandidates));
                break;
            case DamageCategory.BouncingTargetAura:
                for (int i = 0; i < 2; ++i) {
                    if (i < lCandidates.Count) {
                        p_AimedCharacters.Add(lCandidates[i]);
                    }
                }
                break;
            case DamageCategory.TargetAura:
            case DamageCategory.AoE:
                p_AimedCharacters.AddRange(lCandidates);
                break;
            default:
                break;
        }
    }

    private int NumHeroesAlive() {
        int lI = 0;
        for (int i = 0; i < Heroes.Length; ++i) {
            if (Heroes[i].IsAlive()) {
                ++lI;
            }
        }
        return lI;
    }
    /// <summary>
    /// Living enemies in slot order; empty and dead slots are skipped, so list positions need not
    /// match slot indices.
    /// </summary>
    public List<CharacterEnemy> GetEnemies() {
        List<CharacterEnemy> lEnemies = new List<CharacterEnemy>();
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (EnemySlots[i] != null && EnemySlots[i].IsAlive()) {
                lEnemies.Add(EnemySlots[i]);
            }
        }
        return lEnemies;
    }
    /// <summary>
    /// Living heroes from last to first, then living enemies in slot order.
    /// </summary>
    public List<Character> GetAllLivingCharacters() {
        List<Character> lCharacters = new List<Character>();
        for (int i = Heroes.Length - 1; i >= 0; --i) {
            if (Heroes[i] != null && Heroes[i].IsAlive()) {
                lCharacters.Add(Heroes[i]);
            }
        }
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (EnemySlots[i] != null && EnemySlots[i].IsAlive()) {
                lCharacters.Add(EnemySlots[i]);
            }
        }
        return lCharacters;
    }
    /// <summary>
    /// Clears both lists, then puts each living character in allies when its side equals p_Side and
    /// in opponents otherwise.
    /// </summary>
    private void PRIVATE_SplitSides(BattleSide p_Side, List<Character> p_Allies, List<Character> p_Opponents) {
        p_Allies.Clear();
        p_Opponents.Clear();
        for (int i = 0; i < Heroes.Length; ++i) {
            if (Heroes[i].IsAlive()) {
                switch (p_Side) {
                    case BattleSide.Heroes:
                        p_Allies.Add(Heroes[i]);
                        break;
                    case BattleSide.Enemies:
                        p_Opponents.Add(Heroes[i]);
                        break;
                }
            }
        }
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (EnemySlots[i] != null && EnemySlots[i].IsAlive()) {
                switch (p_Side) {
                    case BattleSide.Heroes:
                        p_Opponents.Add(EnemySlots[i]);
                        break;
                    case BattleSide.Enemies:
                        p_Allies.Add(EnemySlots[i]);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Returns the first slot holding a boss, alive or dead, or null.
    /// </summary>
    public CharacterEnemy GetBoss() {
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (EnemySlots[i] != null && EnemySlots[i].IsBoss()) {
                return EnemySlots[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Always false outside the final stage; on it, true when no living boss remains, including
    /// when no boss is present.
    /// </summary>
    public bool AllBossesKilled() {
        if (GameSession.IsAtFinalStage()) {
            for (int i = 0; i < EnemySlots.Length; ++i) {
                if (EnemySlots[i] != null && EnemySlots[i].IsAlive() && EnemySlots[i].IsBoss()) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

   
    /// <summary>
    /// Every Heroes entry is used without a null check, while enemy slots are checked.
    /// </summary>
    public void ClearAllStatusEffects() {
        for (int i = 0; i < Heroes.Length; ++i) {
            Heroes[i].ClearStatusEffects();
        }
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (EnemySlots[i] != null) {
                EnemySlots[i].ClearStatusEffects();
            }
        }
        v_BattleGUI.RefreshStatusIndicators();
    }
    public BattleGUI.BattleState GetState() {
        return v_BattleGUI.GetState();
    }
    /// <summary>
    /// Compares by reference; returns -1 when the character is in no slot, such as a hero.
    /// </summary>
    private int GetEnemyIndex(Character p_Character) {
        for (int i = 0; i < EnemySlots.Length; ++i) {
            if (p_Character == EnemySlots[i]) {
                return i;
            }
        }
        return -1;
    }


    /// <summary>
    /// The loot screen takes the back button first; otherwise the pause action runs only when
    /// Popup.TryCloseAll returns true.
    /// </summary>
    public override void EventSystemButtonBack() {
        if (v_BattleGUI.v_Lootscreen.IsActive()) {
            v_BattleGUI.v_Lootscreen.EventSkipLoot();
        } else if (Popup.TryCloseAll()) {
            EventButtonPause();
        }
    }
}
