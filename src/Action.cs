/*
 * Plays out one combat action over many frames as a state machine. StartAction runs the ability at
 * once and keeps its result batch; UpdateAction, called each frame, then moves through the Start,
 * Running, Resolving and Dying states for the reaction delay, the travelling pixel effects, the
 * damage flashes and one death animation at a time. At the end, a normal player-side action ticks
 * every status effect once and sends that batch through the same damage and death steps. Batches
 * gather in _factionOutcomList until ApplyAttacks records them. Initialize must run first because
 * it creates the timer, the lists and the effect pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class Action : MonoBehaviour
{
    #region classes
    /// <summary>
    /// Player marks the ability's own batch. Enemy is set only for the status-tick batch, which
    /// turns off hero speech and logging and keeps the ticks from running again.
    /// </summary>
    public enum TurnSide
    {
        Player,
        Enemy
    }

    /// <summary>
    /// None means idle, and IsActive reports every other value. Ending is reached only through
    /// EndAction.
    /// </summary>
    private enum ActionState
    {
        None,
        Start,
        Running,
        Resolving,
        Dying,
        Ending
    }
    #endregion

    #region members
    //var
    private const float TIMER_REACTION_TIME = 0.25f;
    private const float TIMER_NEXT_ANIMATION = 0.5f;
    /// <summary>
    /// Delay that EndAction starts before the turn is closed.
    /// </summary>
    private const float TIMER_NEXT_CHARACTER = 3f;
    private const int DAMAGE_EFFECTS_COUNT = 1;

    public DeathAnimation v_DeathAnimation;

    //pointer
    private BattleLogic _BattleLogic;
    private BattleGUI _BattleGui;

    //private
    private TurnSide _myType;
    private ActionState _state;

    private Character _actorCharacter;
    private CombatActionBase _ability;
    private EffectBatch _abilityOutcome;
    /// <summary>
    /// Batches gathered for ApplyAttacks: the ability outcome plus any status-tick batch.
    /// StartAction, EndAction and ApplyAttacks clear it.
    /// </summary>
    private List<EffectBatch> _factionOutcomList;
    private bool _isPassAction;

    /// <summary>
    /// Pooled effects whose index matches the result index, so a batch needs at most six results.
    /// </summary>
    private List<PixelEffect> _pixelEffectsList;

    private float _timerNextCharacter;
    private Timer _timer;
    private bool _moreTargets;
    /// <summary>
    /// Reused: first the targets whose damage flashes are running, then the queue of characters
    /// waiting for a death animation.
    /// </summary>
    private List<Character> _errorList;

    /// <summary>
    /// True when the latest batch holds a result with Value above zero; HasPositiveHits returns it.
    /// </summary>
    private bool _tmpHealPositive;
    #endregion

    #region methods
    public void Initialize(BattleLogic pBattleLogic, BattleGUI pBattleGui, PrefabManager pPrefabManager)
    {
        this._state = ActionState.None;

        this._BattleLogic = pBattleLogic;
        this._BattleGui = pBattleGui;
        this._errorList = new List<Character>();

        this._timer = new Timer(Timer.eTimerModes.Once, DAMAGE_EFFECTS_COUNT, false);
        this._abilityOutcome = null;
        this._factionOutcomList = new List<EffectBatch>();

        //Effekte fuer Schaden erstellen
        this._pixelEffectsList = new List<PixelEffect>();
        // Six effects are spawned once and kept inactive, then reused by every action.
        for (int i = 0; i < 6; i++)
        {
            _pixelEffectsList.Add(PrefabManager.SpawnAndAttach(pPrefabManager.v_Prefab_Effect).GetComponent<PixelEffect>());
            GeneralExtensions.Deactivate(_pixelEffectsList[i]);
        }

        v_DeathAnimation.InitializeDeath();
    }

    /// <summary>
    /// Passes all collected batches to the current save with the faction index, then empties the
    /// list so none is recorded twice.
    /// </summary>
    public void ApplyAttacks(int pFactionIndex)
    {
        GameSession.CurrentSave.RecordBattleResults(this._factionOutcomList, pFactionIndex);
        this._factionOutcomList.Clear();
    }

    /// <summary>
    /// The ability resolves here in full; the states that follow only present it. For example,
    /// result values -5 and 3 set _tmpHealPositive, because 3 is above zero.
    /// </summary>
    public void StartAction(Character pActorCharacter, List<Character> pTargetCharacterList, CombatActionBase pAbility, bool pIsPassAction)
    {
        this._myType = TurnSide.Player;
        this._actorCharacter = pActorCharacter;
        this._ability = pAbility;
        this._isPassAction = pIsPassAction;

        this._BattleGui.ShowActionMessage(pActorCharacter, pTargetCharacterList, pAbility, pIsPassAction);

        this._abilityOutcome = this._ability.Execute(this._actorCharacter, pTargetCharacterList);
        this._factionOutcomList.Clear();
        this._factionOutcomList.Add(this._abilityOutcome);

        this._tmpHealPositive = false;
        for (int i = 0; i < this._abilityOutcome.Results.Count; i++)
        {
            if (this._abilityOutcome.Results[i].Value > 0)
            {
                this._tmpHealPositive = true;
                break;
            }
        }

        this._actorCharacter.PlayIdle(true);

        this._state = ActionState.Start;

        // Start waits for this reaction delay before updateActionAnimation runs.
        this._timer.Play(TIMER_REACTION_TIME, 0f);

        //Heroes reden
        if (this._actorCharacter.IsPlayer() == true
            && this._isPassAction == false)
        {
            // Player characters are cast to CharacterHero; an ability whose source can act picks
            // the offensive line, any other the defensive one.
            if (pAbility.CanSourceAct() == true)
            {
                ((CharacterHero)_actorCharacter).v_SpeechBubble.TryShowHeroText(HeroDatabase.eHeroTexts.BattleOffensive, 0f, 0f);
            }
            else
            {
                ((CharacterHero)_actorCharacter).v_SpeechBubble.TryShowHeroText(HeroDatabase.eHeroTexts.BattleDefensive, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Used for a stunned actor: no ability runs, so the state goes straight to Ending. After the
    /// delay, changeStateToEnd still ticks status effects, since _myType is Player and it is not a
    /// pass action.
    /// </summary>
    public void EndAction(Character pActorCharacter)
    {
        _factionOutcomList.Clear();

        this._myType = TurnSide.Player;
        this._actorCharacter = null;
        this._ability = null;
        this._isPassAction = false;
        this._state = ActionState.Ending;
        this._timer.Play(TIMER_NEXT_CHARACTER, 0f);

        this._BattleGui.ShowStunnedMessage(pActorCharacter);
        this._BattleGui.v_LogScreen.CharacterStunned(pActorCharacter);
    }

    /// <summary>
    /// Driven once per frame by the caller; does nothing while idle or while Globals.pPause is set.
    /// </summary>
    public void UpdateAction()
    {
        if (this._state == ActionState.None
            || Globals.pPause == true)
        {
            return;
        }

        switch (this._state)
        {
            case ActionState.Start:
                if (this._timer.IsComplete() == true)
                {
                    updateActionAnimation();
                }
            break;

            case ActionState.Running:
                // Waits until every pooled effect is idle, including ones this action did not
                // play.
                bool lTmpDone = true;
                for (int i = 0; i < this._pixelEffectsList.Count; i++)
                {
                    if (this._pixelEffectsList[i].IsIdle() == false)
                    {
                        lTmpDone = false;
                        break;
                    }
                }
                if (lTmpDone == true)
                {
                    changeStateToExecuteDamage();
                }
            break;

            case ActionState.Resolving:

                // A finished flash's IsFinished flag is reset once read, so
                // updateActionDamageExecution runs once for each flash that completes and not on
                // every later frame.
                bool lEffectIsCurrentlyShowing = false;
                bool lFlashesDone = true;
                for (int i = 0; i < this._errorList.Count; i++)
                {
                    this._errorList[i].DamageFlash.UpdateAnimation();
                    //Es kann maximal eine Zahleneinblendung sein
                    if (this._errorList[i].DamageFlash.IsFinished == true)
                    {
                        lEffectIsCurrentlyShowing = true;
                        this._errorList[i].DamageFlash.IsFinished = false;
                    }
                    if (this._errorList[i].DamageFlash.IsAnimating() == true)
                    {
                        lFlashesDone = false;
                    }
                }
                if (lEffectIsCurrentlyShowing == true)
                {
                    updateActionDamageExecution();
                }
                // Death handling waits until no flash is still animating.
                if (lFlashesDone == true)
                {
                    changeStateToExecuteDeath();
                }

            break;

            case ActionState.Dying:
                
                // Deaths play one after another: each time the current one finishes, the front of
                // the queue starts and is removed. An empty queue ends the action.
                this.v_DeathAnimation.UpdateDeath();

                if (this.v_DeathAnimation.IsFinished() == true)
                {
                    if (GeneralExtensions.IsEmpty(this._errorList) == true)
                    {
                        this.changeStateToEnd();
                    }
                    else
                    {
                        this.v_DeathAnimation.BeginDeath(this._errorList[0]);
                        this._errorList.RemoveAt(0);
                    }
                }
            break;

            case ActionState.Ending:

                if (_timer.IsComplete() == true)
                {
                    changeStateToEnd();
                }

            break;
        }
    }

    /// <summary>
    /// A hero plays the frame of the ability's source item, and an enemy its attack. Each result
    /// then sends one pooled effect from the actor's local x to its target's local x.
    /// </summary>
    private void updateActionAnimation()
    {
        switch (_actorCharacter.GetFaction())
        {
            case (Character.Faction.Player):
                ((CharacterHero)_actorCharacter).PlayFrame(_ability.GetSourceItem().GetHeroAnimation(), false);
            break;
            case (Character.Faction.Enemy):
                _actorCharacter.PlayAttack();
            break;
        }

        for (int i = 0; i < this._abilityOutcome.Results.Count; i++)
        {
            _pixelEffectsList[i].PlayEffect(GeneralExtensions.GetLocalPosition(_actorCharacter).x, GeneralExtensions.GetLocalPosition(_abilityOutcome.Results[i].Target).x, _abilityOutcome.Results[i].Modifiers, 0f, _abilityOutcome.Results[i].SourceElement);
        }

        this._state = ActionState.Running;
    }

    /// <summary>
    /// Runs on each frame where a flash completes. It refreshes the displays, lets a hero speak,
    /// shows the messages and logs the batch.
    /// </summary>
    private void updateActionDamageExecution()
    {
        this._BattleGui.RefreshHeroDisplays();
        this._BattleGui.RefreshStatusIndicators();
        this._BattleGui.RefreshHeroDisplays();

        if (this._myType == TurnSide.Player
            && this._isPassAction == false)
        {
            for (int i = 0; i < this._abilityOutcome.Results.Count; i++)
            {
                EffectResult lResult = this._abilityOutcome.Results[i];
                // Only living heroes other than the ability's last target with Outcome 0 qualify.
                // The loop stops at the first hero whose bubble actually shows, so at most one
                // hero speaks.
                if (lResult.Target != this._ability.GetLastTarget()
                    && lResult.Target.IsPlayer() == true
                    && lResult.Target.IsAlive() == true
                    && lResult.Outcome == 0)
                {
                    HeroDatabase.eHeroTexts lText = HeroDatabase.eHeroTexts.BattleGettingAttacked;
                    if (this._ability.CanSourceAct() == false)
                    {
                        lText = HeroDatabase.eHeroTexts.BattleGettingHealed;
                    }
                    if (((CharacterHero)lResult.Target).v_SpeechBubble.TryShowHeroText(lText, 0f, 0f) == true)
                    {
                        break;
                    }
                }
            }
        }

        // Each non-empty message is set in turn, so the last one stays on screen.
        for (int i = 0; i < this._abilityOutcome.Results.Count; i++)
        {
            if (this._abilityOutcome.Results[i].Message != string.Empty)
            {
                this._BattleGui.SetMessage(this._abilityOutcome.Results[i].Message);
            }
        }

        // Only the ability's batch is logged; the status-tick batch (Enemy) is not.
        if (this._myType == TurnSide.Player)
        {
            this._BattleGui.v_LogScreen.AddAction(this._abilityOutcome);
        }
    }

    /// <summary>
    /// Starts one damage flash per result, paired with the pooled effect of the same index. With no
    /// results it goes straight to death handling.
    /// </summary>
    private void changeStateToExecuteDamage()
    {
        // The actor is null when this is reached from a stunned turn through EndAction.
        if (this._actorCharacter != null)
        {
            this._actorCharacter.PlayIdle(true);
        }

        this._errorList.Clear();

        for (int i = 0; i < this._abilityOutcome.Results.Count; i++)
        {
            this._errorList.Add(this._abilityOutcome.Results[i].Target);
            GeneralExtensions.Last(this._errorList).DamageFlash.ShowDamage(this._abilityOutcome.Results[i], this._pixelEffectsList[i]);
        }

        if (GeneralExtensions.IsEmpty(this._errorList) == true)
        {
            this.changeStateToExecuteDeath();
        }
        else
        {
            this._state = ActionState.Resolving;
        }
    }

    /// <summary>
    /// Builds the death queue in play order: dead heroes, then dead non-boss enemies. If all bosses
    /// are killed, every non-boss enemy is set to zero health and queued; dead bosses come last.
    /// </summary>
    private void changeStateToExecuteDeath()
    {
        this._BattleGui.SetMessage(string.Empty);

        this._errorList.Clear();

        for (int i = 0; i < this._abilityOutcome.Results.Count; i++)
        {
            if (this._abilityOutcome.Results[i].Target.IsAlive() == false
                && this._abilityOutcome.Results[i].Target.IsPlayer() == true)
            {
                this._errorList.Add(this._abilityOutcome.Results[i].Target);
            }
        }

        for (int i = 0; i < this._abilityOutcome.Results.Count; i++)
        {
            if (this._abilityOutcome.Results[i].Target.IsAlive() == false
                && this._abilityOutcome.Results[i].Target.IsEnemy() == true
                && this._abilityOutcome.Results[i].Target.IsBoss() == false)
            {
                this._errorList.Add(this._abilityOutcome.Results[i].Target);
            }
        }

        if (this._BattleLogic.AllBossesKilled() == true)
        {
            List<CharacterEnemy> lEnemies = this._BattleLogic.GetEnemies();
            for (int i = 0; i < lEnemies.Count; i++)
            {
                if (lEnemies[i].IsBoss() == false)
                {
                    lEnemies[i].SetHealth(0);
                    this._errorList.Add(lEnemies[i]);
                }
            }
        }

        for (int i = 0; i < this._abilityOutcome.Results.Count; i++)
        {
            if (this._abilityOutcome.Results[i].Target.IsAlive() == false
                && this._abilityOutcome.Results[i].Target.IsEnemy() == true
                && this._abilityOutcome.Results[i].Target.IsBoss() == true)
            {
                this._errorList.Add(this._abilityOutcome.Results[i].Target);
                // A boss dying clears every status effect on the battlefield.
                this._BattleLogic.ClearAllStatusEffects();
            }
        }

        if (GeneralExtensions.IsEmpty(this._errorList) == true)
        {
            this.changeStateToEnd();
        }
        else
        {
            this._state = ActionState.Dying;
        }
    }

    /// <summary>
    /// If StopBattle_WithSave returns true, status effects are cleared; otherwise the indicators
    /// are refreshed. After a normal player-side action, every living character's status effects
    /// then tick once.
    /// </summary>
    private void changeStateToEnd()
    {
        if (this._BattleLogic.StopBattle_WithSave())
        {
            this._BattleLogic.ClearAllStatusEffects();
        }
        else
        {
            this._BattleGui.RefreshStatusIndicators();
        }

        if (this._myType == TurnSide.Player
            && this._isPassAction == false)
        {
            this._abilityOutcome = new EffectBatch(null);
            // Slots 0 to 2 are the heroes and 3 to 5 are EnemySlots 0 to 2; empty slots are null
            // and skipped.
            for (int i = 0; i < 6; i++)
            {
                Character lCharacter = null;
                if (i < 3)
                {
                    lCharacter = this._BattleLogic.Heroes[i];
                }
                else
                {
                    lCharacter = this._BattleLogic.EnemySlots[i - 3];
                }

                if (lCharacter != null && lCharacter.IsAlive() == true)
                {
                    List<StatusEffect> lEffects = new List<StatusEffect>();
                    // The loop walks a copy, so it is not disturbed if ticking changes the
                    // character's own list.
                    lEffects.AddRange(lCharacter.StatusEffects);
                    foreach (StatusEffect lEffect in lEffects)
                    {
                        if (lEffect != null && lEffect.IsActive() == true)
                        {
                            EffectResult lResult = lEffect.Tick();
                            if (lResult != null)
                            {
                                bool lMerged = false;
                                // Ticks on the same target merge into one result; two ticks of -4
                                // and -2 on one hero give a single result of -6.
                                foreach (EffectResult lExisting in this._abilityOutcome.Results)
                                {
                                    if (lExisting.Target == lResult.Target)
                                    {
                                        lExisting.Value += lResult.Value;
                                        lMerged = true;
                                        break;
                                    }
                                }
                                if (lMerged == false)
                                {
                                    this._abilityOutcome.Results.Add(lResult);
                                }
                            }
                        }
                        // Stops ticking a character once an earlier tick has killed it.
                        if (lCharacter == null || lCharacter.IsAlive() == false)
                        {
                            break;
                        }
                    }
                }
            }

            if (GeneralExtensions.IsEmpty(this._abilityOutcome.Results) == false)
            {
                this._factionOutcomList.Add(this._abilityOutcome);
                this._tmpHealPositive = false;
                foreach (EffectResult lResult in this._abilityOutcome.Results)
                {
                    if (lResult.Value > 0)
                    {
                        this._tmpHealPositive = true;
                        break;
                    }
                }
                // Switching to Enemy sends the next changeStateToEnd to None, so status effects
                // tick once per action.
                this._myType = TurnSide.Enemy;
                this._BattleGui.ShowStatusHandlingMessage();
                this.changeStateToExecuteDamage();
            }
            else
            {
                this._state = ActionState.None;
            }
        }
        else
        {
            this._state = ActionState.None;
        }
    }

    /// <summary>
    /// Reflects whichever batch was resolved last: the status-tick batch if one ran, otherwise the
    /// ability's.
    /// </summary>
    public bool HasPositiveHits()
    {
        return this._tmpHealPositive;
    }

    public bool IsActive()
    {
        return this._state != ActionState.None;
    }
    #endregion
}
